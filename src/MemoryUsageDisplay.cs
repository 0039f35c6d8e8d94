using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

public class MemoryUsageDisplay : MonoBehaviour
{
    public Text memoryUsageText; // Reference to the Text component to display memory usage

    private void Update()
    {
        // Get the GC memory (managed memory)
        long gcMemory = System.GC.GetTotalMemory(false);

        // Get allocated and reserved memory (native memory used by Unity)
        long allocatedMemory = Profiler.GetTotalAllocatedMemoryLong();
        long reservedMemory = Profiler.GetTotalReservedMemoryLong();
        long unusedReserved = Profiler.GetTotalUnusedReservedMemoryLong();

        // Convert memory values from bytes to megabytes for easier reading
        float gcMemoryMB = gcMemory / (1024.0f * 1024.0f);
        float allocatedMemoryMB = allocatedMemory / (1024.0f * 1024.0f);
        float reservedMemoryMB = reservedMemory / (1024.0f * 1024.0f);
        float unusedReservedMB = unusedReserved / (1024.0f * 1024.0f);

        if (memoryUsageText != null)
        {
            memoryUsageText.text = $"GC Memory: {gcMemoryMB:F1} MB\n" +
                                   $"Allocated: {allocatedMemoryMB:F1} MB\n" +
                                   $"Reserved: {reservedMemoryMB:F1} MB\n" +
                                   $"Unused Reserved: {unusedReservedMB:F1} MB";
        }
    }
}
