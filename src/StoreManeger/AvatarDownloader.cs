/*
 * Lists character thumbnails from a web endpoint as buttons, downloads the chosen character's
 * asset bundle into the local avatar folder and loads its first asset as the avatar prefab. On
 * enable it fetches the default avatar when its file is missing, then rebuilds the thumbnail
 * buttons. A button click goes to Choose_Avatar, which copies the name and thumbnail into the
 * preview. Char_Name_Preview.text is then the file name that DownloadAvatar fetches and saves
 * under, and that LoadAssetBundleFromFile opens. While a download runs, is_Avatar_Downloaded is
 * false and the shared Start Shopping button on Login is locked and shows progress.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace StoreManeger
{
    public class AvatarDownloader : MonoBehaviour
    {

        /// <summary>
        /// Set in Awake, so each newly awakened instance replaces the previous one as the shared
        /// handle.
        /// </summary>
        public static AvatarDownloader ins;
        // Chars UI
        public GameObject char_Btn;
        /// <summary>
        /// Buttons created by LoadCharThumbs; Clear_char_Container destroys them so a rebuild does
        /// not add a second set.
        /// </summary>
        public List<GameObject> char_BtnList = new List<GameObject>();
        public GameObject char_Container;
        /// <summary>
        /// Shown while an avatar download runs and hidden when DownloadAvatar ends, whatever the
        /// outcome.
        /// </summary>
        public GameObject char_ContainerCover;
        public Image Char_Preview;
        /// <summary>
        /// Its text doubles as the avatar file name: DownloadAvatar builds both the download URL
        /// and the saved path from it.
        /// </summary>
        public Text Char_Name_Preview;
        public int selected_char_id;
        public Button downloadAvatar_Btn;
        // loaded avatar
        public AssetBundle bundle;
        public GameObject loadedAvatar;

        /// <summary>
        /// Cleared on each frame of a running download and set again when the download ends, on
        /// success or failure.
        /// </summary>
        public bool is_Avatar_Downloaded = false;

        void Awake()
        {
            ins = this;
        }
        /// <summary>
        /// StartCoroutine runs DownloadAvatar up to its first yield. So while the default avatar
        /// downloads, the flag set true at the end of this method is cleared again on the
        /// download's next frame.
        /// </summary>
        private void OnEnable()
        {
            if (!File.Exists(StoreDirectory.AvatarPath + StoreDirectory.defaultAvatar))
            {
                StoreData.ins.Status = "Getting default avatar ...";
                // Set before the coroutine starts because DownloadAvatar reads the name from this
                // text.
                Char_Name_Preview.text = StoreDirectory.defaultAvatar;
                StartCoroutine(DownloadAvatar());
                char_ContainerCover.SetActive(true);
            }

            StartCoroutine(LoadCharThumbs());
            is_Avatar_Downloaded = true;
        }
        /// <summary>
        /// Expects JSON with an images array of file names. Thumbnails are requested one after
        /// another, each waiting for the previous, and every successful one becomes a button. A
        /// failed list request leaves the container without buttons, since the old ones were
        /// already destroyed.
        /// </summary>
        public IEnumerator LoadCharThumbs()
        {
            Clear_char_Container();
            // First, get the list of all files in the folder
            using UnityWebRequest listRequest = UnityWebRequest.Get(StoreDirectory.PhpPath + "Char_Thumbs.php");
            yield return listRequest.SendWebRequest();

            if (listRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Failed to retrieve file list: " + listRequest.error);
            }
            else
            {
                string jsonResponse = listRequest.downloadHandler.text;

                // Deserialize the JSON response into the wrapper class
                CharThumbsList charThumbsList = JsonUtility.FromJson<CharThumbsList>(jsonResponse);

                // Extract the list of image file names
                List<string> fileNames = charThumbsList.images;


                // Loop through each file name and download the image
                foreach (string fileName in fileNames)
                {
                    string url = StoreDirectory.WebAssetsPath + "characters/thumbs/" + fileName;

                    using UnityWebRequest imageRequest = UnityWebRequestTexture.GetTexture(url);
                    yield return imageRequest.SendWebRequest();

                    if (imageRequest.result == UnityWebRequest.Result.Success)
                    {
                        Texture2D texture = DownloadHandlerTexture.GetContent(imageRequest);

                        if (char_Btn != null && char_Container != null)
                        {
                            GameObject charBtnTemp = Instantiate(char_Btn, char_Container.transform);
                            char_BtnList.Add(charBtnTemp);
                            // Label and object name are the file name with every ".png" removed,
                            // e.g. "hero.png" gives "hero"; this label is also the avatar file
                            // looked up in the avatar folder.
                            string char_Name = fileName.Replace(".png", "");
                            charBtnTemp.transform.GetChild(0).GetComponent<Text>().text = char_Name;
                            charBtnTemp.transform.GetChild(1).GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                            // Child 2 shows the button's zero-based position among all children of
                            // the container.
                            charBtnTemp.transform.GetChild(2).GetComponent<Text>().text = charBtnTemp.transform.GetSiblingIndex().ToString();
                            // char_Name is declared inside the loop, so each listener captures its
                            // own button's name.
                            charBtnTemp.GetComponent<Button>().onClick.AddListener(() => Choose_Avatar(char_Name));
                            charBtnTemp.name = char_Name;
                            charBtnTemp.tag = "Char_Btn";
                        }

                    }
                    else
                    {
                        Debug.LogError("Failed to download char thumbs: " + imageRequest.error);
                    }
                }

                Refresh_Avatar_Buttons();

            }
        }
        /// <summary>
        /// Walks every child of the container, so each must have the layout used above: text at
        /// child 0, thumbnail at 1, marker image at 3. A downloaded avatar shows the marker opaque
        /// and the thumbnail untinted. Otherwise the marker's alpha is 0 and the thumbnail's red is
        /// lowered to 170.
        /// </summary>
        private void Refresh_Avatar_Buttons()
        {
            if (char_Container != null)
            {
                foreach (Transform child in char_Container.transform)
                {
                    GameObject char_ButtonRef = child.gameObject;
                    string char_path = StoreDirectory.AvatarPath + char_ButtonRef.transform.GetChild(0).GetComponent<Text>().text;
                    if (File.Exists(char_path))
                    {
                        char_ButtonRef.transform.GetChild(3).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                        char_ButtonRef.transform.GetChild(1).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                    }
                    else
                    {
                        char_ButtonRef.transform.GetChild(3).GetComponent<Image>().color = new Color32(255, 255, 255, 0);
                        char_ButtonRef.transform.GetChild(1).GetComponent<Image>().color = new Color32(170, 255, 255, 255);
                    }
                }
            }

        }
        private void Clear_char_Container()
        {
            foreach (GameObject charBtn in char_BtnList)
            {
                Destroy(charBtn);
            }
            char_BtnList.Clear();
        }

        /// <summary>
        /// Starts the download of the avatar named in the preview. The button stays disabled on
        /// success, DownloadAvatar re-enables it on failure, and the cover is hidden when the
        /// download ends.
        /// </summary>
        public void Download_Avatar()
        {
            StartCoroutine(DownloadAvatar());
            downloadAvatar_Btn.interactable = false;
            char_ContainerCover.SetActive(true);
        }

        // Chars functions
        private IEnumerator DownloadAvatar()
        {
            string avatarUrl = StoreDirectory.webAvatarPath + Char_Name_Preview.text;
            Debug.Log("Avatar web url: " + avatarUrl);
            using UnityWebRequest request = UnityWebRequest.Get(avatarUrl);
            // The request is sent without yielding on it, so the loop below can poll isDone each
            // frame and report progress, e.g. downloadProgress 0.4567 shows "Please wait :
            // 45.67%".
            request.SendWebRequest();
            while (!request.isDone)
            {
                //download process bar
                downloadAvatar_Btn.GetComponentInChildren<Text>().text = string.Format("Please wait : {0:F2}%", request.downloadProgress * 100);
                
                yield return null;
                // Runs only after at least one frame has passed, and then on every frame the
                // download is still going.
                is_Avatar_Downloaded = false;
                Login.ins.Btn_Start_Shopping.interactable = false;
                Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text = string.Format("Please wait : {0:F2}%", request.downloadProgress * 100);
            }

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(request.url);
                Debug.LogError("Error downloading AssetBundle: " + request.error);
                downloadAvatar_Btn.interactable = true;
                downloadAvatar_Btn.GetComponentInChildren<Text>().text = "Download Avatar";
                // The avatar loaded before stays in use, so shopping is open again as before the download
                is_Avatar_Downloaded = true;
                // Shopping is unlocked only when a store is selected (id above 0); the label is
                // restored either way.
                if (StoreData.ins.selected_store_id > 0)
                {
                    Login.ins.Btn_Start_Shopping.interactable = true;
                }
                Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text = "Start Shopping";
            }
            else
            {
                downloadAvatar_Btn.interactable = false;
                downloadAvatar_Btn.GetComponentInChildren<Text>().text = "Ready to use";

                // Written to disk before loading, because LoadAssetBundleFromFile reads this file
                // and Refresh_Avatar_Buttons marks buttons by its existence; an existing file of
                // the same name is overwritten.
                File.WriteAllBytes(StoreDirectory.AvatarPath + Char_Name_Preview.text, request.downloadHandler.data);
                Debug.Log("Avatar Bundle downloaded and saved");
                StartCoroutine(LoadAssetBundleFromFile(Char_Name_Preview.text));
                is_Avatar_Downloaded = true;
                if (StoreData.ins.selected_store_id > 0)
                {
                    Login.ins.Btn_Start_Shopping.interactable = true;
                }
                Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text = "Start Shopping";


            }
            char_ContainerCover.SetActive(false);

        }
        /// <summary>
        /// Refreshes the button markers, then replaces the held bundle with the file's. The first
        /// asset becomes loadedAvatar when it is a GameObject; otherwise loadedAvatar keeps its
        /// earlier value.
        /// </summary>
        public IEnumerator LoadAssetBundleFromFile(string AvatarName)
        {

            Refresh_Avatar_Buttons();
            if (bundle != null)
            {

                // Only one bundle is held at a time: the previous one is unloaded, with every
                // object loaded from it, before the new file is opened.
                bundle.Unload(true);

                bundle = AssetBundle.LoadFromFile(StoreDirectory.AvatarPath + AvatarName);

                // An AssetBundle is not a yield instruction, so this only waits one frame.
                yield return bundle;

                if (bundle.LoadAsset(bundle.GetAllAssetNames()[0]) is GameObject)
                {
                    loadedAvatar = bundle.LoadAsset(bundle.GetAllAssetNames()[0]) as GameObject;
                }
                if (loadedAvatar == null)
                {
                    Debug.LogError("Failed to load AssetBundle from file.");
                }
                else
                {
                    Debug.Log("AssetBundle loaded successfully from file!");
                }
            }
            else 
            {
                if(bundle == null)
                {
                    bundle = AssetBundle.LoadFromFile(StoreDirectory.AvatarPath + AvatarName);
                }
                yield return bundle;

                if (bundle.LoadAsset(bundle.GetAllAssetNames()[0]) is GameObject)
                {
                    loadedAvatar = bundle.LoadAsset(bundle.GetAllAssetNames()[0]) as GameObject;
                }

                if (loadedAvatar == null)
                {
                    Debug.LogError("Failed to load AssetBundle from file.");
                }
                else
                {
                    Debug.Log("Avatar Bundle loaded successfully from file!");
                }
            }

        }
        private void Choose_Avatar(string AvatarName)
        {
            // Name and sprite are read from the currently selected UI object, which must carry the
            // tag given to thumbnail buttons; AvatarName is used only for the file check.
            if (EventSystem.current.currentSelectedGameObject.tag == "Char_Btn")
            {
                Char_Name_Preview.text = EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Text>().text;
                Char_Preview.sprite = EventSystem.current.currentSelectedGameObject.transform.GetChild(1).GetComponent<Image>().sprite;
                // An avatar already on disk is loaded at once and needs no download.
                if (File.Exists(StoreDirectory.AvatarPath + AvatarName))
                {
                    print("Character ready to use");
                    downloadAvatar_Btn.interactable = false;
                    downloadAvatar_Btn.GetComponentInChildren<Text>().text = "Ready to use";
                    StartCoroutine(LoadAssetBundleFromFile(Char_Name_Preview.text));
                }
                else
                {
                    print("Character needs to be downloaded");
                    downloadAvatar_Btn.interactable = true;
                    downloadAvatar_Btn.GetComponentInChildren<Text>().text = "Download Avatar";
                }



            }
        }
        // Data model for deserialization
        [System.Serializable]
        public class CharThumbsList
        {
            /// <summary>
            /// Filled by JsonUtility from the response's images field; each entry is a thumbnail
            /// file name.
            /// </summary>
            public List<string> images;
        }
    }


}
