// Stands in for the smaller store-bought assets src/ uses: NGaze Procedural Mesh (MeshCombiner), Simple File Browser
// (FileBrowser, answered by the host with Pick/Cancel), ArabicSupport (namespace only) and Joystick Pack (Joystick,
// whose axes the host sets).
using System.IO;
using System.Linq;
using UnityEngine;

namespace NGaze.ProceduralMesh
{
    /// <summary>Combines the meshes under its object: the object gets one MeshFilter/MeshRenderer with the children's
    /// materials, and (DestroyCombinedChildren) the combined children are destroyed. No geometry is built.</summary>
    public class MeshCombiner : MonoBehaviour
    {
        public bool CreateMultiMaterialMesh;
        public bool DestroyCombinedChildren;

        /// <summary>The combined children are deactivated, or destroyed with DestroyCombinedChildren.</summary>
        public void CombineMeshes(bool showCreatedMeshInfo)
        {
            var parts = GetComponentsInChildren<MeshRenderer>(false).Where(r => r.gameObject != gameObject).ToList();
            if (parts.Count == 0) return;
            var filter = GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
            filter.sharedMesh = new Mesh { name = name + "_Combined" };
            var mats = parts.SelectMany(r => r.sharedMaterials).Where(m => m != null).Distinct().ToArray();
            var renderer = GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterials = CreateMultiMaterialMesh ? mats : mats.Take(1).ToArray();
            foreach (var r in parts)
            {
                if (DestroyCombinedChildren) Destroy(r.gameObject);
                else r.gameObject.SetActive(false);
            }
            if (showCreatedMeshInfo) Debug.Log($"{name}: combined {parts.Count} meshes");
        }
    }
}

namespace NGaze.ProceduralMesh.Unity.Extension
{
    // src/ imports this namespace but uses nothing from it.
    internal static class Placeholder { }
}

namespace ArabicSupport
{
    // src/ imports this namespace but uses nothing from it.
    internal static class Placeholder { }
}

namespace SimpleFileBrowser
{
    /// <summary>The file dialog: ShowLoadDialog keeps its callbacks until the host answers with Pick(path) or Cancel().</summary>
    public class FileBrowser : MonoBehaviour
    {
        public enum PickMode { Files = 0, Folders = 1, FilesAndFolders = 2 }
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();
        /// <summary>No file list is shown here, so filters are not kept.</summary>
        public struct Filter
        {
            public Filter(string name, string extension) { }
        }

        static OnSuccess success;
        static OnCancel cancel;
        public static bool IsOpen { get; private set; }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters) { }

        /// <summary>false (nothing shown) when a dialog is already open.</summary>
        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            if (IsOpen) return false;
            success = onSuccess; cancel = onCancel; IsOpen = true;
            return true;
        }

        /// <summary>Host: answers the open dialog with this path (calls onSuccess).</summary>
        public static void Pick(string path)
        {
            if (!IsOpen) { Debug.LogWarning("FileBrowser: no dialog is open"); return; }
            var s = success; IsOpen = false; success = null; cancel = null;
            s?.Invoke(new[] { Path.GetFullPath(path) });
        }
        /// <summary>Host: cancels the open dialog (calls onCancel).</summary>
        public static void Cancel()
        {
            if (!IsOpen) return;
            var c = cancel; IsOpen = false; success = null; cancel = null;
            c?.Invoke();
        }
    }
}

/// <summary>On-screen joystick; the host sets its axes.</summary>
public class Joystick : MonoBehaviour
{
    public float Horizontal { get; set; }
    public float Vertical { get; set; }
}
