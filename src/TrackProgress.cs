using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrackProgress : MonoBehaviour
{
    public static TrackProgress ins;

    public Slider progressBar;

    private void Awake()
    {
        ins = this;
    }

    public IEnumerator RequestProgress(UnityEngine.Networking.UnityWebRequest request, Text progressText = null)
    {
        // Update progress text or UI elements while the request is sending
        while (!request.isDone)
        {
            float progress = request.uploadProgress;
            if (progressText != null)
            {
                progressText.text = string.Format("{0}%", Mathf.Round(progress * 100));
            }

            yield return null; // Wait for the next frame
        }
    }

    public IEnumerator RequestProgress(UnityEngine.Networking.UnityWebRequest request, Slider progressBar)
    {
        while (!request.isDone)
        {
            float progressF = request.downloadProgress;

            // Update the progress bar
            if (progressBar != null)
            {
                progressBar.value = progressF;
            }
            else
            {
                print("No assigned progress bar");
            }

            // Ensure the progress bar reaches 100% on completion
            if (request.downloadProgress > 0.9f)
            {
                if (progressBar != null)
                {
                    progressBar.value = progressBar.maxValue;
                }
            }

            yield return null; // Wait until the next frame
        }

        // The bar is full once the request is done, also when it ends between two frames
        if (progressBar != null)
        {
            progressBar.value = progressBar.maxValue;
        }
    }
}
