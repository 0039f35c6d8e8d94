using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Basket_Updates : MonoBehaviour
{

    [Serializable]
    public class BasketData
    {
        /// <summary>
        /// The store id is a string here, and the list is serialized with Newtonsoft. The file
        /// keeps the array-of-one shape that FetchBasketData strips.
        /// </summary>
        public string store_id;
        public List<BasketItem> basket;
        public string favorite;
    }
    public static Basket_Updates ins;
    void Awake(){ins = this;}
    public List<BasketItem> GetBasketItems()
{
    int childCount = StoreManeger.Basket_Items.ins._Container.transform.childCount;
    List<BasketItem> basketItems = new List<BasketItem>();

    for (int i = 0; i < childCount; i++)
    {
        // The row layout is fixed: child 8 holds the item name and child 1 holds the quantity.
        // int.Parse throws if the quantity text is not an integer.
        string itemName = StoreManeger.Basket_Items.ins._Container.transform.GetChild(i).transform.GetChild(8).GetComponent<Text>().text;
        int amount = int.Parse(StoreManeger.Basket_Items.ins._Container.transform.GetChild(i).transform.GetChild(1).GetComponent<Text>().text);

        // Create a new BasketItem and add it to the list
        BasketItem basketItem = new BasketItem(itemName, amount);
        basketItems.Add(basketItem);
    }

    return basketItems;

}
public IEnumerator UpdateOrAddBasket_Locally(int storeId)
{
    // Admin mode never writes baskets, either locally or to the server.
    if (Switch_Mode.isAdmin) yield break;

    // Get the basket items
    List<BasketItem> basketItems = GetBasketItems();
    // An empty basket is still saved, so clearing the basket overwrites the earlier file.
    if (basketItems == null || basketItems.Count == 0)
    {
        Debug.LogWarning("Basket is empty! or no item added");
    }

    Debug.Log("Basket items count: " + basketItems.Count);

    // Create a list to hold the BasketData object for local save
    List<BasketData> basketDataList = new List<BasketData>
    {
        new BasketData
        {
            store_id = storeId.ToString(),
            basket = basketItems,  // Directly assign the list of basket items
            favorite = "no"
        }
    };

    // Serialize the list of BasketData objects into JSON format
    string jsonData = JsonConvert.SerializeObject(basketDataList, Formatting.None);

    // Save the JSON data to the file locally (no server interaction)
    File.WriteAllText(StoreManeger.StoreDirectory.LocalAssetsPath + "Basket-" + storeId.ToString() + ".json", jsonData);

    Debug.Log("Basket updated on this device");

    yield break;
}
public IEnumerator UpdateOrAddBasket(int storeId)
{
    if (Switch_Mode.isAdmin) yield break;

    // Get the basket items
    List<BasketItem> basketItems = GetBasketItems();
    if (basketItems.Count == 0)
    {
        Debug.LogWarning("Basket is empty! or no item added");
    }

    Debug.Log("Basket items count: " + basketItems.Count);

    // Serialize the list of BasketItem objects into JSON format
    string jsonData = JsonConvert.SerializeObject(basketItems, Formatting.None);

    // API URL for updating or adding the basket
    string url = StoreManeger.StoreDirectory.PhpPath + "add_or_update_basket.php";

    // Prepare the POST data (including the basket items and store_id)
    WWWForm form = new WWWForm();
    // This requires Login.ins to exist. Unlike LoadData, there is no fallback to PlayerPrefs.
    form.AddField("user_id", StoreManeger.Login.ins.userID.ToString());
    form.AddField("store_id", storeId.ToString());   // Send store_id along with the basket items
    form.AddField("basket", jsonData);               // Send basket items as JSON
    form.AddField("favorite", "no");                 // Add other necessary fields
    
    // Create and send the request using UnityWebRequest
    using UnityWebRequest request = UnityWebRequest.Post(url, form);
    

    // Wait for the response
    yield return request.SendWebRequest();

    // Check the response status
    if (request.result == UnityWebRequest.Result.Success)
    {
        Debug.Log("Response: " + request.downloadHandler.text);  // Log the server's response
    }
    else
    {
        Debug.LogError("Error updating basket: " + request.error);  // Log any errors
    }
}

}
