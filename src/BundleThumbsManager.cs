using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Uploads thumbs, 2D images and bundle files to the store's PHP endpoints. Each coroutine reports
/// its outcome in status and drives the ItemsEditor load UI.
/// </summary>
public class BundleThumbsManager : MonoBehaviour
{
    public static BundleThumbsManager ins;
    /// <summary>
    /// These URLs are built when the component is created, so PhpPath must already be set by then;
    /// later changes to it are not picked up.
    /// </summary>
    string uploadURL = StoreManeger.StoreDirectory.PhpPath + "uploadThumb.php";
    string deleteURL = StoreManeger.StoreDirectory.PhpPath + "deleteThumb.php";
    string uploadImageURL = StoreManeger.StoreDirectory.PhpPath + "uploadImage.php";
    string uploadFileURL = StoreManeger.StoreDirectory.PhpPath + "uploadBundle.php";

    /// <summary>
    /// True after a successful request, and also when there was nothing to upload (no sprite, or no
    /// file). False after a failed request. It is not reset when a coroutine starts, so read it
    /// only after the coroutine finishes.
    /// </summary>
    public bool status;
    
    void Awake()
    {
        // The last instance to wake is the one reachable through ins.
        ins = this;
    }

    // Function to upload the Sprite as an image to the server
    public IEnumerator UploadThumb(Sprite spriteToUpload, string imageFileName)
    {
        // Ensure the Sprite is not null
        if (spriteToUpload == null)
        {
            Debug.LogWarning("No thumb assigned to upload!");
            // A missing sprite is not treated as a failure, so callers that check status go on.
            status = true;
            yield break;
        }

        // Convert the Sprite into a Texture2D
        Texture2D texture = spriteToUpload.texture;

        // Convert the Texture2D to a byte array (in PNG format)
        byte[] imageBytes = texture.EncodeToPNG();

        // Callers pass the name without an extension. The same name, with ".png" added, is used
        // for both the upload and the local copy.
        imageFileName = imageFileName + ".png";

        // Create a form to send the image to the server
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", imageBytes, imageFileName, "image/png");

        // Create the UnityWebRequest
        using (UnityWebRequest www = UnityWebRequest.Post(uploadURL, form))
        {
            // This call is not yielded on. The request runs while the UI is set up, and the result
            // below is read only after the progress coroutine returns.
            www.SendWebRequest();

            ShowLoadUI();
            ItemsEditor.ins.txt_Status.text = "Uploading thumb image ... ";

            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, ItemsEditor.ins.txtProgress));

            // Check if the upload was successful
            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Upload complete! " + www.downloadHandler.text);

                // Save a local copy of the image
                File.WriteAllBytes(StoreManeger.StoreDirectory.LocalAssetItemsThumpPath + imageFileName, imageBytes);

