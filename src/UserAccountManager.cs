/*
 * Drives the account screen of a store app. Once the user is logged in and the version check is
 * done, it wires the address, order and password buttons, binds the shared AddressManager instance
 * to this panel's edit controls, and lists the user's saved addresses; it lists them again after
 * each new sign-in. AddressManager.ins holds a single set of city, area, street, building and
 * floor controls, so GetAddresses points it at the edit fields and ShowNewAddressPanel points it
 * back at the controls captured in Start. Adding, updating and soft-deleting an address go to PHP
 * endpoints and then change the local address file or reload the list, while a password change is
 * posted as a form. LoadItemInfoData reads the local item catalogue into a name lookup and then
 * hands off to GetUserAccountDetails, which fills the profile texts and retries until the user row
 * appears; DisplayOrderItems uses that lookup for order thumbnails.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StoreManeger;
using TMPro;
using System.IO;
using UnityEngine.Networking;

/// <summary>
/// Inherits address loading and selected-address state from AddressManager, yet most calls go
/// through the shared AddressManager.ins, so inherited members and the shared instance are both
/// used.
/// </summary>
public class UserAccountManager : AddressManager
{
    /// <summary>
    /// Set in Awake so other scripts and the retry in GetUserAccountDetails can reach this
    /// component; if several exist, the last one to wake is kept.
    /// </summary>
    public static UserAccountManager instance;

    #region UI Elements Declaration
    [Header("==== User Account Objects ====")]

    [Header("UI Text / Title")]
    [SerializeField] private Text txtUsername;
    [SerializeField] private Text txtPhone;
    [SerializeField] private Text txtEmail;
    [SerializeField] private TMP_InputField Input_ShowPassword;

    [Header("Game Objects")]
    public GameObject Frame_Cover;

    [Header("Orders Game Objects")]
    public GameObject OrdersContainer;
    public GameObject OrdersTab;
    public GameObject OrderItemsContainer;
    public RectTransform rectOrder;
    public RectTransform rectOrderItem;
    public GameObject OrdersPrefab;
    public GameObject OrderItemPrefab;
    public GameObject Order_Details_Panel;

    [Header("Orders Details Texts")]
    public Text txtPrice;
    public Text txtDiscount;
    public Text txtTax;
    public Text txtDelivCost;
    public Text txtOrderTime;
    public Text txtTotal;
    public Text txtStatus;

    /// <summary>
    /// GetAddresses binds these controls into AddressManager.ins, so address loading and selection
    /// fill them.
    /// </summary>
    [Header("Edit Address Fields")]

    [SerializeField] private Dropdown uCitiesDropdown;
    [SerializeField] private Dropdown uAreasDropdown;
    [SerializeField] private Dropdown uStreetsDropdown;
    public TMP_InputField uInput_Building;
    public TMP_InputField uInput_Floor;

    [Header("Change Password Fields")]
    public TMP_InputField uInput_NewPass;
    public TMP_InputField uInput_ConfirmPass;
    public Button uChangePassBtn;
    public Text txtPassStatus;
    public GameObject uChangePassPanel;

    [Header("Buttons UI")]


    [SerializeField] private Button accountDetailsBtn;
    [SerializeField] private Button myAddressesBtn;
    public Button myOrdersBtn;
    [SerializeField] private Button addNewAddressBtn;
    [SerializeField] private Button deleteAddressBtn;
    [SerializeField] private Button showNewAddressPanelBtn;
    [SerializeField] private Button closeNewAddressPanelBtn;
    [SerializeField] private Button applyChangesBtn;
    #endregion
    #region Address Management


    #region Local Directories

    #region Item Info Data Load
    /// <summary>
    /// Maps each item name (nam) to its catalogue entry so DisplayOrderItems can find a thumbnail
    /// from the name on an order row. LoadItemInfoData fills it, keeps the first entry when names
    /// repeat and never removes entries from earlier loads.
    /// </summary>
    private Dictionary<string, ItemInfo> itemNameDictionary = new Dictionary<string, ItemInfo>();
    private ItemInfo[] items;
    #endregion


    #endregion
    #endregion


    private void Awake()
    {
        instance = this;
    }

    #region Starting
    IEnumerator Start()
    {
        // Nothing below runs until both flags are set; the listeners are added once, since Start
        // runs once per component.
        yield return new WaitUntil(() => Login.isLoggedIn && VersionChecker.isVersionCheckDone);

        // Captures the controls AddressManager.ins is bound to before GetAddresses rebinds it to
        // the edit fields; ShowNewAddressPanel binds these copies back.
        tmpCitiesDropdown = AddressManager.ins.citiesDropdown.GetComponent<Dropdown>();
        tmpAreasDropdown = AddressManager.ins.areasDropdown.GetComponent<Dropdown>();
        tmpStreetsDropdown = AddressManager.ins.streetsDropdown.GetComponent<Dropdown>();
        tmpInput_Building = AddressManager.ins.Input_Building.GetComponent<TMP_InputField>();
        tmpInput_Floor = AddressManager.ins.Input_Floor.GetComponent<TMP_InputField>();

        myOrdersBtn.onClick.AddListener(() => GetOrders());
        addNewAddressBtn.onClick.AddListener(() => StartCoroutine(AddNewAddress()));
        showNewAddressPanelBtn.onClick.AddListener(() => ShowNewAddressPanel());
        // Closing the new-address panel runs GetAddresses, which rebinds AddressManager.ins to the
        // edit fields and reloads the list.
        closeNewAddressPanelBtn.onClick.AddListener(() => StartCoroutine(GetAddresses()));
        deleteAddressBtn.onClick.AddListener(() => StartCoroutine(Delete_Address()));
        applyChangesBtn.onClick.AddListener(() => StartCoroutine(UpdateCurrentAddress()));


        uChangePassBtn.onClick.AddListener(() => UpdateUserPassword());

        // Any edit in the address form enables Apply; OnAddressSelection disables it again after
        // filling the form, because its own writes raise these same events.
        uCitiesDropdown.onValueChanged.AddListener((int index) =>
        {
            applyChangesBtn.interactable = true;
        });

        uAreasDropdown.onValueChanged.AddListener((int index) =>
        {
            applyChangesBtn.interactable = true;
        });

        uStreetsDropdown.onValueChanged.AddListener((int index) =>
        {
            applyChangesBtn.interactable = true;
        });

        uInput_Building.onValueChanged.AddListener((string text) =>
        {
            applyChangesBtn.interactable = true;
        });

        uInput_Floor.onValueChanged.AddListener((string text) =>
        {
            applyChangesBtn.interactable = true;
        });

        StartCoroutine(GetAddresses());

        // Each later sign-in (after a log-out) lists that user's own addresses
        while (true)
        {
            // Waiting for the flag to drop first means a session that stays signed in is not
            // reloaded; each false-then-true cycle of Login.isLoggedIn gives one reload.
            yield return new WaitUntil(() => !Login.isLoggedIn);
            yield return new WaitUntil(() => Login.isLoggedIn);
            // Clears the selection so the previous user's address is not kept as the target of
            // Apply or Delete.
            selectedAddress = new AddressData();
            StartCoroutine(GetAddresses());
        }
    }
    #endregion
    #region Account Details
    IEnumerator GetAddresses()
    {
        AddressManager.ins.citiesDropdown = uCitiesDropdown.GetComponent<Dropdown>();
        AddressManager.ins.areasDropdown = uAreasDropdown.GetComponent<Dropdown>();
        AddressManager.ins.streetsDropdown = uStreetsDropdown.GetComponent<Dropdown>();
        AddressManager.ins.Input_Building = uInput_Building.GetComponent<TMP_InputField>();
        AddressManager.ins.Input_Floor = uInput_Floor.GetComponent<TMP_InputField>();

        yield return StartCoroutine(AddressManager.ins.LoadData());
        // Removing before adding keeps a single subscription however often GetAddresses runs, so
        // one selection does not fill the form twice.
        AddressManager.ins.addressesDropdown.onValueChanged.RemoveListener(OnAddressSelection);
        AddressManager.ins.addressesDropdown.onValueChanged.AddListener(OnAddressSelection);
        // Adding the listener does not fire it, so the form is filled here for the option already
        // selected after the load.
        OnAddressSelection(addressesDropdown.value);
    }

    #region Orders
    /// <summary>
    /// Fetching is handed to FetchOrders for the signed-in user id; the coroutine runs on this
    /// component and stops if its GameObject is deactivated.
    /// </summary>
    public void GetOrders()
    {
        StartCoroutine(FetchOrders.ins.GetOrdersData(Login.ins.userID));
    }

    #endregion
    #endregion
    #region My Addresses
    /// <summary>
    /// Binds AddressManager.ins back to the controls captured in Start and reloads, so the
    /// new-address form, not the edit form, drives the city, area and street choices.
    /// </summary>
    private void ShowNewAddressPanel()
    {
        AddressManager.ins.citiesDropdown = AddressManager.ins.tmpCitiesDropdown.GetComponent<Dropdown>();
        AddressManager.ins.areasDropdown = AddressManager.ins.tmpAreasDropdown.GetComponent<Dropdown>();
        AddressManager.ins.streetsDropdown = AddressManager.ins.tmpStreetsDropdown.GetComponent<Dropdown>();
        AddressManager.ins.Input_Building = AddressManager.ins.tmpInput_Building.GetComponent<TMP_InputField>();
        AddressManager.ins.Input_Floor = AddressManager.ins.tmpInput_Floor.GetComponent<TMP_InputField>();

        StartCoroutine(AddressManager.ins.LoadData());
    }


    private IEnumerator AddNewAddress()
    {
        Frame_Cover.SetActive(true);
        // Starts at 0 and is replaced by the id from the callback; only a null counts as failure,
        // so if the callback never runs no error is logged.
        int? result = 0;
        // selectedCityId and selectedAreaId must hold integer text, because int.Parse throws
        // otherwise; street_id is passed as stored, and country, note, location and status are
        // fixed values.
        AddressData item = new AddressData
        {
            user_id = StoreManeger.Login.ins.userID,
            country = "Jordan",
            city_id = int.Parse(AddressManager.ins.selectedCityId),
            area_id = int.Parse(AddressManager.ins.selectedAreaId),
            street_id = AddressManager.ins.selectedStreetId,
            building = AddressManager.ins.Input_Building.text,
            floor = AddressManager.ins.Input_Floor.text,
            note = "n",
            location = "n",
            status = "0"
        };

        yield return StartCoroutine(ins.InsertAddress(item, (id) => result = id));

        if (result == null)
        {
            Debug.LogError("Failed to insert address.");
        }

        // The list is reloaded whether or not the insert succeeded.
        yield return StartCoroutine(AddressManager.ins.GetAddresses(StoreManeger.Login.ins.userID));
        Frame_Cover.SetActive(false);
    }


    private IEnumerator UpdateCurrentAddress()
    {
        // An id below 1 means no saved address is selected, so nothing is sent and the cover is
        // never shown.
        if (AddressManager.ins.selectedAddress.id < 1)
        {
            Debug.Log("No Selected Address to Update");
            yield break;
        }
        Frame_Cover.SetActive(true);

        string updateUrl = StoreDirectory.PhpPath + "update_address.php";
        Debug.Log(updateUrl);
        // Same fields as AddNewAddress, plus the id of the selected address so the server updates
        // that row.
        AddressData updateAddress = new AddressData
        {
            id = AddressManager.ins.selectedAddress.id,
            user_id = StoreManeger.Login.ins.userID,
            country = "Jordan",
            city_id = int.Parse(AddressManager.ins.selectedCityId),
            area_id = int.Parse(AddressManager.ins.selectedAreaId),
            street_id = AddressManager.ins.selectedStreetId,
            building = AddressManager.ins.Input_Building.text,
            floor = AddressManager.ins.Input_Floor.text,
            note = "n",
            location = "n",
            status = "0"
        };

        string updateJson = JsonUtility.ToJson(updateAddress);

        using UnityWebRequest www = new UnityWebRequest(updateUrl, "POST");

        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(updateJson);

        www.uploadHandler = new UploadHandlerRaw(bodyRaw);

        www.downloadHandler = new DownloadHandlerBuffer();

        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Address updated successfully: " + www.downloadHandler.text);
            // The local file takes the change only once the server has it
            InsertAddressToLocalFile(updateAddress.user_id, updateAddress.id, updateAddress);
        }
        else
        {
            Debug.LogError("Error updating address: " + www.error);
        }

        // Reloading runs after a failure too, and Apply is disabled afterwards until the user
        // edits again.
        yield return StartCoroutine(AddressManager.ins.GetAddresses(StoreManeger.Login.ins.userID));

        applyChangesBtn.interactable = false;

        Frame_Cover.SetActive(false);
    }



    private void OnAddressSelection(int index)
    {
        // The dropdown has no placeholder row: index 0 is the first address, and an empty list has none.
        if (index < 0 || index >= addressesDropdown.options.Count)
        {
            return;
        }
        string selectedOption = addressesDropdown.options[index].text;


        // Each option is expected as comma-separated city, area, street, building and floor, so
        // "Amman, Abdoun, Main St, 12, 3" yields five trimmed parts. A comma inside any part
        // shifts the later fields, and fewer than five parts leaves the form unchanged.
        string[] details = selectedOption.Split(',');

        if (details.Length >= 5)
        {

            string city = details[0].Trim();
            string area = details[1].Trim();
            string street = details[2].Trim();
            string building = details[3].Trim();
            string floor = details[4].Trim();

            // Each dropdown moves to the first option whose text matches exactly; with no match it
            // keeps its current value.
            for (int i = 0; i < uCitiesDropdown.options.Count; i++)
            {
                if (uCitiesDropdown.options[i].text == city)
                {
                    uCitiesDropdown.value = i;
                    break;
                }
            }

            for (int i = 0; i < uAreasDropdown.options.Count; i++)
            {
                if (uAreasDropdown.options[i].text == area)
                {
                    uAreasDropdown.value = i;
                    break;
                }
            }

            for (int i = 0; i < uStreetsDropdown.options.Count; i++)
            {
                if (uStreetsDropdown.options[i].text == street)
                {
                    uStreetsDropdown.value = i;
                    break;
                }
            }

            uInput_Building.text = building;
            uInput_Floor.text = floor;
        }

        // Runs last because the writes above raise the handlers that enable Apply, so a freshly
        // loaded address starts with Apply disabled.
        applyChangesBtn.interactable = false;
    }

    private IEnumerator Delete_Address()
    {
        if (AddressManager.ins.selectedAddress.id < 1)
        {
            Debug.Log("No Selected Address to Update");
            yield break;
        }
        Frame_Cover.SetActive(true);

        // JSON body
        string json = JsonUtility.ToJson(new StatusUpdateRequest
        {
            id = AddressManager.ins.selectedAddress.id,
            status = "2"
        });

        string deleteUrl = StoreDirectory.PhpPath + "update_address_status.php";

        // Create WebRequest
        using (UnityWebRequest webRequest = new UnityWebRequest(deleteUrl, "POST"))
        {
            webRequest.SetRequestHeader("Content-Type", "application/json");

            // Attach JSON body
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);

            // Create a DownloadHandler to receive response
            webRequest.downloadHandler = new DownloadHandlerBuffer();

            // Send request and wait for completion
            yield return webRequest.SendWebRequest();

            // Check if request was successful
            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Status updated successfully: " + webRequest.downloadHandler.text);
                AddressManager.ins.DeleteAddressFromLocalFile(AddressManager.ins.selectedAddress.id);
            }
            else
            {
                Debug.LogError("Error updating status: " + webRequest.error);
            }
        }
        Frame_Cover.SetActive(false);
    }
    #endregion

    #region Account Data Load

    public IEnumerator LoadItemInfoData()
    {
        // Waits one frame before showing the cover.
        yield return null;

        Frame_Cover.SetActive(true);
        #region Fetch Item Information to Variables
        string itemsInfoPath = StoreDirectory.LocalAssetsPath + StoreDirectory.itemsInfoJsonFileName + ".json";
        if (File.Exists(itemsInfoPath))
        {
            // StoreData receives the raw text; the same file is read again below for parsing.
            StoreData.ins.ItemInfoJSON = File.ReadAllText(itemsInfoPath);
        }


        if (File.Exists(itemsInfoPath))
        {
            string jsonData = File.ReadAllText(itemsInfoPath);

            items = JsonHelper.FromJson<ItemInfo>(jsonData);

            foreach (ItemInfo item in items)
            {
                // A repeated name keeps its first entry; a later duplicate is skipped rather than
                // throwing on Add.
                if (!itemNameDictionary.ContainsKey(item.nam))
                {
                    itemNameDictionary.Add(item.nam, item);
                }
            }
        }
        else
        {
            Debug.LogWarning("Item info JSON file not found!");
        }
        #endregion

        // Started, not awaited, so this coroutine finishes while the account lookup waits for user
        // data.
        StartCoroutine(GetUserAccountDetails());
    }

    public IEnumerator GetUserAccountDetails()
    {
        yield return new WaitUntil(() => GetUsersData.ins.isUserDataLoaded);

        // Find user details by the signed-in user's id (PlayerPrefs keep the name only with "remember me")
        List<RowData> userRows = GetUsersData.ins.tableData.rows;

        if (userRows == null || userRows.Count == 0)
        {
            Debug.LogError("Users list is null or empty. Ensure data is loaded correctly.");
            yield break;
        }

        // FirstOrDefault gives null when no row has the signed-in id, which leads to the retry
        // branch.
        RowData userDetails = userRows.FirstOrDefault(row => row.id == Login.ins.userID);

        if (userDetails != null)
        {
            // Update UI elements
            txtUsername.text = userDetails.name;
            txtPhone.text = userDetails.phone;
            txtEmail.text = userDetails.email;
            Input_ShowPassword.text = userDetails.pass;

            yield return new WaitUntil(() => AddressManager.ins != null);

            Debug.Log("Account details populated successfully.");
            // Restores the cover text and color left by an earlier failure message before hiding
            // the cover.
            Frame_Cover.GetComponentInChildren<Text>().color = Color.black;
            Frame_Cover.GetComponentInChildren<Text>().text = "Please wait ...";
            Frame_Cover.SetActive(false);
        }
        else
        {
            Debug.LogWarning("Account details not loaded, log out then try again");
            Frame_Cover.GetComponentInChildren<Text>().color = Color.red;
            Frame_Cover.GetComponentInChildren<Text>().text = "Account details not loaded, try again later";
            yield return new WaitForSeconds(1.5f);
            // Retries after 1.5 s by running LoadItemInfoData again, which reloads the catalogue
            // and starts a fresh GetUserAccountDetails. That call returns once the lookup has
            // started, so each retry ends this coroutine instead of nesting, and the cycle repeats
            // until the user row is found.
            yield return StartCoroutine(instance.LoadItemInfoData());
        }

        yield return true;
    }

    #endregion

    #region Orders Data
    public IEnumerator DisplayOrderItems(string orderItemsJson)
    {
        OrderItem[] OrderItems = JsonHelper.FromJson<OrderItem>(orderItemsJson);

        foreach (Transform child in OrderItemsContainer.transform)
        {
            Destroy(child.gameObject);
        }
        // Height is 61 units per child row, with x at 0 so the width follows the anchors; three
        // rows give 183.
        rectOrderItem.sizeDelta = new Vector2(0, OrderItemsContainer.transform.childCount * 61);

        foreach (OrderItem item in OrderItems)
        {
            // Instantiate item prefab
            GameObject orderItem = Instantiate(OrderItemPrefab, OrderItemsContainer.transform);

            // Set item details
            Text itemNameText = orderItem.transform.Find("txt_Name").GetComponent<Text>();
            Text txt_Qty = orderItem.transform.Find("txt_Qty").GetComponent<Text>();
            Text txt_Price = orderItem.transform.Find("txt_Price").GetComponent<Text>();
            RawImage Thumb = orderItem.transform.Find("Thumb").GetComponent<RawImage>();




            //Fill the order item details
            itemNameText.text = item.ItemName;
            txt_Qty.text = "Qty: " + item.quantity.ToString();
            // F2 keeps two decimals, so 3.5 shows as "Price: 3.50".
            txt_Price.text = "Price: " + item.price.ToString("F2");

            // A name found in the catalogue gets a thumbnail at once, from whatever
            // LoadThumpTexture can load now.
            if (itemNameDictionary.ContainsKey(itemNameText.text))
            {
                itemNameDictionary[itemNameText.text].LoadThumpTexture();
                Thumb.texture = itemNameDictionary[itemNameText.text].GetThump();
            }

            // Handle thumbnail
            if (itemNameDictionary.ContainsKey(itemNameText.text))
            {
                string thumpLocalPath = StoreManeger.StoreDirectory.LocalAssetItemsThumpPath + itemNameDictionary[itemNameText.text].code + ".png";

                // Waits with no timeout until the PNG named by the item code exists, and later
                // rows are not created until it does. Names missing from the catalogue skip both
                // the wait and the thumbnail.
                yield return new WaitUntil(() => File.Exists(thumpLocalPath));
            }

            if (itemNameDictionary.ContainsKey(itemNameText.text))
            {
                // Loads the texture again now that the file is on disk.
                itemNameDictionary[itemNameText.text].LoadThumpTexture();
                Thumb.texture = itemNameDictionary[itemNameText.text].GetThump();
                print("Thumb refreshed");
            }

            rectOrderItem.sizeDelta = new Vector2(0, OrderItemsContainer.transform.childCount * 61);
        }
    }

    #endregion

    #region Change Password

    public void UpdateUserPassword() //Button OnClick
    {
        // Passes if either field has text. The equality test then rejects a single filled field,
        // because text never equals an empty string, so a request is sent only when both fields
        // are filled and identical. Two empty fields reach the else branch.
        if (!string.IsNullOrEmpty(uInput_NewPass.text) || !string.IsNullOrEmpty(uInput_ConfirmPass.text))
        {
            if (uInput_NewPass.text == uInput_ConfirmPass.text)
            {
                int userId = Login.ins.userID;
                string newPassword = uInput_NewPass.text;

                // Send the request to update the password

                StartCoroutine(SendPasswordUpdateRequest(userId, newPassword));
            }
            else
            {
                txtPassStatus.color = Color.red;
                txtPassStatus.text = "The entered passwords are not identical";
            }
        }
        else
        {
            Debug.Log("Fill the 2 passwords fields");
            txtPassStatus.color = Color.red;
            txtPassStatus.text = "Fill all password fields";
        }
    }
    private IEnumerator SendPasswordUpdateRequest(int id, string newPassword)
    {
        Frame_Cover.SetActive(true);

        string updatePassURL = StoreDirectory.PhpPath + "update_password.php";

        // Posted as form fields id and pass rather than JSON.
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("pass", newPassword);

        using UnityWebRequest request = UnityWebRequest.Post(updatePassURL, form);

        yield return request.SendWebRequest();

        // Success means there was no connection or HTTP error; the response text is only logged,
        // not checked.
        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Response: " + request.downloadHandler.text);
            // Saved credentials and the login field take the new password, so later sign-ins use
            // it.
            PlayerPrefs.SetString("Pass", uInput_NewPass.text);
            Login.ins.Input_Password.text = uInput_NewPass.text;
        }
        else
        {
            Debug.LogError("Error: " + request.error);
        }

        // The status text and the panel are reset whatever the outcome.
        txtPassStatus.color = Color.black;
        txtPassStatus.text = "Type new password";

        uChangePassPanel.SetActive(false);
        Frame_Cover.SetActive(false);
    }

    #endregion

    /// <summary>
    /// Body of the status-change request in Delete_Address; JsonUtility writes its public fields id
    /// and status.
    /// </summary>
    [System.Serializable]
    public class StatusUpdateRequest
    {
        public int id;
        public string status;
    }
}

/// <summary>
/// Serializable so JsonUtility can read and write its public fields: a file name, JSON text and a
/// user id.
/// </summary>
[System.Serializable]
public class UploadData
{
    public string fileName;
    public string jsonData;
    public int userId;
}

/// <summary>
/// One basket line pairing an item code with its quantity.
/// </summary>
[System.Serializable]
public class BasketItem
{
    public string itemCode;
    public int ItemQty;

    public BasketItem(string code, int qty)
    {
        itemCode = code;
        ItemQty = qty;
    }
}

/// <summary>
/// Groups a store id, its basket lines and a favorite string; the constructor stores the given list
/// itself, not a copy.
/// </summary>
[System.Serializable]
public class BasketDetails
{
    public string store_id;
    public List<BasketItem> basket;
    public string favorite;

    public BasketDetails(string storeId, List<BasketItem> basket, string favorite)
    {
        store_id = storeId;
        this.basket = basket;
        this.favorite = favorite;
    }
}

/// <summary>
/// JsonUtility cannot parse a top-level JSON array, so WrapJson turns "[1,2]" into {"list":[1,2]},
/// which then maps onto the list field. The input is not checked to be an array.
/// </summary>
[System.Serializable]
public class Wrapper<T>
{
    public List<T> list;

    // Helper method to wrap JSON array
    public static string WrapJson(string jsonArray)
    {
        return "{\"list\":" + jsonArray + "}";
    }
}

/// <summary>
/// Request body carrying a single identifier string.
/// </summary>
[System.Serializable]
public class VerificationRequest
{
    public string Identifier;
}

/// <summary>
/// Request body carrying one order id.
/// </summary>
[System.Serializable]
public class OrderEmailRequest
{
    public string orderID; // The unique OrderID
}

/// <summary>
/// One user row; GetUserAccountDetails matches id against the signed-in user and shows name, phone,
/// email and pass.
/// </summary>
[System.Serializable]
public class RowData
{
    public int id;
    public string name;
    public string pass;
    public string phone;
    public string email;
    public int own;
    public int status;
}

/// <summary>
/// Holds a list of user rows under the key rows.
/// </summary>
[System.Serializable]
public class RowDataList
{
    public List<RowData> rows;
}
