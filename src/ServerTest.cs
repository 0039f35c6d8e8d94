using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ServerTest : MonoBehaviour
{
    // API base URL (StoreDirectory builds it from its API_domain setting)
    private static string BaseUrl => StoreManeger.StoreDirectory.API_Path;

    // API endpoints
    private const string StoreEndpoint = "/api/store";
    private const string ItemsEndpoint = "/api/basket";
    private const string GetJsonEndpoint = "/api/getJson";

    public TextAsset storeJson;
    public TextAsset itemsJson;


    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Upload());
    }


    IEnumerator PostStoreData()
    {
        string url = BaseUrl + StoreEndpoint;
        byte[] jsonBytes = storeJson.bytes;

        UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.uploadHandler = new UploadHandlerRaw(jsonBytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Store data posted successfully: " + request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error posting store data: " + request.error);
        }
    }

    IEnumerator PostItemsData()
    {
        string url = BaseUrl + ItemsEndpoint;
        byte[] jsonBytes = itemsJson.bytes;

        UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.uploadHandler = new UploadHandlerRaw(jsonBytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Items data posted successfully: " + request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error posting basket data: " + request.error);
        }
    }

    IEnumerator GetJsonData()
    {
        string url = BaseUrl + GetJsonEndpoint;

        UnityWebRequest request = UnityWebRequest.Get(url);
        request.downloadHandler = new DownloadHandlerBuffer();

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("JSON data retrieved successfully: " + request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error retrieving JSON data: " + request.error);
        }
    }


    IEnumerator Upload()
    {
        string url = BaseUrl + StoreEndpoint;
        byte[] bytes = storeJson.bytes;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormFileSection("storeFile", bytes, "TestingStoreFile", "application/octet-stream"));
        
        using UnityWebRequest www = UnityWebRequest.Post(url, formData);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Form upload complete!");
        }
    }
}