                status = true;
            }
            else
            {
                HideLoadUI_WithError();
                ItemsEditor.ins.txt_Status.text = "Failed uploading thumb image ... ";

                Debug.LogError("Upload failed: " + www.error);
                status = false;

                // After a failure the coroutine ends half a second later, so a waiting caller
                // resumes only then.
                yield return new WaitForSeconds(.5f);
            }
        }
    }

    // Function to upload the Sprite as an image to the server
    public IEnumerator UploadImage(Sprite imageToUpload, string imageFileName)
    {
        // Ensure the Sprite is not null
        if (imageToUpload == null)
        {
            // As with the thumb, a missing image counts as success.
            status = true;
            Debug.LogWarning("No 2d image assigned to upload!");

            yield break;
        }

        // Convert the Sprite into a Texture2D
        Texture2D texture = imageToUpload.texture;

        // Convert the Texture2D to a byte array (in PNG format)
        byte[] imageBytes = texture.EncodeToPNG();

        imageFileName = imageFileName + ".png";

        // Create a form to send the image to the server
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", imageBytes, imageFileName, "image/png");

        // Create the UnityWebRequest
        using (UnityWebRequest www = UnityWebRequest.Post(uploadImageURL, form))
        {
            www.SendWebRequest();

            ShowLoadUI();
            ItemsEditor.ins.txt_Status.text = "Uploading item`s 2D image ... ";

            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, ItemsEditor.ins.txtProgress));

            // Check if the upload was successful
            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Uploading Image complete! " + www.downloadHandler.text);

                // Save a local copy of the image where the store reads it
                File.WriteAllBytes(StoreManeger.StoreDirectory.LocalAssetBundlesImgPath + imageFileName, imageBytes);

                status = true;
            }
            else
            {
                HideLoadUI_WithError();
                ItemsEditor.ins.txt_Status.text = "Failed uploading item`s 2D image ... ";

                Debug.LogError("Upload failed: " + www.error);
                status = false;

                yield return new WaitForSeconds(.5f);
            }
        }
    }

    // Function to upload the bundle to the server
    public IEnumerator UploadBundle(string filePath, string fileName, string customPath)
    {

        // Ensure the file exists before uploading
        if (!File.Exists(filePath))
        {
            status = true;
            Debug.LogWarning("Bundle file not selected");
            yield break;
        }

        // The whole bundle is read into memory before it is sent.
        byte[] fileData = File.ReadAllBytes(filePath);

        // The extension is added only when missing: "chair" becomes "chair.bundle", while
        // "chair.bundle" stays as it is. Images, by contrast, always get ".png" added.
        if (!fileName.EndsWith(".bundle") == true)
        {
            fileName = fileName + ".bundle";
        }

        // Create a form to send the file to the server
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", fileData, fileName, "application/octet-stream");
        // The bundle's target folder goes to the server as the "path" field. Unlike the images, no
        // local copy of the bundle is written.
        form.AddField("path", customPath);

        // Create the UnityWebRequest
        using (UnityWebRequest www = UnityWebRequest.Post(uploadFileURL, form))
        {

            //Send Request
            www.SendWebRequest();

            ShowLoadUI();
            ItemsEditor.ins.txt_Status.text = "Uploading bundle`s 3D model ... ";

            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, ItemsEditor.ins.txtProgress));

            // Check if the upload was successful
            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Upload bundle complete! Server response: " + www.downloadHandler.text);
                status = true;
            }
            else
            {
                HideLoadUI_WithError();
                ItemsEditor.ins.txt_Status.text = "Failed uploading bundle`s 3D model ... ";

                Debug.LogError("Upload failed: " + www.error);
                status = false;

                yield return new WaitForSeconds(.5f);
            }
        }
    }

    // Function to send a request to delete/overwrite a file
    public IEnumerator DeleteThumb(string fileName)
    {
        // Takes the name without an extension, matching UploadThumb, which adds ".png". Unlike the
        // uploads, there is no pause after a failure.
        WWWForm form = new WWWForm();
        form.AddField("filename", fileName + ".png");

        using (UnityWebRequest request = UnityWebRequest.Post(deleteURL, form))
        {
            request.SendWebRequest();

            ShowLoadUI();
            ItemsEditor.ins.txt_Status.text = "Deleting thumb image ... ";
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(request, ItemsEditor.ins.txtProgress));

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Response: " + request.downloadHandler.text);
                status = true;
            }
            else
            {
                HideLoadUI_WithError();
                ItemsEditor.ins.txt_Status.text = "Failed deleting thumb image ... ";

                Debug.LogError("Error: " + request.error);
                status = false;
            }
        }
    }

    /// <summary>
    /// Shows the spinner and progress text and hides both result icons. Nothing in this class shows
    /// ImgTick, so a success leaves this state as it is.
    /// </summary>
    void ShowLoadUI()
    {
        ItemsEditor.ins.ImgError.SetActive(false);

        ItemsEditor.ins.ImgLoad.SetActive(true);

        ItemsEditor.ins.ImgTick.SetActive(false);

        ItemsEditor.ins.txtProgress.gameObject.SetActive(true);
    }

    /// <summary>
    /// The failure state: the error icon is shown, and the spinner and progress text are hidden.
    /// </summary>
    void HideLoadUI_WithError()
    {
        ItemsEditor.ins.ImgError.SetActive(true);

        ItemsEditor.ins.ImgLoad.SetActive(false);

        ItemsEditor.ins.ImgTick.SetActive(false);

        ItemsEditor.ins.txtProgress.gameObject.SetActive(false);
    }
}
