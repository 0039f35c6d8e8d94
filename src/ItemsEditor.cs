/*
 * Drives an admin editor screen for two kinds of item data. The first is the shared item
 * catalogue, downloaded as a JSON array from fetch_items.php and changed with add, update and
 * delete requests. The second is the per-store item list held in StoreData.ins.storeItems, which
 * is edited in place, written to a local JSON file named after the store id and then sent to the
 * server through StoreDataUploader. StartingItemEditor picks the store from Login.ins.AdminOwn,
 * loads its local data and fills the dropdowns, and only then attaches the UI listeners. Each
 * request raises Frame_Cover with a loading image; SuccessMsg or ErrorMsg takes it down after a
 * short delay. The file browser callbacks share dialogType, dialogExtension and bundleFilePath to
 * decide whether a picked file becomes the thumbnail preview, the 2D image preview or the bundle
 * to upload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using System.IO;
using System.Linq;
using SimpleFileBrowser;
using Newtonsoft.Json;
using LitJson;
using StoreManeger;

public class ItemsEditor : MonoBehaviour
{
    #region vars
    /// <summary>
    /// Set in Awake so other scripts can reach this editor; a later instance overwrites it.
    /// </summary>
    public static ItemsEditor ins;


    [Header("Dropdown Lists")]
    [SerializeField] private TMP_Dropdown dropdownItems;
    [SerializeField] private TMP_Dropdown dropdownItemsSort;
    [SerializeField] private TMP_Dropdown dropdownType;
    [SerializeField] private TMP_Dropdown dropdownBundleOS;
    [SerializeField] private TMP_Dropdown dropdownStores;
    /// <summary>
    /// Server folder passed to UploadBundle; it starts as the "win" folder in StartingItemEditor
    /// and is changed only by SwitchBundleOS.
    /// </summary>
    private string bundleCustomPath;
    private string tmpType;
    /// <summary>
    /// Holds a store id, not a dropdown index; it is set after HandleDropdownSelection has read
    /// that store, and it is used by Load_Store and by the reloads done for the admin of all
    /// stores.
    /// </summary>
    private int Selected_Store;
    private StoreManeger.Item[] itemsSortList;



    [Header("General Items Fields")]
    [SerializeField] private TMP_InputField inputCode;
    [SerializeField] private TMP_InputField inputName;
    [SerializeField] private TMP_InputField inputBrand;
    [SerializeField] private TMP_InputField inputWeight;
    [SerializeField] private TMP_InputField inputWidth;
    [SerializeField] private TMP_InputField inputHeight;
    [SerializeField] private TMP_InputField inputDepth;
    [SerializeField] private TMP_InputField inputDesc;
    [SerializeField] private TMP_InputField inputNote;

    [Header("Custom Store Items Fields")]
    [SerializeField] private TMP_InputField inputCode2;
    [SerializeField] private TMP_InputField inputP_D;
    [SerializeField] private TMP_InputField inputE_D;
    [SerializeField] private TMP_InputField inputPrice;
    [SerializeField] private TMP_InputField inputDprt;
    [SerializeField] private TMP_InputField inputCate;
    [SerializeField] private TMP_InputField inputParent;
    [SerializeField] private TMP_InputField inputDesc2;
    [SerializeField] private TMP_InputField inputNote2;
    [SerializeField] private TMP_InputField inputLayer;

    [Header("Nav / Control Buttons")]
    public Button BtnAdd;
    public Button BtnUpdate;
    public Button BtnDelete;
    public Button BtnAddNew;
    public Button BtnCancel;
    public Button BtnChangeThumb;
    public Button BtnChangeBundle;
    public Button BtnAdd2;
    public Button BtnUpdate2;
    public Button BtnDelete2;
    public Button BtnLoginStore;
    public Toggle tgl_UpdateThumbs;


    [Header("UI Frames - Panels - Images")]
    public GameObject Frame_ItemInfo;
    [Header("UI Frames - Panels - Images")]
    public GameObject Frame_ItemSort;
    [Header("UI Frames - Panels - Images")]
    public GameObject Frame_Cover;
    public GameObject MainButtonSection;
    public GameObject AddNewSection;
    public GameObject ThumbUploadSection;
    public GameObject ImgUploadSection;
    public GameObject ImgLoad;
    public GameObject ImgTick;
    public GameObject ImgError;
    public GameObject BtnEditYouritem;
    public GameObject BtnGotoStore;
    public GameObject BtnGeneralItems;
    public GameObject SelectStoreSection;
    public GameObject ButtonsSection;

    [Header("Misc")]
    public Text txt_Status;
    [Header("Misc")]
    public Text txtProgress;
    public Image ImgPreview;
    public Image BundlePreview;
    public Image BundleIcon;
    public Image ImageIcon;
    public Image ThumbImg;
    public Image NoThumbImg;
    public List<TMP_InputField> inputFields;

    /// <summary>
    /// Only the texts "0" and "11" are acted on later: "0" is handled as a 3D bundle and "11" as a
    /// 2D image in SwitchItemType, Load_thumb and Uploading_Thumb.
    /// </summary>
    private string[] options = { "0", "11"}; //dropdownType
    /// <summary>
    /// The option text itself selects the folder in SwitchBundleOS, so these strings and the cases
    /// there must stay in step.
    /// </summary>
    private string[] bundleOptions = { "win", "android", "webgl"}; //dropdownBundleOS

    /// <summary>
    /// Filled in StartingItemEditor with one entry per stores table row, keyed by option index. For
    /// example, if the second row has id "7", then index 1 maps to 7.
    /// </summary>
    private Dictionary<int, int> dropdownIndexToIdMap = new Dictionary<int, int>();
    // inner data
    public System.Collections.Generic.List<StoreManeger.ItemInfo> items = new System.Collections.Generic.List<StoreManeger.ItemInfo>();
    /// <summary>
    /// Read once when the component is created; each endpoint name is appended to it in
    /// SendDataToServer.
    /// </summary>
    private string baseUrl = StoreManeger.StoreDirectory.PhpPath;
    /// <summary>
    /// The raw JSON array from the last successful catalogue fetch. It is wrapped for JsonUtility
    /// in FetchItems and parsed again with LitJson in Update_StoreItems_JSON.
    /// </summary>
    private string items_Info;


    //file browser settings ---
    private string dialogExtension;
    /// <summary>
    /// Read by OpenPreviewImage and by the dialog callback: a "Thumb" pick only changes ImgPreview,
    /// while a "Bundle" pick also keeps the path for upload.
    /// </summary>
    private string dialogType; //Thumb , Bundle
    /// <summary>
    /// Path of the last file picked in a "Bundle" dialog; the cancel callback sets it back to null.
    /// </summary>
    private string bundleFilePath;

    // ItemInfo Window or Item Sort Window switch ---
    private bool Item_Sort_Mode = false;
    /// <summary>
    /// True when the login is tied to one store. It makes reloads use Login.ins.AdminOwn instead of
    /// Selected_Store.
    /// </summary>
    private bool isNormalAdmin = false;
    /// <summary>
    /// While true, the end of FetchItems leaves Frame_Cover raised, so a catalogue refresh does not
    /// uncover a running upload.
    /// </summary>
    private bool isUploadingImage = false;
    /// <summary>
    /// JsonUtility cannot parse a top-level JSON array, so FetchItems wraps the downloaded array as
    /// an object with an "items" member and parses it into this class.
    /// </summary>
    [System.Serializable]
    public class ItemList
    {

        /// <summary>
        /// Field name must match the "items" key built in FetchItems, or JsonUtility leaves it
        /// null.
        /// </summary>
        public System.Collections.Generic.List<StoreManeger.ItemInfo> items;
    }
    #endregion


    #region StartingItemEditor
    private void Awake() { ins = this; }
    /// <summary>
    /// Setup runs as a coroutine because it must wait for the local store data before it can build
    /// the dropdowns.
    /// </summary>
    void Start()
    {
        StartCoroutine(StartingItemEditor());
    }
    IEnumerator StartingItemEditor()
    {
        // The id 9999 stands for the admin of all stores, who chooses a store from dropdownStores;
        // any other id is the one store this admin edits.
        if (Login.ins.AdminOwn != 9999)
        {
            SelectStoreSection.SetActive(false);
            ButtonsSection.SetActive(true);

            // When XR is enabled, both editor buttons stay hidden for either kind of admin.
            if (!UnityEngine.XR.XRSettings.enabled)
            {
                BtnEditYouritem.SetActive(true);
                BtnGeneralItems.SetActive(false);
            }
            else
            {
                BtnEditYouritem.SetActive(false);
                BtnGeneralItems.SetActive(false);
            }
            isNormalAdmin = true;
            // Waits for the store's local data so that storeItems is filled before FetchItems
            // builds the sort dropdown from it.
            yield return StartCoroutine(StoreData.ins.ReadFromLocal(Login.ins.AdminOwn));

            ClearInputs2();
            // Started without waiting, so the store list below is built while the catalogue is
            // still downloading.
            StartCoroutine(FetchItems());

        }
        else //Login.ins.AdminOwn == 9999
        {
            SelectStoreSection.SetActive(true);
            ButtonsSection.SetActive(false);

            if (!UnityEngine.XR.XRSettings.enabled)
            {
                BtnEditYouritem.SetActive(true);
                BtnGeneralItems.SetActive(true);
            }
            else
            {
                BtnEditYouritem.SetActive(false);
                BtnGeneralItems.SetActive(false);
            }
            isNormalAdmin=false;
        }
        BtnGotoStore.SetActive(true);


        // Fetch Stores List in Dropdown

        dropdownStores.ClearOptions();
        // One option per row, added in row order, so each option index lines up with its key in
        // dropdownIndexToIdMap.
        for (int i = 0; i < StoreData.ins.tableData.rows.Count; i++)
        {
            var row = StoreData.ins.tableData.rows[i];
            dropdownStores.options.Add(new TMP_Dropdown.OptionData(row.name));
            // int.Parse throws if a row id is not an integer, which would stop this coroutine
            // before any listener is attached.
            dropdownIndexToIdMap[i] = int.Parse(row.id); // Save the mapping
        }
        dropdownStores.RefreshShownValue();

        // For a store admin, the start index is found by searching the map for AdminOwn. If no row
        // has that id, FirstOrDefault returns a default pair with key 0, so the first store is
        // loaded.
        UnityEngine.Debug.Log("Loading Stores List ...");

        // A store admin starts on its own store, the admin of all stores on the first one. This
        // initial load runs before any listeners are attached, so it does not fire onValueChanged.
        yield return StartCoroutine(HandleDropdownSelection(isNormalAdmin ? dropdownIndexToIdMap.FirstOrDefault(p => p.Value == Login.ins.AdminOwn).Key : 0));


        // Populate dropdown with options
        dropdownType.ClearOptions();
        // Type options are added only after the store load, so the type dropdown stays empty until
        // that finishes.
        var optionsList = new List<string>(options);
        dropdownType.AddOptions(optionsList);

        dropdownBundleOS.ClearOptions();
        var bundleOptionsList = new List<string>(bundleOptions);
        dropdownBundleOS.AddOptions(bundleOptionsList);


        // Matches the first bundle OS option ("win"), which is what the dropdown shows before the
        // user changes it.
        bundleCustomPath = "assetbundles/win";



        // Adding UI Listeners

        dropdownItems.onValueChanged.AddListener(UpdateFields);
        // UpdateFields2 receives the index of the filtered sort list, not an index into
        // storeItems.
        dropdownItemsSort.onValueChanged.AddListener(UpdateFields2);
        // The index is ignored; SwitchItemType reads the dropdown's current value instead.
        dropdownType.onValueChanged.AddListener(index => SwitchItemType());
        dropdownBundleOS.onValueChanged.AddListener(index => SwitchBundleOS());


        // Each change of store reloads its data; the store admin's own store was already loaded
        // above.
        dropdownStores.onValueChanged.AddListener(selectedIndex =>
        {
            StartCoroutine(HandleDropdownSelection(selectedIndex));
        });



        BtnAdd.onClick.AddListener(AddNew);
        BtnUpdate.onClick.AddListener(UpdateSelectedItem);
        BtnDelete.onClick.AddListener(DeleteSelectedItem);

        BtnAdd2.onClick.AddListener(AddNew);
        // Saves the store item whose code is in inputCode2, whatever the sort dropdown currently
        // shows.
        BtnUpdate2.onClick.AddListener(() => StartCoroutine(SaveUpdatedFields(inputCode2.text)));

        // BtnAdd only opens the add section; this button sends the new item to the server.
        BtnAddNew.onClick.AddListener(() => StartCoroutine(AddNewItem()));
        BtnCancel.onClick.AddListener(CloseAddNewSection);

        BtnChangeThumb.onClick.AddListener(OpenDialogThumb);
        BtnChangeBundle.onClick.AddListener(OpenDialogBundle);


        // Starts in the state that SwitchItemType gives type "0", matching the first option of
        // dropdownType.
        dialogExtension = ".bundle";
        dialogType = "Bundle";
        ImgPreview.sprite = ThumbImg.sprite;
        BundlePreview.sprite = BundleIcon.sprite;

        // OpenFileDialog replaces this filter on every call with one for the current extension.
        FileBrowser.SetFilters(false, new FileBrowser.Filter("Images", ".png"));

    }


    /// <summary>
    /// Applies a dropdownStores selection: it turns the option index into a store id, makes that id
    /// the current admin store and reads its local data.
    /// </summary>
    IEnumerator HandleDropdownSelection(int index)
    {
        if (dropdownIndexToIdMap.TryGetValue(index, out int selectedId))
        {
            // Perform actions with the selected ID
            UnityEngine.Debug.Log($"Selected ID: {selectedId}");

            // Changing AdminOwn also changes which local JSON file SaveUpdatedFields and
            // Update_StoreItems_JSON write to.
            Login.ins.AdminOwn = selectedId;
            // The store button stays disabled while the data is read; Selected_Store only changes
            // once the read has finished.
            BtnLoginStore.interactable = false;
            yield return StartCoroutine(StoreData.ins.ReadFromLocal(selectedId));
            Selected_Store = selectedId;
            BtnLoginStore.interactable = true;
            ClearInputs2();
        }
        else
        {
            UnityEngine.Debug.LogError("Selected index not found in the mapping!");
        }
        // Reached in both branches; an unknown index only logs an error and changes nothing.
        yield return null;
    }

    /// <summary>
    /// Leaves store selection and shows the editing buttons, then downloads the catalogue for the
    /// chosen store's view.
    /// </summary>
    public void Show_Editor_Buttons()
    {
        SelectStoreSection.SetActive(false);
        ButtonsSection.SetActive(true);
        StartCoroutine(FetchItems());
    }
    /// <summary>
    /// Opens the chosen store in the "Supermarket" scene in admin mode. The store name given to
    /// Login is "Store_" followed by whatever Get_Store_Type returns for Selected_Store.
    /// </summary>
    public void Load_Store()
    {
        txt_Status.text = "Please wait while loading store ...";
        Frame_Cover.SetActive(true);
        ImgLoad.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);

        Login.ins.Selected_Store = "Store_" + StoreData.ins.Get_Store_Type(Selected_Store);

        // The scene load runs as a coroutine on Login, so the admin flag below is set before that
        // load finishes.
        StartCoroutine(Login.ins.LoadSceneAsync("Supermarket"));
        Switch_Mode.isAdmin = true;
    }

    #endregion


    //General Store Items

    #region Fetch ItemInfo From fetch_items.php
    IEnumerator FetchItems()
    {
        // Downloads the catalogue, refills dropdownItems from it and refills dropdownItemsSort
        // from the current storeItems; the cover stays up while the request runs.
        Frame_Cover.SetActive(true);

        // The using block disposes the request once the response text has been copied into
        // items_Info.
        using (UnityWebRequest request = UnityWebRequest.Get(StoreDirectory.PhpPath + "fetch_items.php"))
        {
            // The returned operation is not awaited here; the result is checked only after the
            // progress coroutine below has ended.
            request.SendWebRequest();


            yield return StartCoroutine(TrackProgress.ins.RequestProgress(request, txtProgress));


            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                UnityEngine.Debug.LogError("Error fetching data: " + request.error);
                // The message also takes the cover frame down, so the editor can be used again.
                StartCoroutine(ErrorMsg("Error loading items, please try later"));
                // Leaves items and both dropdowns as they were from the last successful fetch.
                yield break;
            }
            else
            {
                UnityEngine.Debug.Log("Items Info JSON downloaded successfully");
                items_Info = request.downloadHandler.text;
            }
        }

        // For example, a body of [{"code":"A"}] becomes {"items":[{"code":"A"}]} before parsing.
        ItemList itemList = JsonUtility.FromJson<ItemList>("{\"items\":" + items_Info + "}");
        items = itemList.items;

        // One option per catalogue item, in list order, so a dropdownItems index is always an
        // index into items.
        dropdownItems.options.Clear();
        foreach (var item in items)
        {
            dropdownItems.options.Add(new TMP_Dropdown.OptionData(item.nam));
        }
        dropdownItems.RefreshShownValue();

        dropdownItemsSort.options.Clear();
        // Entries without info or a name are skipped, so option indices do not match storeItems
        // indices. For example, with storeItems [A (no info), B, C], the options are B and C, and
        // option 0 is B. UpdateFields2 applies the same filter.
        for (int i = 0; i < StoreData.ins.storeItems.Length; i++)
        {
            if (StoreData.ins.storeItems[i].info != null && !string.IsNullOrEmpty(StoreData.ins.storeItems[i].info.nam))
            {
                dropdownItemsSort.options.Add(new TMP_Dropdown.OptionData(StoreData.ins.storeItems[i].info.nam));
            }
        }
        dropdownItemsSort.RefreshShownValue();

        // An upload that is still running keeps the cover raised; Uploading_Thumb clears the flag
        // when it ends.
        if (isUploadingImage == true)
        {
            Frame_Cover.SetActive(true);
        }
        else
        {
            Frame_Cover.SetActive(false);
        }
        UnityEngine.Debug.Log("Items Sort JSON loaded successfully");
    }


    /// <summary>
    /// Copies the catalogue item picked in dropdownItems into the general fields and loads its
    /// previews.
    /// </summary>
    void UpdateFields(int index)
    {
        // Ignores -1 and indices left over from a longer list, such as a selection after the list
        // was refetched shorter.
        if (index < 0 || index >= items.Count)
            return;

        var selectedItem = items[index];
        inputCode.text = selectedItem.code;
        inputName.text = selectedItem.nam;
        inputBrand.text = selectedItem.brand;
        inputWeight.text = selectedItem.weight;
        inputWidth.text = selectedItem.w;
        inputHeight.text = selectedItem.h;
        inputDepth.text = selectedItem.d;
        // The type is matched by option text. If no option matches, dropdownType keeps its
        // previous value.
        for (int i = 0; i < dropdownType.options.Count; i++)
        {
            if (dropdownType.options[i].text == selectedItem.type)
            {
                // Setting value fires onValueChanged when the index changes, which runs
                // SwitchItemType and updates the dialog extension and preview.
                dropdownType.value = i;
                break;
            }
        }

        inputDesc.text = selectedItem.desc;
        inputNote.text = selectedItem.note;

        // Load thumb image :
        StartCoroutine(Load_thumb(selectedItem.code));

    }

    /// <summary>
    /// The index is that of dropdownItemsSort, which lists only the store items with an info and a
    /// name (see FetchItems).
    /// </summary>
    void UpdateFields2(int index)
    {
        // Rebuilt on each call with the same filter as FetchItems, so the index refers to the same
        // entry the user sees.
        var listedItems = StoreData.ins.storeItems.Where(item => item.info != null && !string.IsNullOrEmpty(item.info.nam)).ToArray();
        if (index < 0 || index >= listedItems.Length)
            return;
        var selectedItem = listedItems[index];

        inputCode2.text = selectedItem.code;
        inputP_D.text = selectedItem.p_d;
        inputE_D.text = selectedItem.e_d;
        inputPrice.text = selectedItem.price;
        inputDprt.text = selectedItem.dprt;
        inputCate.text = selectedItem.category;
        inputParent.text = selectedItem.parent;
        inputDesc2.text = selectedItem.desc;
        inputNote2.text = selectedItem.note;
        inputLayer.text = selectedItem.layers;


        // Only the info's type is read here; this dereference relies on the filter above having
        // excluded entries without info.
        var selectedItemType = selectedItem.info; //dropdown Type: cannot be edited by user, but read from the item's own info.type
        for (int i = 0; i < dropdownType.options.Count; i++)
        {
            if (dropdownType.options[i].text == selectedItemType.type)
            {
                dropdownType.value = i;
                break;
            }
        }

        // Load thumb image :
        StartCoroutine(Load_thumb(selectedItem.code));
    }


    /// <summary>
    /// Writes the store-specific fields into the store item whose code matches, saves the whole
    /// store list locally and uploads it; the thumbnail upload is optional.
    /// </summary>
    private IEnumerator SaveUpdatedFields(string codeToUpdate)
    {
        // Both an unloaded and an empty store list stop here, before anything is written.
        if (StoreData.ins.storeItems == null || !StoreData.ins.storeItems.Any())
        {
            UnityEngine.Debug.LogError("StoreData.ins.storeItems is null or empty!");
            yield break;
        }


        // If several store items share the code, only the first is edited.
        Item existingItem = StoreData.ins.storeItems.FirstOrDefault(item => item.code == codeToUpdate);
        if (existingItem == null)
        {
            UnityEngine.Debug.LogError($"No item found with code: {codeToUpdate}");
            yield break;
        }


        // Item is a reference type, as the null check above shows, so these assignments change the
        // entry inside storeItems itself.
        existingItem.p_d = inputP_D.text;
        existingItem.e_d = inputE_D.text;
        existingItem.price = inputPrice.text;
        existingItem.dprt = inputDprt.text;
        existingItem.category = inputCate.text;
        existingItem.parent = inputParent.text;
        existingItem.desc = inputDesc2.text;
        existingItem.note = inputNote2.text;
        existingItem.layers = inputLayer.text;


        // Every store item is written, not only the edited one; the whole file is rebuilt from the
        // list.
        List<ItemDTO> itemDTOs = StoreData.ins.storeItems.Select(item => new ItemDTO(item)).ToList();
        string updatedJson = JsonMapper.ToJson(itemDTOs);

        // For example, with AdminOwn 12 the path is LocalAssetsPath + itemsJsonFileName +
        // "-12.json".
        string jsonFilePath = StoreDirectory.LocalAssetsPath + StoreDirectory.itemsJsonFileName + "-" + Login.ins.AdminOwn.ToString() + ".json";

        print("updatedJson .. done ");
        // Overwrites the file; the upload below runs only after the write has finished.
        File.WriteAllText(jsonFilePath, updatedJson);

        yield return new WaitForSeconds(.2f);

        ImgLoad.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);
        txtProgress.gameObject.SetActive(true);
        txt_Status.text = "Updating Data .. Please wait";
        Frame_Cover.SetActive(true);

        // The board update starts only after the local file has been rewritten.
        yield return StartCoroutine(StoreDataUploader.ins.UpdateBoardsCoroutine());


        // Uploads a thumbnail only when a preview sprite exists, the required store fields are
        // filled and the thumbnail toggle is on.
        if (ImgPreview.sprite != null && NullCheck2() && tgl_UpdateThumbs.isOn == true)
        {
            // Uploading_Thumb reads its code from inputCode, so the store item's code is copied
            // there first.
            inputCode.text = inputCode2.text;
            yield return StartCoroutine(Uploading_Thumb());

        }
        // This message follows only the board upload status; Uploading_Thumb has already shown its
        // own message for the thumbnail.
        if (StoreDataUploader.ins.status == true)
        {
            StartCoroutine(SuccessMsg("Item updated successfully"));
        }
        else
        {
            StartCoroutine(ErrorMsg("Error updating current item, try later"));
        }
    }


    /// <summary>
    /// Shows the thumbnail for a code and, for known items, the bundle icon or the item's 2D image
    /// in BundlePreview.
    /// </summary>
    IEnumerator Load_thumb(string code)
    {
        // This reload is started but not awaited, so the lookups below use the dictionary as it is
        // right now.
        if (isNormalAdmin == true)
        {
            StartCoroutine(StoreData.ins.ReadFromLocal(Login.ins.AdminOwn));
        }
        else
        {
            StartCoroutine(StoreData.ins.ReadFromLocal(Selected_Store));
        }

        // Codes missing from itemsCodeDictionary get the placeholder thumbnail, and BundlePreview
        // is left unchanged.
        if (!StoreData.itemsCodeDictionary.ContainsKey(code))
        {
            ImgPreview.sprite = NoThumbImg.sprite;
        }
        else
        {
            // The texture is loaded once at once and again after the file exists, so a thumbnail
            // still being saved replaces the first result.
            StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
            Texture2D thumb2D = StoreData.itemsCodeDictionary[code].info.GetThump();
            ImgPreview.sprite = Sprite.Create(thumb2D, new Rect(0, 0, thumb2D.width, thumb2D.height), new Vector2(0.5f, 0.5f));


            string thumpLocalPath = StoreDirectory.LocalAssetItemsThumpPath + StoreData.itemsCodeDictionary[code].info.code + ".png";
            // WaitUntil checks every frame; if the file never appears, this coroutine keeps
            // waiting and the image preview below is never set.
            yield return new WaitUntil(() => File.Exists(thumpLocalPath));


            StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
            thumb2D = StoreData.itemsCodeDictionary[code].info.GetThump();
            ImgPreview.sprite = Sprite.Create(thumb2D, new Rect(0, 0, thumb2D.width, thumb2D.height), new Vector2(0.5f, 0.5f));

            print("Thumb refreshed");

            // Types other than "0" and "11" leave BundlePreview as it was.
            switch (StoreData.itemsCodeDictionary[code].info.type)
            {
                case "0":
                    BundlePreview.sprite = BundleIcon.sprite;
                    break;
                case "11":
                    string imagePath = Path.Combine(StoreDirectory.LocalAssetBundlesImgPath, code + ".png");

                    // Check if the 2D image exists in the folder or not
                    if (!File.Exists(imagePath))
                    {
                        UnityEngine.Debug.Log("2D Image for item with code " + code + $" does not exist, it will be downloaded shortly.");
                        // DownloadAsset is yielded directly, so the sprite is loaded only after
                        // the download coroutine has finished.
                        yield return AssetsDownloader.ins.DownloadAsset(code);
                    }

                    // A null sprite, for example because the download failed, falls back to the
                    // generic image icon.
                    Sprite itemImgSprite = AssetsDownloader.ins.LoadSprite(imagePath);

                    if (itemImgSprite != null)
                    {
                        BundlePreview.sprite = itemImgSprite;
                    }
                    else
                    {
                        BundlePreview.sprite = ImageIcon.sprite;
                    }
                    break;
            }
        }
    }
    #endregion


    #region  Closing adding new item tap  // 

    /// <summary>
    /// Returns to whichever frame AddNew recorded in Item_Sort_Mode and enables item selection
    /// again.
    /// </summary>
    public void CloseAddNewSection()
    {
        if (Item_Sort_Mode)
        {
            dropdownItems.interactable = true;
            AddNewSection.SetActive(false);
            MainButtonSection.SetActive(true);
            Frame_ItemInfo.SetActive(false);
            Frame_ItemSort.SetActive(true);

        }
        else
        {
            dropdownItems.interactable = true;
            AddNewSection.SetActive(false);
            MainButtonSection.SetActive(true);
            Frame_ItemInfo.SetActive(true);
            Frame_ItemSort.SetActive(false);
        }
    }
    #endregion

    // START CRUD OPERATIONS :


    public void AddNew()
    {
        // Records whether the catalogue frame or the sort frame was open, so CloseAddNewSection
        // can go back to it.
        if (Frame_ItemInfo.activeSelf)
        {
            Item_Sort_Mode = false;
        }
        else
        {
            Item_Sort_Mode = true;
        }

        // The add form always uses the general fields, which are on the catalogue frame.
        Frame_ItemInfo.SetActive(true);
        Frame_ItemSort.SetActive(false);
        ClearInputs();
        // With the dropdown disabled, a selection change cannot fill the inputs through
        // UpdateFields while a new item is being entered.
        dropdownItems.interactable = false;
        AddNewSection.SetActive(true);
        MainButtonSection.SetActive(false);


    }

    #region Add new item in add_item.php

    /// <summary>
    /// Sends the general fields as a new catalogue item, but only if NullCheck passes.
    /// </summary>
    IEnumerator AddNewItem()
    {
        if (NullCheck())
        {
            // The three category fields are always sent as "1"; only type comes from a dropdown.
            ItemInfo newItem = new ItemInfo
            {
                code = inputCode.text,
                nam = inputName.text,
                brand = inputBrand.text,
                weight = inputWeight.text,
                w = inputWidth.text,
                h = inputHeight.text,
                d = inputDepth.text,
                type = dropdownType.options[dropdownType.value].text,
                category = "1",
                subcategory = "1",
                subsubcategory = "1",
                desc = inputDesc.text,
                note = inputNote.text
            };

            yield return StartCoroutine(SendDataToServer("add_item.php", newItem));
            // The add section closes after the request, whether it succeeded or failed.
            dropdownItems.interactable = true;
            AddNewSection.SetActive(false);
            MainButtonSection.SetActive(true);
        }
        else
        {
            StartCoroutine(ErrorMsg("Please fill all fields correctly"));
        }
    }
    #endregion

    /// <summary>
    /// The payload is built only from the input fields; the selected index is checked but never
    /// used to read items.
    /// </summary>
    public void UpdateSelectedItem()
    {
        int selectedIndex = dropdownItems.value;
        if (selectedIndex < 0 || selectedIndex >= items.Count)
            return;

        ItemInfo updatedItem = new ItemInfo
        {
            code = inputCode.text,
            nam = inputName.text,
            brand = inputBrand.text,
            weight = inputWeight.text,
            w = inputWidth.text,
            h = inputHeight.text,
            d = inputDepth.text,
            type = dropdownType.options[dropdownType.value].text,
            category = "1",
            subcategory = "1",
            subsubcategory = "1",
            desc = inputDesc.text,
            note = inputNote.text
        };
        StartCoroutine(SendDataToServer("update_item_info.php", updatedItem));
    }

    /// <summary>
    /// Sends the stored catalogue item at the selected index, not the current input values.
    /// </summary>
    public void DeleteSelectedItem()
    {
        int selectedIndex = dropdownItems.value;
        if (selectedIndex < 0 || selectedIndex >= items.Count)
            return;

        ItemInfo itemToDelete = items[selectedIndex];
        StartCoroutine(SendDataToServer("delete_item.php", itemToDelete));
    }

    #region Send the item to add_item.php, update_item_info.php or delete_item.php
    /// <summary>
    /// Sends one catalogue item as JSON and, on success, runs the follow-up for that endpoint. It
    /// then refetches the catalogue and adds store entries for any new codes.
    /// </summary>
    private IEnumerator SendDataToServer(string endpoint, ItemInfo itemData)
    {
        txt_Status.text = "Updating data ..Please wait";
        Frame_Cover.SetActive(true);
        ImgLoad.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);



        string jsonData = JsonUtility.ToJson(itemData);

        // UnityWebRequest.Put sends the string as a raw body; switching the method to POST keeps
        // that raw JSON body instead of form encoding.
        using (UnityWebRequest request = UnityWebRequest.Put(baseUrl + endpoint, jsonData))
        {
            request.method = "POST";
            request.SetRequestHeader("Content-Type", "application/json");
            request.SendWebRequest();
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(request, txtProgress));

            // On failure the server's response text is logged with the error, and no refetch or
            // local update follows.
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                UnityEngine.Debug.LogError("Error: " + request.error + $" + {request.downloadHandler.text}");
                StartCoroutine(ErrorMsg("Error updating data, please try later"));
            }
            else
            {
                // Endpoint names other than these three skip straight to the shared steps below.
                switch (endpoint)
                {
                    case "delete_item.php":
                        // Must run before ClearInputs: deleting_Thumbs reads inputCode.text when
                        // it is started, which happens before the fields are cleared.
                        Delete_Images_Thumbs();
                        ClearInputs();
                        UnityEngine.Debug.Log("Success: " + request.downloadHandler.text);
                        yield return StartCoroutine(SuccessMsg("Item`s data updated successfully"));
                        break;

                    case "add_item.php":
                        UnityEngine.Debug.Log("Success: " + request.downloadHandler.text);
                        if (tgl_UpdateThumbs.isOn == true)
                        {
                            // The upload is awaited before ClearInputs, because it reads inputCode
                            // and the two previews.
                            yield return StartCoroutine(Uploading_Thumb());
                        }
                        ClearInputs();
                        break;

                    case "update_item_info.php":
                        UnityEngine.Debug.Log("Success: " + request.downloadHandler.text);
                        if (tgl_UpdateThumbs.isOn == true)
                        {
                            yield return StartCoroutine(Uploading_Thumb());
                        }
                        // Clears the store fields, although this request was built from the
                        // general fields.
                        ClearInputs2();
                        break;
                }

                // When the toggle is on, Uploading_Thumb has already shown a message, so this one
                // is skipped.
                if (tgl_UpdateThumbs.isOn == false)
                {
                    yield return StartCoroutine(SuccessMsg("Item`s data updated successfully"));
                }
                // The fresh items_Info from this fetch is the input for the store list update on
                // the next line.
                yield return StartCoroutine(FetchItems());

                yield return StartCoroutine(Update_StoreItems_JSON(items_Info));

                if (dropdownItems != null && dropdownItems.options.Count > 0)
                {
                    // Selects the last catalogue entry. If this changes the value, UpdateFields
                    // runs and fills the inputs for it.
                    dropdownItems.value = dropdownItems.options.Count - 1;
                    dropdownItems.RefreshShownValue();
                }
            }
        }
    }
    #endregion


    #region Update StoreManeger.Item local Json //  


    /// <summary>
    /// Adds a default store entry for each catalogue code not yet in storeItems, saves and uploads
    /// the list, then reloads the store. Catalogue codes that disappeared are never removed here.
    /// </summary>
    public IEnumerator Update_StoreItems_JSON(string itemsInfoJson)
    {
        // Deserialize the JSON to compare the full item info
        ItemInfo[] itemList = JsonMapper.ToObject<ItemInfo[]>(itemsInfoJson);

        // Check for new entries in itemList comparing with storeItems
        foreach (var newItemInfo in itemList)
        {
            var existingItem = StoreData.ins.storeItems.FirstOrDefault(item => item.code == newItemInfo.code);

            // New ids are the current maximum plus one, computed again for each addition. For
            // example, ids 1, 2 and 7 give 8, and a second new code in the same pass gets 9. An
            // empty list starts at 1. Dates use a yyyy/MM/dd format, where the "/" is the
            // culture's date separator.
            if (existingItem == null) // If there's a new entry in the store info JSON
            {
                

                // Check if the storeItems array contains items, then calculate the max id
                int maxId = StoreData.ins.storeItems.Any() ? StoreData.ins.storeItems.Max(item => item.id) : 0;



                // Create a new entry in the storeItems array
                Item newStoreItem = new Item
                {
                    id = maxId + 1,
                    code = newItemInfo.code,
                    p_d = DateTime.Now.ToString("yyyy/MM/dd"),
                    e_d = DateTime.Now.AddYears(1).ToString("yyyy/MM/dd"),
                    price = "1.00",
                    dprt = "", // Default department
                    category = "", // Default category
                    parent = "", // Default parent
                    desc = "", // Default description
                    note = "", // Default note
                    layers = "1"
                };

                // Add the new item to the storeItems array
                StoreData.ins.storeItems = StoreData.ins.storeItems.Concat(new[] { newStoreItem }).ToArray();
            }
        }

        // Update the ID in the store JSON after adding new items
        string updatedJson = JsonMapper.ToJson(StoreData.ins.storeItems.Select(item => new ItemDTO(item)).ToArray());

        // Same per-store file name as in SaveUpdatedFields, so it also follows the current
        // AdminOwn.
        string jsonFilePath = StoreDirectory.LocalAssetsPath + StoreDirectory.itemsJsonFileName + "-" + Login.ins.AdminOwn.ToString() + ".json";
        File.WriteAllText(jsonFilePath, updatedJson);


        // Call the StoreDataUploader to update the store data boards on the server
        yield return StartCoroutine(StoreDataUploader.ins.UpdateBoardsCoroutine());

        // The reload is started without waiting, so storeItems may still be refreshing when this
        // coroutine ends.
        if (isNormalAdmin == true)
        {
            StartCoroutine(StoreData.ins.ReadFromLocal(Login.ins.AdminOwn));
        }
        else
        {
            StartCoroutine(StoreData.ins.ReadFromLocal(Selected_Store));
        }
    }



    #endregion

    #region Upload bundle/thumb to Server and update json  

    /// <summary>
    /// Uploads the thumbnail from ImgPreview, then the bundle file or the 2D image depending on the
    /// selected type, using inputCode.text as the item code.
    /// </summary>
    IEnumerator Uploading_Thumb()
    {
        // Returns early only when there is no preview sprite and the general fields are also
        // incomplete; either one alone lets the upload go ahead.
        if (ImgPreview.sprite == null && NullCheck()==false)
        {
            UnityEngine.Debug.LogWarning("No data entered, or no image selected to be uploaded!");
            yield break;
        }

        txt_Status.text = "Updating data ..Please wait";
        Frame_Cover.SetActive(true);
        ImgLoad.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);
        // Read by FetchItems so that a catalogue refresh during the upload keeps the cover raised.
        isUploadingImage = true;

        // Uploading Thumbnail
        yield return StartCoroutine(BundleThumbsManager.ins.UploadThumb(ImgPreview.sprite, inputCode.text));

        // Uploading the Bundle or Image


        switch (dropdownType.options[dropdownType.value].text)
        {
            // Uses the path kept from the last bundle dialog and the folder chosen in
            // dropdownBundleOS.
            case "0":
                print("Uploading 3D Model, Type 0");
                // bundleFilePath is null if the last dialog was cancelled.
                yield return StartCoroutine(BundleThumbsManager.ins.UploadBundle(bundleFilePath, inputCode.text, bundleCustomPath));
                break;

            case "11":
                print("Uploading 2D Image, Type 11");
                // Uploads whatever sprite BundlePreview shows, which may be the generic image icon
                // if no image was picked.
                yield return StartCoroutine(BundleThumbsManager.ins.UploadImage(BundlePreview.sprite, inputCode.text));
                break;
        }

        // Reads the status BundleThumbsManager holds after its last upload in this method.
        if (BundleThumbsManager.ins.status == true)
        {
            StartCoroutine(SuccessMsg("Item`s data updated successfully"));

        }
        else
        {
            StartCoroutine(ErrorMsg("Error updating data, please try later"));
        }
        // Cleared only after the message coroutine has started.
        isUploadingImage = false;
    }

    #endregion Upload bundle/thumb to Server and update json  

    #region Delete images and thumbs from localfiles and server + Delete JSON files  

    /// <summary>
    /// Removes the thumbnail for the code in inputCode; an empty code only logs a warning.
    /// </summary>
    public void Delete_Images_Thumbs()
    {
        if (!string.IsNullOrEmpty(inputCode.text))
        {
            StartCoroutine(deleting_Thumbs());
        }
        else
        {
            UnityEngine.Debug.LogWarning("There is no item selected to be deleted!");
        }
    }
    /// <summary>
    /// Only DeleteThumb is called, and its status decides which message is shown.
    /// </summary>
    IEnumerator deleting_Thumbs()
    {
        txt_Status.text = "Updating data ..Please wait";
        Frame_Cover.SetActive(true);
        ImgLoad.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);


        // Deleting Thumbnail
        yield return StartCoroutine(BundleThumbsManager.ins.DeleteThumb(inputCode.text));


        if (BundleThumbsManager.ins.status == true)
        {
            StartCoroutine(SuccessMsg("Item`s data updated successfully"));

        }
        else
        {
            StartCoroutine(ErrorMsg("Error updating data, please try later"));
        }
    }

    #endregion  Delete images and thumbs from localfiles and server + Delete JSON files  



    // File browser 


    void SwitchItemType()
    {
        // Sets the extension used by the next bundle dialog and resets BundlePreview to the icon
        // for the type. Type texts other than "0" and "11" leave the extension as it was.
        switch (dropdownType.options[dropdownType.value].text)
        {
            case "0":
                dialogExtension = ".bundle";
                BundlePreview.sprite = BundleIcon.sprite;
                dropdownBundleOS.interactable = true;
                break;
            case "11":
                dialogExtension = ".png";
                BundlePreview.sprite = ImageIcon.sprite;
                // 2D images have no per-OS build, so the OS choice is locked.
                dropdownBundleOS.interactable = false;
                break;
        }
        // Set in every case, so a dialog opened after a type change treats the pick as a bundle or
        // image, not a thumbnail.
        dialogType = "Bundle";
    }

    void SwitchBundleOS()
    {
        // Option texts other than these three leave bundleCustomPath unchanged.
        switch (dropdownBundleOS.options[dropdownBundleOS.value].text)
        {
            case "win":
                bundleCustomPath = "assetbundles/win";
                break;
            case "android":
                bundleCustomPath = "assetbundles/android";
                break;
            case "webgl":
                bundleCustomPath = "assetbundles/webgl";
                break;
        }
    }

    #region Massages ---

    /// <summary>
    /// Shows the tick and the message, keeps the cover up for 1.2 seconds, then lowers it.
    /// </summary>
    private IEnumerator SuccessMsg(string SuccessMsg)
    {
        ImgLoad.SetActive(false);
        ImgTick.SetActive(true);
        ImgError.SetActive(false);
        txtProgress.gameObject.SetActive(false);
        txt_Status.text = SuccessMsg;
        Frame_Cover.SetActive(true);
        yield return new WaitForSeconds(1.2f);
        Frame_Cover.SetActive(false);
    }
    /// <summary>
    /// Same timing as SuccessMsg, but with the error image.
    /// </summary>
    private IEnumerator ErrorMsg(string ErrorMsg)
    {
        ImgLoad.SetActive(false);
        ImgTick.SetActive(false);
        ImgError.SetActive(true);
        txtProgress.gameObject.SetActive(false);
        txt_Status.text = ErrorMsg;
        Frame_Cover.SetActive(true);
        yield return new WaitForSeconds(1.2f);
        Frame_Cover.SetActive(false);
    }
    #endregion



    #region Utilities:

    /// <summary>
    /// Resets the general fields and both previews.
    /// </summary>
    public void ClearInputs()
    {
        inputCode.text = "";
        inputName.text = "";
        inputBrand.text = "";
        inputWeight.text = "";
        inputWidth.text = "";
        inputHeight.text = "";
        inputDepth.text = "";
        // Setting 0 fires SwitchItemType if the value changes, which resets the dialog extension
        // to the first type's.
        dropdownType.value= 0;
        inputDesc.text = "";
        inputNote.text = "";
        ImgPreview.sprite = ThumbImg.sprite;
        BundlePreview.sprite = BundleIcon.sprite;
    }

    /// <summary>
    /// Resets the store fields and both previews; dropdownType is not touched.
    /// </summary>
    public void ClearInputs2()
    {
        inputCode2.text = "";
        inputP_D.text = "";
        inputE_D.text = "";
        inputPrice.text = "";
        inputDprt.text = "";
        inputCate.text = "";
        inputParent.text = "";
        inputDesc2.text = "";
        inputNote2.text = "";
        inputLayer.text = "";
        ImgPreview.sprite = ThumbImg.sprite;
        BundlePreview.sprite = BundleIcon.sprite;
    }

    /// <summary>
    /// Description, note and type are not checked; the seven listed fields only need to be
    /// non-empty, with no format check.
    /// </summary>
    public bool NullCheck()  // General Items Fields NullCheck() //
    {
        return
            !string.IsNullOrEmpty(inputCode.text) &&
            !string.IsNullOrEmpty(inputName.text) &&
            !string.IsNullOrEmpty(inputBrand.text) &&
            !string.IsNullOrEmpty(inputWeight.text) &&
            !string.IsNullOrEmpty(inputWidth.text) &&
            !string.IsNullOrEmpty(inputHeight.text) &&
            !string.IsNullOrEmpty(inputDepth.text);
    }

    /// <summary>
    /// Department, category, parent, description and note may stay empty.
    /// </summary>
    public bool NullCheck2() // Custom Store Items Fields NullCheck() //   
    {
        return
            !string.IsNullOrEmpty(inputCode2.text) &&
            !string.IsNullOrEmpty(inputP_D.text) &&
            !string.IsNullOrEmpty(inputE_D.text) &&
            !string.IsNullOrEmpty(inputPrice.text) &&
            !string.IsNullOrEmpty(inputLayer.text);
    }
    #endregion



    /// <summary>
    /// Marks the next pick as a thumbnail, which only changes ImgPreview.
    /// </summary>
    public void OpenDialogThumb()
    {
        dialogExtension = ".png";
        dialogType = "Thumb";
        OpenFileDialog(dialogExtension);
    }
    public void OpenDialogBundle()
    {
        // Resets dialogType to "Bundle" and sets the extension from the current item type before
        // the dialog opens.
        SwitchItemType();
        OpenFileDialog(dialogExtension);
    }

    public void OpenFileDialog(string extension)
    {
        // Only files with the given extension are offered; this replaces any earlier filter.
        FileBrowser.SetFilters(false, new FileBrowser.Filter("Files", extension));

        FileBrowser.ShowLoadDialog(
            (paths) =>
            {
                // The dialog allows a single file, so only the first path is used. A bundle pick is
                // kept for the bundle upload; a thumbnail pick is not.
                OpenPreviewImage(paths[0]);
                if (dialogType == "Bundle") bundleFilePath = paths[0];
            },
            () =>
            {
                UnityEngine.Debug.Log("Canceled");
                // Runs for a cancelled thumbnail dialog as well, so a bundle picked earlier is
                // forgotten too.
                bundleFilePath = null;
            },
            FileBrowser.PickMode.Files,
            false,
            null,
            null,
            "Select File",
            "Select"
        );
    }

    /// <summary>
    /// Uses dialogType and dialogExtension as they were when the dialog was opened.
    /// </summary>
    private void OpenPreviewImage(string filePath)
    {
        switch (dialogType)
        {
            case "Thumb":
                    Texture2D texture = LoadImageFromFile(filePath);
                    if (texture != null)
                    {
                        Sprite imageSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        ImgPreview.sprite = imageSprite;
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Failed to load the image.");
                    }

                break;


            case "Bundle":

                // Bundles are not previewed; only their size is logged and the bundle icon is
                // shown.
                if (dialogExtension == ".bundle")
                {
                    // Changes needed for bundles -----
                    BundlePreview.sprite = BundleIcon.sprite;

                    FileInfo fileInfo = new FileInfo(filePath);
                    float fileSizeKB = fileInfo.Length / 1024f;
                    UnityEngine.Debug.Log($"File Size: {fileSizeKB} KB");


                }
                else
                {
                    // Changes needed for images : Import ".png" image and preview it directly ----
                    Texture2D texture1 = LoadImageFromFile(filePath);
                    if (texture1 != null)
                    {
                        Sprite imageSprite = Sprite.Create(texture1, new Rect(0, 0, texture1.width, texture1.height), new Vector2(0.5f, 0.5f));
                        BundlePreview.sprite = imageSprite;
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Failed to load the image.");
                        BundlePreview.sprite = ImageIcon.sprite;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Reads a PNG or JPG from disk into a new texture; it returns null if the bytes cannot be
    /// decoded.
    /// </summary>
    private Texture2D LoadImageFromFile(string filePath)
    {
        // Throws if the file cannot be read; there is no catch here.
        byte[] fileData = File.ReadAllBytes(filePath);
        // LoadImage replaces the 2x2 size with the decoded image's size.
        Texture2D texture = new Texture2D(2, 2); // Temporary size

        if (texture.LoadImage(fileData))
        {
            FileInfo fileInfo = new FileInfo(filePath);
            float fileSizeKB = fileInfo.Length / 1024f;
            UnityEngine.Debug.Log($"File Size: {fileSizeKB} KB");
            return texture;
        }
        return null;
    }


    void Update()
    {
        // Tab moves focus through the inputFields list in order.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            MoveFocus();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Application.Quit has no effect in the Unity Editor; it closes only a built player.
            Application.Quit();
        }
    }

    /// <summary>
    /// Moves focus to the next entry of inputFields, wrapping to the start. If nothing is focused,
    /// it focuses the first entry.
    /// </summary>
    public void MoveFocus()
    {
        var currentSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.GetComponent<TMP_InputField>();

        if (currentSelected != null)
        {
            // A focused input field that is not in the list gives -1, so focus stays where it is.
            int currentIndex = inputFields.IndexOf(currentSelected);
            if (currentIndex >= 0)
            {
                // With 5 fields, index 4 wraps to (4 + 1) % 5 = 0.
                int nextIndex = (currentIndex + 1) % inputFields.Count;
                if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != inputFields[nextIndex].gameObject)
                {
                    inputFields[nextIndex].Select();
                    inputFields[nextIndex].ActivateInputField();
                }
            }
        }
        else if (inputFields.Count > 0)
        {
            // If nothing is selected, set focus on the first input field
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != inputFields[0].gameObject)
            {
                inputFields[0].Select();
                inputFields[0].ActivateInputField();
            }
        }
    }

    /// <summary>
    /// Frees the avatar bundle if an avatar downloader exists, then returns to the login scene and
    /// starts the logout.
    /// </summary>
    public void QuitEditor()
    {
        if (AvatarDownloader.ins != null)
        {
            // Unload(true) also destroys the objects loaded from that bundle.
            AvatarDownloader.ins.bundle.Unload(true);
        }
        SceneManager.LoadScene("LoginMenu");
        // The scene load is requested before the logout coroutine is started on this object.
        StartCoroutine(Login.ins.LoggingOut());
    }

}
