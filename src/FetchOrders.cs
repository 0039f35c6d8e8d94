/*
 * Polls the order service for one user every five seconds while the orders tab stays open, and
 * rebuilds the order list UI from each successful reply. GetOrdersData removes the orders button's
 * listeners and shows a cover frame while polling, then restores the listener and hides the cover
 * once the tab is closed. Each reply is parsed through JsonHelper and handed to ProcessOrders,
 * which is started without being waited on, so the polling interval does not depend on how long
 * the rebuild takes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class FetchOrders : MonoBehaviour
{
    public static FetchOrders ins;

    void Awake()
    {
        ins = this;
    }

    public IEnumerator GetOrdersData(int userId)
    {
        UserAccountManager.instance.Frame_Cover.SetActive(true);
        UserAccountManager.instance.myOrdersBtn.onClick.RemoveAllListeners();
        string url = StoreManeger.StoreDirectory.PhpPath + "get_orders.php"; // get orders

        // The user id goes in the query string, so user 12 gives get_orders.php?user_id=12.
        string urlWithParam = string.Format("{0}?user_id={1}", url, userId);

        // Ensure the loop is controlled by OrdersTab being active
        while (UserAccountManager.instance.OrdersTab.activeSelf)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get(urlWithParam))
            {
                yield return webRequest.SendWebRequest();

                if (webRequest.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("Refresh Orders List ...");
                    Order[] ordersList = JsonHelper.FromJson<Order>(webRequest.downloadHandler.text);
                    StartCoroutine(ProcessOrders(ordersList));
                }
                else
                {
                    // A failed request leaves the current list as it is until the next poll.
                    Debug.LogError("Request Failed: " + webRequest.error + webRequest.downloadHandler.text);
                }
            }

            // Wait for 5 seconds before checking OrdersTab and making the next request
            yield return new WaitForSeconds(5f);
        }

        UserAccountManager.instance.myOrdersBtn.onClick.AddListener(UserAccountManager.instance.GetOrders);
        Debug.Log("Order Button listner added");
        UserAccountManager.instance.Frame_Cover.SetActive(false);
    }

    IEnumerator ProcessOrders(Order[] orders)
    {
        foreach (Transform itm in UserAccountManager.instance.OrdersContainer.transform)
        {
            Destroy(itm.gameObject);
        }

        // Destroy takes effect at the end of the frame, so this pause lets the old rows go before
        // childCount is read, making the first height zero.
        yield return new WaitForSeconds(0.1f);

        UserAccountManager.instance.rectOrder.sizeDelta = new Vector2(0, UserAccountManager.instance.OrdersContainer.transform.childCount * 85);

        foreach (Order order in orders)
        {
            GameObject newItem = Instantiate(UserAccountManager.instance.OrdersPrefab, UserAccountManager.instance.OrdersContainer.transform);
            newItem.tag = "Order_Item";

            // The height grows by 85 for each row as it is added, so four orders give 340.
            UserAccountManager.instance.rectOrder.sizeDelta = new Vector2(0, UserAccountManager.instance.OrdersContainer.transform.childCount * 85);
            OrderUI orderUi = newItem.GetComponent<OrderUI>();
            if (orderUi != null)
            {
                orderUi.SetOrderData(order);
            }
        }

        UserAccountManager.instance.Frame_Cover.SetActive(false);

    }
}

[System.Serializable]
public class Order
{
    public int id;
    public int user_id;
    public string order_items; // JSON string of order items
    public string status;
    public string created_at;
    public string updated_at;
    public float price;
    public float discount;
    public float tax;
    public float deliv_cost;
    public float total;
    public string address;
    public string note;
}

[System.Serializable]
public class OrderItem
{
    public string ItemName;
    public int quantity;
    public float price;
}

// Helper class to parse JSON arrays
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        // JsonUtility cannot parse a top-level array, so the text is wrapped under the key Orders,
        // which must match the Wrapper field name.
        return JsonUtility.FromJson<Wrapper<T>>("{ \"Orders\": " + json + "}").Orders;
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] Orders;
    }
}
