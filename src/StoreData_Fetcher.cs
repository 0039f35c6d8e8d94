using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking; // Needed for UnityWebRequest

/// <summary>
/// Holds the last store response in StoreJSON, reached through the static instance.
/// </summary>
public class StoreData_Fetcher : MonoBehaviour
{
    
    public static StoreData_Fetcher ins;
    public StoreResponse StoreJSON; // A variable to hold the received data

    [System.Serializable]
    public class StoreResponse
    {
        public string status;
        public string items;
        public string boards;
        public string message;
    }

    private void Awake(){
        ins = this;
    }

    /// <summary>
    /// Starts the request and returns at once; StoreJSON is filled later, only after a successful
    /// response.
    /// </summary>
    public void FetchStoreData(int storeId)
    {
        StartCoroutine(FetchDataFromServer(storeId));
    }

    // This coroutine handles the network request
    public IEnumerator FetchDataFromServer(int storeId)
    {
        string phpUrl = StoreManeger.StoreDirectory.PhpPath+"fetch_store_data.php"; // URL of the PHP file

        yield return new WaitForSeconds(0.1f);
        // storeId goes into the query string as is, so the script receives it as the store_id
        // parameter.
        string url = phpUrl + "?store_id=" + storeId;

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            // Network or HTTP failure leaves StoreJSON unchanged from any earlier fetch.
            if (request.result == UnityWebRequest.Result.Success)
            {
                string jsonResponse = request.downloadHandler.text;

                // Convert the JSON string directly into your C# class using JsonUtility
                StoreJSON = JsonUtility.FromJson<StoreResponse>(jsonResponse);

                // IMPORTANT: Check if the PHP script reported an error
                if (StoreJSON.status == "success")
                {
                    Debug.Log("Items Fetched Successfully");
                    Debug.Log("Boards Fetched Successfully");
                }
                else
                {
                    Debug.LogError("Error: " + StoreJSON.message);
                }
            }
            else
            {
                Debug.LogError("Failed to fetch data: " + request.error);
            }
        }
    }
}
