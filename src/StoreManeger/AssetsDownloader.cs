/*
 * Fetches item assets by code and keeps them on local disk. Type "0" items are asset bundles, type
 * "11" items are PNG images, and a fresh download also requests a thumbnail. DownloadAsset first
 * tries Load_From_Local and only requests from the StoreDirectory web paths on a miss. A
 * downloaded file is written by Save_To_Local and then read back through Load_From_Local to decide
 * the result. Loading a bundle registers its prefab in loadedAssets and splits each renderer's
 * materials into a kept first half and a second half stored in assetsHighMats.
 */
using StoreManeger;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;



namespace StoreManeger {
public class AssetsDownloader : MonoBehaviour
{
    public static AssetsDownloader ins;

    /// <summary>
    /// Prefab per item code, added only on the first successful bundle load of that code.
    /// </summary>
    public Dictionary<string, GameObject> loadedAssets = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds materials from the second half of a renderer's material list, keyed by the code
    /// followed by the slot index as text.
    /// </summary>
    public Dictionary<string, Material> assetsHighMats = new Dictionary<string, Material>();
    public string Download_Path;
    public string Download_Thumb_Path;
    
    bool Does_Exist;

    /// <summary>
    /// Set to 0.05 after a bundle loads from disk and to 0.35 after any local miss or unsupported
    /// type; a local image hit leaves it unchanged. Nothing in this class reads it.
    /// </summary>
    public float DelayTime = 0.5f;

    public delegate void DCallBack<T>(bool authenticated, string FeedbackMessage, T type);
    public delegate void BCallBack<T>(bool isOK);
    public delegate void CallBack();

    void Awake()
    {
        ins = this;
    }
    public void DownloadThumpAndAssign(string code, RawImage img)
    {
        // Starts DownloadAsset with no callback, so the caller learns nothing of the outcome.
        StartCoroutine( DownloadThumpAndAssign_IE(code, img));
    }

    public IEnumerator DownloadThumpAndAssign_IE(string code, RawImage img)
    {   

         yield return StartCoroutine(DownloadAsset(code, null));

        yield return null;
    }

    /// <summary>
    /// Looks on disk first and only downloads on a miss. result gets true when the asset is on disk
    /// or downloaded and saved, and false on a failed request or save, or an unknown type. For a
    /// code missing from the dictionary, the lookup throws before result is called.
    /// </summary>
    public IEnumerator DownloadAsset(string code, System.Action<bool> result = null)
    {
        bool status = false;
        // Yields once first, so even a local hit reports its result no earlier than the next
        // frame.
        yield return null;

        // A local hit returns at once: no request is made and no thumbnail is fetched.
        if (Load_From_Local(code))
        {
            status = true;
            result?.Invoke(status);
            yield break;
        }

        string type = StoreData.itemsCodeDictionary[code].info.type;

        switch (type)
        {
            // Bundles come from WebAssetBundlesPath plus code plus ".bundle" and are saved under
            // LocalAssetBundlesPath with the same file name, which Load_From_Local then opens.
            case "0":
                UnityWebRequest www = UnityWebRequest.Get(StoreDirectory.WebAssetBundlesPath + code + ".bundle");
                using (www)
                {
                    yield return www.SendWebRequest();

                    if (www.result != UnityWebRequest.Result.Success)
                    {
                        Debug.Log(www.result);
                        print("Check if local file exist ...");
                        status = false;
                    }
                    else
                    {
                        Save_To_Local("Bundle", www.downloadHandler.data, StoreDirectory.LocalAssetBundlesPath, code);
                        print("Saved To Local : " + code);
                        // A failed save leaves nothing to load, and status false.
                        status = Load_From_Local(code);
                    }
                    yield return new WaitForEndOfFrame();
                }
                break;
            
            // Images follow the same path with a .png name under the image paths. LoadAssetImage
            // then only checks that the file exists.
            case "11":
                UnityWebRequest www_img = UnityWebRequest.Get(StoreDirectory.WebAssetBundlesImgPath + code + ".png");
                using (www_img)
                {
                    yield return www_img.SendWebRequest();

                    if (www_img.result != UnityWebRequest.Result.Success)
                    {
                        Debug.Log(www_img.result);
                        print("Check if local file exist ...");
                        status = false;
                    }
                    else
                    {
                        Save_To_Local("Image", www_img.downloadHandler.data, StoreDirectory.LocalAssetBundlesImgPath, code);
                        print("Image Saved To Local : " + code);
                        // A failed save leaves nothing to load, and status false.
                        status = Load_From_Local(code);
                    }
                    yield return new WaitForEndOfFrame();
                }
                break;
            
            // An unsupported type gets false without a thumbnail request. Load_From_Local has
            // already logged it at the top of this method.
            default:
                print("Unsupported item type: " + type);
                result?.Invoke(status);
                yield break;
        }

        // The thumbnail runs as its own coroutine and is not awaited. The half-second wait gives
        // it time, but status reflects only the asset, and the thumbnail is requested even when
        // the asset request failed.
        if (type != "0")
        {
            StartCoroutine(DownloadThumb(code));
            Debug.Log("The Asset (" + code + ") is downloaded");
            yield return new WaitForSeconds(.5f);
        }
        else
        {
            StartCoroutine(DownloadThumb(code));
            Debug.Log("The Asset (" + code + ") is downloaded");
            yield return new WaitForSeconds(.5f);
        }

        result?.Invoke(status);
    }

