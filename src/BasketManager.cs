using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.IO;
using System;


[System.Serializable]
public class BasketData {
    /// <summary>
    /// The numeric store id is used here, while Basket_Updates.BasketData stores it as a string.
    /// </summary>
    public int store_id;
    public string basket;
    public string favorite;
}

public class BasketManager : MonoBehaviour {

    public static BasketManager ins;

    [System.Serializable]
    public class Basket {
        public List<BasketItem> items;
    }

    private Basket currentBasket;

    void Awake() { ins = this; }
    // Method to fetch basket data from the server
    public void GetBasketData(int userId, int? storeId = null) {
        StartCoroutine(FetchBasketData(userId, storeId));
    }

    public IEnumerator FetchBasketData(int userId, int? storeId) {
        // A null storeId gives the file name "Basket-.json", because concatenating a null int?
        // adds nothing.
        string filePath = StoreManeger.StoreDirectory.LocalAssetsPath + "Basket-" + storeId + ".json";

        // Check if the file exists
        if (File.Exists(filePath)) {
            string fileContent = File.ReadAllText(filePath);

            // Check if the file content is empty or invalid JSON (empty array)
            if (string.IsNullOrEmpty(fileContent) || fileContent == "[]") {
                Debug.Log("Default basket created successfully.");

                // Initialize an empty basket and save it locally
                currentBasket = new Basket {
                    items = new List<BasketItem>()
                };

                // Save the new empty basket locally
                File.WriteAllText(filePath, "[]");

                yield break;  // Exit the coroutine after creating the basket locally
            }

            // Remove the square brackets if present
            fileContent = fileContent.TrimStart('[');  // Remove the starting '['
            // JsonUtility cannot read arrays, so the outer brackets are removed to reach the
            // single object. This assumes exactly one basket object. Trim also strips any extra
            // leading or trailing brackets.
            fileContent = fileContent.TrimEnd(']');    // Remove the ending ']'

            // Deserialize the basket details
            BasketDetails basketDetails = JsonUtility.FromJson<BasketDetails>(fileContent);

            // Display the basket details
            Debug.Log("Store ID: " + basketDetails.store_id + ", Favorite: " + basketDetails.favorite);

            // Place the basket items inside the 'Basket' object
            currentBasket = new Basket {
                items = basketDetails.basket  // This will hold the actual basket items
            };

            Debug.Log("Basket loaded from device");
        }
        else {
            // If the file doesn't exist, download it from the server
            string url = StoreManeger.StoreDirectory.PhpPath + "get_basket.php?user_id=" + userId;

            // If storeId is provided, include it in the URL
            if (storeId.HasValue) {
                url += "&store_id=" + storeId.Value;
            }

            // Send a GET request to the PHP script
            using (UnityWebRequest request = UnityWebRequest.Get(url)) {
                yield return request.SendWebRequest();

                // Check for errors
                if (request.result == UnityWebRequest.Result.Success) {
                    string jsonResponse = request.downloadHandler.text;

                    // Check if the response is empty or invalid JSON (empty array)
                    if (string.IsNullOrEmpty(jsonResponse) || jsonResponse == "[]") {
                        Debug.Log("No basket found on the server. Creating a default basket.");

                        // Call the coroutine to create a default basket
                        yield return StartCoroutine(CreateDefaultBasket(userId, storeId));
                        File.WriteAllText(filePath, "[]");

                        yield break;  // Exit the coroutine after handling the default basket creation
                    }

                    // Remove the square brackets if present
                    jsonResponse = jsonResponse.TrimStart('[');  // Remove the starting '['
                    jsonResponse = jsonResponse.TrimEnd(']');    // Remove the ending ']'

                    // Deserialize the basket details
                    BasketDetails basketDetails = JsonUtility.FromJson<BasketDetails>(jsonResponse);

                    // Display the basket details
                    Debug.Log("Store ID: " + basketDetails.store_id + ", Favorite: " + basketDetails.favorite);

                    // Place the basket items inside the 'Basket' object
                    currentBasket = new Basket {
                        items = basketDetails.basket  // This will hold the actual basket items
                    };

                    // Save the file locally
                    File.WriteAllText(filePath, jsonResponse);

                    Debug.Log("Basket downloaded from server");
                }
                else {
                    Debug.LogError("Error fetching basket: " + request.error);
                }
            }
        }
    }

    // Function to create a default basket if none exists
    IEnumerator CreateDefaultBasket(int userId, int? storeId) {
        string url = StoreManeger.StoreDirectory.PhpPath + "add_or_update_basket.php";  // URL to create a new basket

        // Prepare the POST data (default empty basket)
        WWWForm form = new WWWForm();
        form.AddField("user_id", userId);
        // A missing store id is sent as 0. Locally the file is still named "Basket-.json".
        form.AddField("store_id", storeId.HasValue ? storeId.Value : 0);  // Use 0 if no store_id is provided
        form.AddField("basket", "[]");  // Default empty basket
        form.AddField("favorite", "false");

        // Send the POST request
        using (UnityWebRequest request = UnityWebRequest.Post(url, form)) {
            yield return request.SendWebRequest();

            // Check if the request was successful
            if (request.result == UnityWebRequest.Result.Success) {
                Debug.Log("Default basket created successfully.");

                // Initialize the default empty basket
                currentBasket = new Basket {
                    items = new List<BasketItem>()
                };
            }
            else {
                Debug.LogError("Error creating default basket: " + request.error);
            }
        }
    }
    // Method to get the basket object
    public Basket GetBasket() {
        return currentBasket;
    }

    // Method to return the count of items in the basket
    public int GetItemsCount() {
        if (currentBasket != null && currentBasket.items != null) {
            return currentBasket.items.Count;
        }
        // A basket that has not loaded yet reports zero items instead of throwing.
        return 0;  // Return 0 if the basket is empty or not initialized
    }


}
