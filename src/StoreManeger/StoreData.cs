/*
 * Keeps the app's store catalogue and the chosen store's contents in memory and on disk, and
 * builds the store-selection buttons from them. FetchDataFromServer downloads the stores list, or
 * falls back to a cached copy. Load_StoresList then creates one button per store, starts the
 * user-data fetch and loads logos. A button click runs Choose_Store, which starts ReadFromLocal.
 * That coroutine refreshes the store's board and item files when they are missing or stale, merges
 * items with item info, and fills the static lookup dictionaries that other code queries by id,
 * code, name, board and shelf.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using StoreManeger;

namespace StoreManeger
{
    public class StoreData : MonoBehaviour
    {
        /// <summary>
        /// Singleton handle set in Awake; other components reach this store data through it.
        /// </summary>
        public static StoreData ins;
        public Store theStore;
        public Item[] storeItems;
        /// <summary>
        /// Parallel to tableData.rows by index: slot i holds the button for row i, or null when
        /// that row's status is not "0". Load_Logos, GetTexture and Refresh_StoreList all rely on
        /// this index match.
        /// </summary>
        public GameObject[] storeButton;
        public bool storeDataIsLoaded;

        public string Status;
        public Texture2D No_Thumb_Img;

        string StoresListJSON;
        public string ItemInfoJSON;
        public string ItemSortJson; //Should see any item Info or just it`s sort
        public GameObject store_Btn;
        public GameObject stores_Container;
        public RectTransform Content_Rect;
        public Image Store_Preview;
        public Text Store_Name_Preview;
        public int selected_store_id;
        [Header("Currency")]
        public string LocalCurrency = "JD";
        //=============================================
        public int store_Type;

        //***************************************************
        public List<GameObject> store_BtnList = new List<GameObject>();
        /// <summary>
        /// Parsed stores list; its rows drive button creation, logo loading and Get_Store_Type.
        /// </summary>
        public StoreDetailsList tableData = new StoreDetailsList();

        //***************************INDEX *************************//
        public static Dictionary<string , Item> itemsIdDictionary = new Dictionary<string , Item>();
        /// <summary>
        /// Together with itemsIdDictionary, these static indexes are cleared and rebuilt on every
        /// ReadFromLocal. They are shared by all code through the class, so they always reflect the
        /// most recently read store.
        /// </summary>
        public static Dictionary<string , Item> itemsCodeDictionary = new Dictionary<string , Item>();
        public static Dictionary<string , Item> itemsNameDictionary = new Dictionary<string , Item>();
        public static Dictionary<string , Board> BoardIdDictionary = new Dictionary<string , Board>();
        public static Dictionary<string , Shelf> ShelfIdDictionary = new Dictionary<string , Shelf>();
        //==========================================================
        private void Awake() {
            // A newer instance wins: the previously registered object is destroyed and this one
            // becomes ins and survives scene loads.
            if (ins) {
                Destroy(ins.gameObject);
            }
            ins = this;
            DontDestroyOnLoad(gameObject);
        }
        
        /// <summary>
        /// Entry point for the stores list. On success it caches the response as StoresList.json
        /// and builds buttons from it. On failure it uses that cache if present; otherwise it waits
        /// for connectivity and retries.
        /// </summary>
        public IEnumerator FetchDataFromServer() {
            yield return new WaitForSeconds(.3f);
            FileInfo StoresList = new FileInfo(StoreDirectory.LocalAssetsPath + "StoresList.json");

            string url = StoreDirectory.PhpPath + "GetStores.php"; 

            using UnityWebRequest www = UnityWebRequest.Get(url);
            // The request is started without yielding here, so that TrackProgress can poll it and
            // drive the progress bar until it finishes.
            www.SendWebRequest();

            yield return StartCoroutine(TrackProgress.ins.RequestProgress (www, TrackProgress.ins.progressBar));
            Status = "Downloading data ...";

            // Any result other than Success, such as a connection or HTTP error, takes the offline
            // path.
            if (www.result != UnityWebRequest.Result.Success)  {
                Debug.LogError("Error: " + www.error);
                yield return new WaitForSeconds(0.2f);

                //===================================================
                if(StoresList.Exists) {
                    //Load data from local file
                    print("Problem with connection, Read Json(s) from local source");
                    Status = "Server time out, App will read local files";
                    yield return new WaitForSeconds(0.5f);

                    StoresListJSON = System.IO.File.ReadAllText(StoresList.FullName);
                    Debug.Log($"Stores list data loaded from local file ...");

                    yield return StartCoroutine(Load_StoresList());
                } else {
                    //No data to Read
                    print("please connect to Internet to read the data");
                    Status = "No data to read ... Check internet connection";
                    // Not awaited; this coroutine ends here while Check_Connection waits in the
                    // background and later starts a fresh FetchDataFromServer.
                    StartCoroutine(Check_Connection());
                }
            } 
            else   {
                // The raw response is both written to the cache file and parsed, so the next
                // offline start sees the same list.
                string data = www.downloadHandler.text;
                
                // Save to file
                File.WriteAllText(StoresList.FullName , data);
                Debug.Log("Stores data has been received. ");
                Status = "Downloading available stores ...";

                StoresListJSON = data;
                Debug.Log($"Stores list data loaded from file.");
                yield return StartCoroutine(Load_StoresList());
            }
        }

        /// <summary>
        /// Polls every frame until Wi-Fi/LAN or mobile data is reported reachable. Reachability
        /// does not guarantee the server answers, so the restarted fetch may fail and come back
        /// here again.
        /// </summary>
        IEnumerator Check_Connection()  {
            yield return new WaitUntil(() => Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
                                                Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork);
            // Start the operation again when internet is available
            StartCoroutine(FetchDataFromServer()); 
        }

        /// <summary>
        /// Only stores the text; it neither parses it nor builds buttons.
        /// </summary>
        void ProcessData(string data)  {
            Debug.Log("Processing the data...");
            StoresListJSON = data;
        }
        /// <summary>
        /// Reads the cached stores list into StoresListJSON through ProcessData, without rebuilding
        /// the UI; logs an error when no cache exists.
        /// </summary>
        void LoadDataFromLocal() 
        {
            FileInfo StoresList = new FileInfo(StoreDirectory.LocalAssetsPath + "StoresList.json");

            if (StoresList.Exists)  {
                string loadedData = File.ReadAllText(StoresList.FullName);
                Debug.Log($"Loaded local data: {loadedData}");
                ProcessData(loadedData);
            }  else  {
                Debug.LogError("No data found locally.");
            }
        }

        /// <summary>
        /// Parses StoresListJSON, rebuilds the store buttons, then runs the user-data fetch and
        /// logo loading in that order. A parse exception stops the coroutine before any existing
        /// button is touched.
        /// </summary>
        IEnumerator Load_StoresList(){
            try {
                tableData = JsonUtility.FromJson<StoreDetailsList>(StoresListJSON);
                
            } catch (Exception ex) {
                Debug.LogError("JSON Parsing Error: " + ex.Message);
                yield break; // Stop execution if parsing fails
            }

            // Clear existing buttons
            foreach (var btn in store_BtnList) {
                // Buttons from an earlier load are destroyed so that repeated loads do not stack
                // duplicates in the container.
                Destroy(btn);
            }
            store_BtnList.Clear();

            // Sized to all rows, not only visible ones, to keep the row-index match.
            storeButton = new GameObject[tableData.rows.Count];

            for(int i = 0 ; i < tableData.rows.Count ; i++) {
                // Waits 0.05 s per row, including skipped rows, so the status text and buttons
                // appear progressively; 20 rows take about one second.
                yield return new WaitForSeconds(.05f);
                
                // Only rows whose status is the string "0" get a button; any other value leaves
                // the slot null.
                if(tableData.rows[i].status == "0"){
                    // The prefab's child order is relied on throughout: 0 name text, 1 logo image,
                    // 2 id text, 3 type text. Choose_Store later reads the id back from child 2.
                    storeButton[i] = Instantiate(store_Btn , stores_Container.transform);
                    
                    store_BtnList.Add(storeButton[i]);
                    
                    storeButton[i].name = tableData.rows[i].name;
                    Status = $"Loading Store : {tableData.rows[i].name}";
                    
                    storeButton[i].tag = "Store_Btn";
                    // Every button shares one handler; Choose_Store tells buttons apart through
                    // EventSystem's current selection, not through a captured index.
                    storeButton[i].GetComponent<Button>().onClick.AddListener(() => {Choose_Store();});

                    //name
                    storeButton[i].transform.GetChild(0).GetComponent<Text>().text = tableData.rows[i].name;
                    //id
                    storeButton[i].transform.GetChild(2).GetComponent<Text>().text = tableData.rows[i].id.ToString();
                    //type
                    storeButton[i].transform.GetChild(3).GetComponent<Text>().text = tableData.rows[i].type.ToString();
                }
            }
            Status = $"Stores download complete";
            Resize_Store_List();
            Status = $"All data ready ...";

            // storeDataIsLoaded turns true only after the user-data fetch finishes, and before
            // logos load, so logos may still be arriving when the flag is set.
            yield return StartCoroutine(GetUsersData.ins.FetchDataFromServer());
            storeDataIsLoaded = true;
            yield return StartCoroutine(Load_Logos());
        }

        /// <summary>
        /// For each status "0" row, loads the logo file named after the row id. A cached file less
        /// than 12 hours old is used directly; an older or missing file is downloaded through
        /// GetTexture.
        /// </summary>
        IEnumerator Load_Logos() {

            for(int i= 0 ; i < tableData.rows.Count ; i++) {
                yield return new WaitForSeconds(.1f);
                if(tableData.rows[i].status == "0"){
                    string fileName = tableData.rows[i].id + ".jpg";
                    
                    if(File.Exists(StoreDirectory.LocalAssetStoresLogosPath + fileName)) {
                        // Example: a file last written 13 hours ago is earlier than now minus 12
                        // h, so it is fetched again.
                        if(File.GetLastWriteTime(StoreDirectory.LocalAssetStoresLogosPath + fileName) < DateTime.Now.AddHours(-12)) {
                            Debug.Log("Updating Logo(s) ...");
                            yield return StartCoroutine(GetTexture(fileName , i));
                        }  else {
                            Debug.Log("Load Logo(s) from Device ...");
                            
                            byte[] fileBytes = File.ReadAllBytes(StoreDirectory.LocalAssetStoresLogosPath + fileName);

                            // The 2×2 size is only a start; LoadImage resizes the texture to the
                            // decoded image and returns false when the bytes cannot be decoded,
                            // leaving the button's sprite unchanged.
                            Texture2D texture = new Texture2D(2, 2);
                            if (ImageConversion.LoadImage(texture, fileBytes)) {
                                if (storeButton[i] != null) {
                                    //gets logo button child
                                    storeButton[i].transform.GetChild(1).GetComponent<Image>().sprite = 
                                    Sprite.Create(texture , new Rect(0 , 0 , texture.width , texture.height) , Vector2.one * 0.5f);
                                }
                            }
                        }
                    } else {
                        // Downloads are awaited one at a time, so logos fill in row by row.
                        yield return StartCoroutine(GetTexture(fileName , i));
                    }
                }
            }
        }

        /// <summary>
        /// Downloads one logo into button BtnNum and caches it. The PNG encoding is written under
        /// the same file name, which LoadImage reads back by content on later runs. Nothing is
        /// saved when the button slot is null or the request fails.
        /// </summary>
        IEnumerator GetTexture(string fileName , int BtnNum) {
            using UnityWebRequest request = UnityWebRequestTexture.GetTexture(StoreDirectory.WebAssetStoresLogosPath + fileName);
            request.SendWebRequest();

            yield return StartCoroutine(TrackProgress.ins.RequestProgress (request, TrackProgress.ins.progressBar));

            if (request.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                // The button may have been destroyed by a later Load_StoresList while this request
                // was running.
                if (storeButton[BtnNum] != null)  {
                    //gets logo button child
                    storeButton[BtnNum].transform.GetChild(1).GetComponent<Image>().sprite = 
                    Sprite.Create(texture , new Rect(0 , 0 , texture.width , texture.height) , Vector2.one * 0.5f);

                    //Save the logo to local device 
                    byte[] bytes = texture.EncodeToPNG();
                    File.WriteAllBytes(StoreDirectory.LocalAssetStoresLogosPath + fileName, bytes);
                    Debug.Log($"Store Logo saved :: {fileName}");
                }
            }
            else
            {
                Debug.Log($"Error getting logo at url: {request.url}");
            }
        }
        
        public void Resize_Store_List() {
            // Integer division gives 150 units per full group of four children plus one spare 150.
            // Example: 9 children → 9/4 = 2 → height 450; 8 children also give 450.
            Content_Rect.sizeDelta = new Vector2(0, Content_Rect.transform.childCount / 4 * 150 + 150);
        }
        void Choose_Store(){
            // Ignored until the avatar download has finished, and only when the currently selected
            // UI object carries the Store_Btn tag set on store buttons.
            if(AvatarDownloader.ins.is_Avatar_Downloaded && EventSystem.current.currentSelectedGameObject.tag == "Store_Btn") {

                Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text = "Please wait ...";

                // selected_store_id is set before ReadFromLocal starts, so the basket fetch inside
                // it reads the chosen store even when the cached files need no download.
                selected_store_id = int.Parse(EventSystem.current.currentSelectedGameObject.transform.GetChild(2).GetComponent<Text>().text);
                // The id is parsed from the button's own id text (child 2); a non-numeric text
                // would throw here before the preview is updated.
                StartCoroutine(ReadFromLocal(int.Parse(EventSystem.current.currentSelectedGameObject.transform.GetChild(2).GetComponent<Text>().text)));

                Store_Preview.sprite = EventSystem.current.currentSelectedGameObject.transform.GetChild(1).GetComponent<Image>().sprite;
                Store_Name_Preview.text = EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Text>().text;
            }
        }

        #region Read from local 
            /// <summary>
            /// Re-applies names, ids and listeners to existing buttons by row index. It assumes
            /// storeButton still matches the current rows, and a non-"0" row there has a null
            /// button. Each call replaces the buttons' Choose_Store listener, so a click runs it once.
            /// </summary>
            IEnumerator Refresh_StoreList() {
                // Replaces tableData with a fresh parse of StoresListJSON; a parse failure leaves
                // the buttons as they were.
                try {
                    tableData = JsonUtility.FromJson<StoreDetailsList>(StoresListJSON);
                    
                } catch (Exception ex) {
                    Debug.LogError("JSON Parsing Error: " + ex.Message);
                    yield break; // Stop execution if parsing fails
                }

                for(int i = 0 ; i < tableData.rows.Count ; i++) {
                    yield return new WaitForSeconds(.01f);
                    
                    if(tableData.rows[i].status == "0"){
                        storeButton[i].name = tableData.rows[i].name;
                        Status = $"Loading Store : {tableData.rows[i].name}";
                        
                        storeButton[i].tag = "Store_Btn";
                        storeButton[i].GetComponent<Button>().onClick.RemoveAllListeners();
                        storeButton[i].GetComponent<Button>().onClick.AddListener(() => {
                            Choose_Store();
                        });

                        //name
                        storeButton[i].transform.GetChild(0).GetComponent<Text>().text = tableData.rows[i].name;
                        //id
                        storeButton[i].transform.GetChild(2).GetComponent<Text>().text = tableData.rows[i].id.ToString();
                        //type
                        storeButton[i].transform.GetChild(3).GetComponent<Text>().text = tableData.rows[i].type.ToString();
                    }
                }
                Resize_Store_List();
            }

            /// <summary>
            /// Loads one store's boards and items, downloading them first when the cached boards
            /// file is missing or older than 5 minutes. It rebuilds all lookup dictionaries and,
            /// outside the ItemsEditor scene, fetches the user's basket. The start-shopping button
            /// stays disabled for the whole run and is enabled again at the end.
            /// </summary>
            public IEnumerator ReadFromLocal(int store_id) {
                Status = $"Checking local files ...";
                Debug.Log($"Checking local files ...");

                // Disabled first so shopping cannot start on half-loaded data; the text and state
                // are restored at the end of this coroutine.
                if(Login.ins != null) Login.ins.Btn_Start_Shopping.interactable = false;

                // Cache files follow the pattern <LocalAssetsPath>boards-<id>.json and
                // items-<id>.json, the same names StoreDataUploader writes.
                string boardsJsonFile = StoreDirectory.LocalAssetsPath + StoreDirectory.boardsJsonFileName + "-" + store_id.ToString() + ".json";
                //==============================================
                if(!File.Exists(boardsJsonFile)) {
                    Debug.Log($" ..... Download latest Store Data ..... ");
                    // Read From web
                    yield return StartCoroutine(StoreData_Fetcher.ins.FetchDataFromServer(store_id));

                    File.WriteAllText(StoreDirectory.LocalAssetsPath + StoreDirectory.boardsJsonFileName + "-" + store_id.ToString() + ".json", StoreData_Fetcher.ins.StoreJSON.boards);
                    File.WriteAllText(StoreDirectory.LocalAssetsPath + StoreDirectory.itemsJsonFileName + "-" + store_id.ToString() + ".json", StoreData_Fetcher.ins.StoreJSON.items);
                } else {
                    // Only the boards file's age is checked; the items file is refreshed together
                    // with it. Example: written 6 minutes ago → stale → both files are downloaded
                    // and overwritten.
                    if(File.GetLastWriteTime(boardsJsonFile) < DateTime.Now.AddMinutes(-5)) {
                        Debug.Log($"..... Getting latest Store Data ..... ");
                        //get from web
                        yield return StartCoroutine(StoreData_Fetcher.ins.FetchDataFromServer(store_id));
                        
                        File.WriteAllText(StoreDirectory.LocalAssetsPath + StoreDirectory.boardsJsonFileName + "-" + store_id.ToString() + ".json", StoreData_Fetcher.ins.StoreJSON.boards);
                        File.WriteAllText(StoreDirectory.LocalAssetsPath + StoreDirectory.itemsJsonFileName + "-" + store_id.ToString() + ".json", StoreData_Fetcher.ins.StoreJSON.items);
                    } else {
                        Debug.Log($"........... Store Data is up to date .......... ");
                    }

                }
                //================================
                if(File.Exists(StoreDirectory.LocalAssetsPath + StoreDirectory.itemsInfoJsonFileName + ".json")) {
                    // When items_info.json is absent, ItemInfoJSON keeps whatever it held before
                    // this call.
                    ItemInfoJSON = File.ReadAllText(StoreDirectory.LocalAssetsPath + StoreDirectory.itemsInfoJsonFileName + ".json");
                }
                //========================
                
                Status = "Reading items from local ...";
                
                Debug.Log($"ReadFromLocal()");
                
                StreamReader reader = new StreamReader(StoreDirectory.LocalAssetsPath + StoreDirectory.boardsJsonFileName + "-" + store_id.ToString() + ".json");
                string boards_data = reader.ReadToEnd();
                reader.Close();
                
                StreamReader reader2 = new StreamReader(StoreDirectory.LocalAssetsPath + StoreDirectory.itemsJsonFileName + "-" + store_id.ToString() + ".json");
                string items_data = reader2.ReadToEnd();
                reader2.Close();

                ItemSortJson = items_data; //Theses minimal item infos , theire ids and transform are here

                //Merge json to item info 
                storeItems = JsonMapper.ToObject<Item[]>(JSONComparer.ins.UpdateSubJson(ItemInfoJSON , ItemSortJson));
                
                // Each item loads its own details from this shared items_info file, which fills
                // the info used for the code and name indexes below.
                string itemsInfoPath = StoreDirectory.LocalAssetsPath + StoreDirectory.itemsInfoJsonFileName + ".json";
                itemsIdDictionary.Clear();
                itemsCodeDictionary.Clear();
                itemsNameDictionary.Clear();

                // For duplicate ids, codes or names, the first item in storeItems wins and later
                // ones are not indexed.
                for(int index = 0; index < storeItems.Length; index++) {
                    storeItems[index].LoadItemInfo(itemsInfoPath);
                    
                    // حفظ الأغراض في Dictionaries حسب كل من id و code
                        if (!itemsIdDictionary.ContainsKey(storeItems[index].id.ToString())) {
                            itemsIdDictionary.Add(storeItems[index].id.ToString(), storeItems[index]);
                        } 
                        // Items without info are still reachable by id but are missing from the
                        // code and name indexes.
                        if(storeItems[index].info != null) {
                            if (!itemsCodeDictionary.ContainsKey(storeItems[index].info.code.ToString())) {
                                itemsCodeDictionary.Add(storeItems[index].info.code.ToString(), storeItems[index]);
                            }
                            if (!itemsNameDictionary.ContainsKey(storeItems[index].info.nam.ToString())) {
                                itemsNameDictionary.Add(storeItems[index].info.nam.ToString(), storeItems[index]);
                            }
                        } else {
                            Debug.LogWarning(string.Format("Item ID {0} has no associated ItemInfo.", storeItems[index].id));
                        }
                }
                // Boards come only from the per-store boards file, independent of the item merge
                // above.
                theStore.boards = JsonMapper.ToObject<Board[]>(boards_data);

                //===============INDEXERS ==============================
                BoardIdDictionary.Clear();
                // Shelves are indexed across all boards by shelf id alone, so equal ids on
                // different boards keep only the first board's shelf.
                ShelfIdDictionary.Clear();
                for(int boardIndex = 0; boardIndex < theStore.boards.Length; boardIndex++)
                {
                    // Board indexing
                    if (!BoardIdDictionary.ContainsKey(theStore.boards[boardIndex].id.ToString())) {
                        BoardIdDictionary.Add(theStore.boards[boardIndex].id.ToString(), theStore.boards[boardIndex]);
                    }
                    // A board whose shelves array is null would throw here and stop the coroutine
                    // before the button is re-enabled.
                    for (int shelfIndex = 0; shelfIndex < theStore.boards[boardIndex].shelves.Length; shelfIndex++)
                    {
                        if (!ShelfIdDictionary.ContainsKey(theStore.boards[boardIndex].shelves[shelfIndex].id.ToString())) {
                            ShelfIdDictionary.Add(theStore.boards[boardIndex].shelves[shelfIndex].id.ToString(), theStore.boards[boardIndex].shelves[shelfIndex]);
                        }
                    }
                }
                //================= INTERACT ======================

                if(SceneManager.GetActiveScene().name != "ItemsEditor") {
                    // Choose_Store sets selected_store_id before calling, so this branch runs for
                    // callers that leave it at 0. The list is re-applied first, then the basket is
                    // fetched with id 0. Both branches fetch the basket.
                    if(selected_store_id < 1) {
                        yield return StartCoroutine(Refresh_StoreList());

                        Debug.Log($"Get Current User`s Basket , basket-" + selected_store_id.ToString());
                        yield return StartCoroutine(BasketManager.ins.FetchBasketData(Login.ins.userID, selected_store_id));
                    } else {
                        Debug.Log($"Get Current User`s Basket , basket-" + selected_store_id.ToString());
                        yield return StartCoroutine(BasketManager.ins.FetchBasketData(Login.ins.userID, selected_store_id));
                    }
                }

                
                // Guarded like the disable step, since Login may not exist in every scene.
                if(Login.ins != null)  {
                    Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text = "Start Shopping";
                    Login.ins.Btn_Start_Shopping.interactable = true;
                }
                yield return true;
            }
        
        #endregion

        //================= TEMP  =========================================================
        public string Get_Store_Type(int id)
        {
            // Ids are compared as strings, so any numeric types compare by their printed value.
            Store foundDetail = tableData.rows.Find(detail => detail.id.ToString() == id.ToString());

            if (foundDetail != null){
                Debug.Log($"Found Store with ID: {foundDetail.id}, Store Type: {foundDetail.type}");
            }
            
            // Returns the row's type as text, or null when no row has this id or before the list
            // has loaded.
            return foundDetail != null ? foundDetail.type.ToString() : null;
        }
    }//End of class
}//End of namespcae