    public IEnumerator DownloadThumb(string code)
    {
        // Saves to LocalAssetItemsThumpPath as code.png. A failed request is only logged, so no
        // caller learns that a thumbnail is missing.
        using (UnityWebRequest request = UnityWebRequest.Get(StoreDirectory.WebAssetItemsThumpPath + code + ".png"))
        {
            yield return request.SendWebRequest();
            
            if (request.result != UnityWebRequest.Result.Success)
            {

                Debug.Log(request.result + request.downloadHandler.text);
                print("Check if local file exist ...");
            }
            else
            {

                Save_To_Local("Thumbs", request.downloadHandler.data, StoreDirectory.LocalAssetItemsThumpPath, code);
            }
        }
    }

    /// <summary>
    /// SaveType picks the extension: "Bundle" writes code.bundle, "Thumbs" and "Image" write
    /// code.png, and any other value writes nothing. path is joined to the file name with no
    /// separator, so it must already end in one.
    /// </summary>
    void Save_To_Local(string SaveType, byte[] data, string path,string code)
    {


        #region "Bundle"

        if (SaveType == "Bundle")
        {
            // Directory creation sits outside the try, so its exceptions reach the caller, while a
            // failed write is only logged.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = path + code + ".bundle";

            try
            {
                File.WriteAllBytes(path, data);
                Debug.Log("Done saveing Bundle");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Failed To Save Data");
                Debug.LogWarning("Error: " + e.Message);
            }
        }

        #endregion

        #region "Thump"

        if (SaveType == "Thumbs")
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            path = path + code + ".png";

            try
            {
                File.WriteAllBytes(path, data);
                Debug.Log("Done saveing thumbs");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Failed To Save Data");
                Debug.LogWarning("Error: " + e.Message);
            }
        }
        #endregion

        #region "Image"

        if (SaveType == "Image")
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = path + code + ".png";

            try
            {
                File.WriteAllBytes(path, data);
                Debug.Log("Done saveing Image");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Failed To Save Data");
                Debug.LogWarning("Error: " + e.Message);
            }
        }

