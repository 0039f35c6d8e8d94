/*
 * Sends a store's edited boards and items back to the server. WriteToLocal serialises the
 * in-memory store data from StoreData into the per-store cache files. UpdateBoardsCoroutine then
 * reads those same files and posts each as a form field to its server script. The store id used
 * for both the file names and the form comes from Login.ins.AdminOwn, so WriteToLocal must run
 * first for the upload to carry the latest edits. The status field reports whether both uploads
 * succeeded.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Linq;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using StoreManeger;

namespace StoreManeger
{
    public class StoreDataUploader : MonoBehaviour
    {
        /// <summary>
        /// Set by every Awake without checking for an existing instance; the last awakened object
        /// wins.
        /// </summary>
        public static StoreDataUploader ins;
        public bool status;
        //===============================
        string url = StoreDirectory.PhpPath + "updateBoards.php";
        string url2 = StoreDirectory.PhpPath + "updateItems.php";
        //=========================================================
        private void Awake() {
            ins = this;
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// Overwrites boards-&lt;AdminOwn&gt;.json and items-&lt;AdminOwn&gt;.json, the same files
        /// StoreData.ReadFromLocal reads for that store id.
        /// </summary>
        public void WriteToLocal()
        {
            string boardsPath = StoreDirectory.LocalAssetsPath + StoreDirectory.boardsJsonFileName + "-" + Login.ins.AdminOwn.ToString()  + ".json";
            string itemsPath = StoreDirectory.LocalAssetsPath + StoreDirectory.itemsJsonFileName + "-" + Login.ins.AdminOwn.ToString()  + ".json";
            string boardsJSON = JsonMapper.ToJson(StoreData.ins.theStore.boards);

            // Items are written through ItemDTO, not as full Item objects, so the file holds the
            // DTO's fields.
            string itemsJSON = JsonMapper.ToJson(StoreData.ins.storeItems.Select(item => new ItemDTO(item)).ToList());

            StreamWriter writer = new StreamWriter(boardsPath);
            writer.WriteLine(boardsJSON);
            writer.Close();

            StreamWriter writer2 = new StreamWriter(itemsPath);
            writer2.WriteLine(itemsJSON);
            writer2.Close();
            
            Debug.Log("Json(s) Saved to local, admin own (store id) : " + Login.ins.AdminOwn.ToString());
        }
        public void UpdateBoards()  {
            StartCoroutine(UpdateBoardsCoroutine());
        }
        /// <summary>
        /// Stops with an error, leaving status unchanged, when either file is missing or empty.
        /// </summary>
        public IEnumerator UpdateBoardsCoroutine() {
            yield return new WaitForSeconds(.5f);
            
            // Load JSON  sync
            string boardsJsonPath = Path.Combine(
                StoreDirectory.LocalAssetsPath, 
                $"{StoreDirectory.boardsJsonFileName}-{Login.ins.AdminOwn}.json"
            );

            string itemsJsonPath = Path.Combine(
                StoreDirectory.LocalAssetsPath, 
                $"{StoreDirectory.itemsJsonFileName}-{Login.ins.AdminOwn}.json"
            );

            string boardsJsonData = File.Exists(boardsJsonPath) ? File.ReadAllText(boardsJsonPath) : null;
            string itemsJsonData = File.Exists(itemsJsonPath) ? File.ReadAllText(itemsJsonPath) : null;

            if (string.IsNullOrEmpty(boardsJsonData) || string.IsNullOrEmpty(itemsJsonData))
            {
                Debug.LogError("Failed to load JSON data for boards or items.");
                yield break;
            }

            // PHP URLs
            string boardsUpdateUrl = StoreDirectory.PhpPath + "updateBoards.php";
            string itemsUpdateUrl = StoreDirectory.PhpPath + "updateItems.php";

            // Create form
            WWWForm boardsForm = CreateJsonForm(Login.ins.AdminOwn.ToString(), "boards_json", boardsJsonData);

            // Each form carries store_id plus one JSON field, named boards_json or items_json.
            WWWForm itemsForm = CreateJsonForm(Login.ins.AdminOwn.ToString(), "items_json", itemsJsonData);

            // Send PHP (boards) with info saved in form
            using UnityWebRequest boardsRequest = UnityWebRequest.Post(boardsUpdateUrl, boardsForm);
            using UnityWebRequest itemsRequest = UnityWebRequest.Post(itemsUpdateUrl, itemsForm);

            // The boards request is awaited fully before the items request is sent; an items
            // upload still goes out even if boards failed.
            yield return boardsRequest.SendWebRequest();
            yield return itemsRequest.SendWebRequest();

            // Results
            if (boardsRequest.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Boards updated successfully: " + boardsRequest.downloadHandler.text);
                status = true;
            }
            else
            {
                Debug.LogError("Failed to update boards: " + boardsRequest.error + ", Response: " + boardsRequest.downloadHandler.text);
                status = false;
            }

            // An items success keeps the boards result, so status is true only when both were
            // stored.
            if (itemsRequest.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Items updated successfully: " + itemsRequest.downloadHandler.text);
                status = boardsRequest.result == UnityWebRequest.Result.Success;
            }
            else
            {
                Debug.LogError("Failed to update items: " + itemsRequest.error + ", Response: " + itemsRequest.downloadHandler.text);
                status = false;
            }
        }

        /// <summary>
        /// Builds a POST form with the store id under "store_id" and the JSON text under the given
        /// field name.
        /// </summary>
        internal static WWWForm CreateJsonForm(string storeId, string jsonFieldName, string jsonData) {
            WWWForm form = new WWWForm();
            form.AddField("store_id", storeId);
            form.AddField(jsonFieldName, jsonData);
            return form;
        }
    }//End of class
}//End of namespcae
