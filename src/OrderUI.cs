using UnityEngine;
using UnityEngine.UI;

public class OrderUI : MonoBehaviour
{
    public Text orderIdText;
    public Text createTimeText;
    public Text statusText;

    public string price;
    public string discount;
    public string tax;
    public string deliv_Cost;
    public string createdAt;
    public string total;
    public string status;
    public string order_items;
    public string tmpStatus;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(ShowDetailsPanel);
    }

    public void SetOrderData(Order order)
    {
        orderIdText.text = order.id.ToString();
        createTimeText.text = order.created_at;
        tmpStatus = order.status;
        price = order.price.ToString();
        discount = order.discount.ToString();
        tax = order.tax.ToString();
        deliv_Cost = order.deliv_cost.ToString();
        createdAt = order.created_at;
        total = order.total.ToString();
        order_items = order.order_items;
        switch (order.status)
        {
            case "0":
                status = "Order Received";
                statusText.color = new Color32(145, 0, 0, 255); // Red
                UserAccountManager.instance.txtStatus.color = new Color32(145, 0, 0, 255); // Red
                break;
            case "1":
                status = "Preparing";
                statusText.color = new Color32(145, 80, 0, 255); // Orange
                UserAccountManager.instance.txtStatus.color = new Color32(145, 80, 0, 255); // Orange
                break;
            case "2":
                status = "Awaiting Courier";
                statusText.color = new Color32(145, 135, 0, 255); // Yellow
                UserAccountManager.instance.txtStatus.color = new Color32(145, 135, 0, 255); // Yellow
                break;
            case "3":
                status = "On The Way";
                statusText.color = new Color32(100, 145, 0, 255); // Light Green
                UserAccountManager.instance.txtStatus.color = new Color32(100, 145, 0, 255); // Light Green
                break;
            case "4":
                status = "Delivered";
                statusText.color = new Color32(5, 145, 0, 255); // Green
                UserAccountManager.instance.txtStatus.color = new Color32(5, 145, 0, 255); // Green
                break;
        }
        statusText.text = status;
    }
    private void ShowDetailsPanel()
    {
        UserAccountManager.instance.Order_Details_Panel.SetActive(true);
        UserAccountManager.instance.txtPrice.text = float.Parse(price).ToString("F2") + " " + StoreManeger.StoreData.ins.LocalCurrency;
        UserAccountManager.instance.txtDiscount.text = (float.Parse(discount) * 100).ToString() + "%";
        UserAccountManager.instance.txtTax.text = (float.Parse(tax) * 100).ToString() + "%";
        UserAccountManager.instance.txtDelivCost.text = float.Parse(deliv_Cost).ToString("F2") + " " + StoreManeger.StoreData.ins.LocalCurrency;
        UserAccountManager.instance.txtOrderTime.text = createdAt;
        UserAccountManager.instance.txtTotal.text = float.Parse(total).ToString("F2") + " " + StoreManeger.StoreData.ins.LocalCurrency;
        UserAccountManager.instance.txtStatus.text = status;
        UserAccountManager.instance.txtStatus.color = ChangeStatusTextColor();

        StartCoroutine(UserAccountManager.instance.DisplayOrderItems(order_items));
    }

    private Color32 ChangeStatusTextColor()
    {
        switch (tmpStatus)
        {
            case "0":
                return new Color32(145, 0, 0, 255); // Red
            case "1":
                return new Color32(145, 80, 0, 255); // Orange
            case "2":
                return new Color32(145, 135, 0, 255); // Yellow
            case "3":
                return new Color32(100, 145, 0, 255); // Light Green
            case "4":
                return new Color32(5, 145, 0, 255); // Green
            default:
                return new Color32(128, 128, 128, 255); // Default Grey if status is unknown
        }
    }
}