        #endregion
    }

    /// <summary>
    /// Dispatches on the item's type; any type other than "0" or "11" returns false.
    /// </summary>
    bool Load_From_Local(string code)
    {
        string type = StoreData.itemsCodeDictionary[code].info.type;
        switch (type)
        {
            case "0":
                return LoadAssetBundle(code);

            case "11":
                return LoadAssetImage(code);

            default:
                print("Unsupported item type: " + type);
                DelayTime = 0.35f;
                return false;
        }

    }

    private bool LoadAssetBundle(string code)
    {
        if (File.Exists(StoreDirectory.LocalAssetBundlesPath + code + ".bundle"))
        {
            AssetBundle myBundle = AssetBundle.LoadFromFile(StoreDirectory.LocalAssetBundlesPath + code + ".bundle");
            
            // Only the first asset name in the bundle is loaded. If that asset is not a
            // GameObject, the method still returns true but adds nothing to loadedAssets.
            if (myBundle.LoadAsset(myBundle.GetAllAssetNames()[0]) is GameObject loaded_Prefab) 
            {
                Material[] mats = new Material[0];
                Renderer[] renderers = loaded_Prefab.GetComponentsInChildren<Renderer>();
                for (int j = 0; j < renderers.Length; j++)
                {
                    mats = renderers[j].sharedMaterials;
                    // Each renderer keeps the first half of its materials. With 4 materials half
                    // is 2, so slots 0 and 1 stay and slots 2 and 3 are stored under code+"0" and
                    // code+"1". With 3, half is 1: slot 0 stays, slot 1 is stored, and slot 2
                    // leaves the renderer.
                    int half = mats.Length / 2;
                    Material[] firstHalf = new Material[half];
                    for (int i = 0; i < mats.Length; i++)
                    {
                        // This test runs once per material, and each pass touches the first half
                        // again. A name with "low" sets Simple Lit on every first-half slot; any
                        // other name sets Lit only on slots whose key is still absent. Setting a
                        // shader on a shared material changes that material for every renderer
                        // using it.
                        if (mats[i].name.Contains("low"))
                        {
                            Shader shaderLow = Shader.Find("Universal Render Pipeline/Simple Lit");
                            for (int k = 0; k < half; k++)
                            {
                                mats[k].shader = shaderLow;
                                firstHalf[k] = mats[k];
                            }
                        }
                        else
                        {
                            Shader shaderHigh = Shader.Find("Universal Render Pipeline/Lit");
                            for (int k = 0; k < half; k++)
                            {
                                // Keys do not include the renderer index, so the first renderer to
                                // fill a slot wins, and later renderers' second-half materials for
                                // that slot are not stored.
                                if (!assetsHighMats.ContainsKey(code + k.ToString()))
                                {
                                    mats[k].shader = shaderHigh;
                                    assetsHighMats.Add(code + k.ToString(), mats[k + half]);
                                }
                                firstHalf[k] = mats[k];
                            }
                        }
                    }
                    renderers[j].sharedMaterials = firstHalf;
                } 

                if (!loadedAssets.ContainsKey(code))
                {
                    loadedAssets.Add(code, loaded_Prefab);
                }
            }

            // Unload(false) frees the bundle but keeps the loaded prefab and materials alive for
            // loadedAssets and assetsHighMats.
            myBundle.Unload(false);

            DelayTime = 0.05f;
            return true;
        }
        else
        {
            print("No local files found");
            DelayTime = 0.35f;
            return false;
        }
    }
    
    
    private bool LoadAssetImage(string code)
    {
        // Only checks the file; nothing is loaded or cached here.
        if (File.Exists(StoreDirectory.LocalAssetBundlesImgPath + code + ".png")) {

            print("2D Image asset");

            return true;
        }
        
        print("No local 2D Image files found ::");
        DelayTime = 0.35f;
        return false;
        
    }
    
    public Sprite LoadSprite(string path)
    {
        if (File.Exists(path))
        {
            byte[] fileData = File.ReadAllBytes(path);
            // The 2x2 size is a placeholder that LoadImage replaces with the PNG's size. The
            // method returns null when the file is missing (logged) or cannot be decoded (not
            // logged). The sprite covers the whole texture with a centred pivot.
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(fileData))
            {
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
        else
        {
            Debug.LogError("Image file not found");
        }
        return null;
    }

}
}
