using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

namespace StoreManeger
{
    /// <summary>
    /// Downloads the user table as JSON into tableData. isUserDataLoaded tells callers when it is
    /// ready.
    /// </summary>
    public class GetUsersData : MonoBehaviour
    {
        public static GetUsersData ins;
        public RowDataList tableData = new RowDataList(); // Initialize with an empty list
        public List<BasketItem> basketItems;
        public bool isUserDataLoaded;

        private void Awake()
        {
            ins = this;
        }
        private void OnEnable()
        {
            // Reset on every enable, so callers wait for a fresh fetch.
            isUserDataLoaded = false; // reset it to false each time the script restarts
        }

        public IEnumerator FetchDataFromServer()
        {
            yield return new WaitForSeconds(0.3f);

            string url = StoreDirectory.PhpPath + "GetUsersData.php";

            using UnityWebRequest www = UnityWebRequest.Get(url);
            www.SendWebRequest(); // Start the request

            // The result is read after this coroutine returns, so it has to wait until the request
            // finishes.
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, TrackProgress.ins.progressBar));

            if (www.result == UnityWebRequest.Result.Success)
            {
                string jsonResult = www.downloadHandler.text;
                Debug.Log("User data received ...");

                try
                {
                    // JsonUtility needs a top-level object, so the list is wrapped in RowDataList.
                    // On a parse failure the flag stays false.
                    tableData = JsonUtility.FromJson<RowDataList>(jsonResult);
                }
                catch (Exception e)
                {
                    Debug.LogError("JSON Parsing Error: " + e.Message);
                    yield break; // Exit the function if there's an error
                }

                isUserDataLoaded = true;
                yield return true; // Indicate that the data fetching is complete
            }
            else
            {
                // On failure the flag stays false and tableData keeps its earlier contents.
                Debug.LogError("Error: " + www.error); // Log any errors
            }
        }

    }
}
