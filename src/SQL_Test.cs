using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class SQL_Test: MonoBehaviour
{
    IEnumerator Start()
    {
        // Create a form to send as POST data
        WWWForm form = new WWWForm();
        form.AddField("user_id", 8);
        form.AddField("store_id", 1);
        form.AddField("order_items", "[{\"ItemName\":\"Coffee -Ex C\",\"quantity\":1,\"price\":3.35}]"); // Add JSON string

        // Send the POST request
        string url = StoreManeger.StoreDirectory.PhpPath + "InsertOrder.php";
        print(url);
        using UnityWebRequest request = UnityWebRequest.Post(url, form);
        yield return request.SendWebRequest();

        // Check the result
        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Order sent successfully! Server response: " + request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error sending order: " + request.error);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
