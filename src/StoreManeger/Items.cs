/*
 * Defines the store's data model, with an order that data follows: a Store holds Boards, each
 * Board holds Shelves, and each Shelf points to Items. Each Item holds an ItemInfo with the item's
 * name, size and type. ItemInfo is read from a JSON array file through JsonHelper, which wraps the
 * array so Unity's JsonUtility can parse it. It also keeps a thumbnail texture that comes from
 * disk or is downloaded on the persistent CoroutineRunner. Shelf resolves its item ids through
 * StoreData.itemsIdDictionary, so that dictionary must be filled before ids are assigned. The
 * remaining classes are plain records for the basket, addresses and request results.
 */
namespace StoreManeger

{

    using System;

    using System.IO;

    using System.Linq;

    using System.Collections.Generic;

    using System.Globalization;

    using UnityEngine;

    using UnityEngine.Networking;



    /// <summary>
    /// Item details read from a per-item JSON file. Sizes are kept as strings that callers parse in
    /// the invariant culture, and type "0" or "11" chooses a model or an image preview.
    /// </summary>
    [Serializable]

    public class ItemInfo

    {

        public string code;

        public string nam;

        public string brand;

        public string w;

        public string h;

        public string d;

        public string weight;

        public string type;

        public string category;

        public string subcategory;

        public string subsubcategory;

        public string desc;

        public string note;



        /// <summary>
        /// Holds only what SetModel stores; GetModel returns it as is, which may be null.
        /// </summary>
        [SerializeField]

        private GameObject model;

        /// <summary>
        /// Cached thumbnail; it stays null until LoadThumpTexture decodes a file or GetThump puts
        /// the fallback image in.
        /// </summary>
        private Texture2D thump;

        private AssetsDownloader.CallBack callBack;

        public void SetModel(GameObject obj)

        {

            model=obj;

        }

        public GameObject GetModel()

        {

            return model;

        }

        /// <summary>
        /// Stores the no-thumbnail image when nothing is loaded, so later calls return that image
        /// until LoadThumpTexture decodes a real one.
        /// </summary>
        public Texture2D GetThump()

        {

            if (thump == null)

            {

                thump=StoreData.ins.No_Thumb_Img;

            }

            return thump;

        }

        /// <summary>
        /// Loads the thumbnail synchronously from the local thumbnail folder as code + ".png". If
        /// the file is not there, it starts a download and leaves the thumbnail unchanged, so a
        /// later call is needed to pick up the file.
        /// </summary>
        public void LoadThumpTexture()

        {

            // Read the image bytes from the local file

            string filePath=StoreDirectory.LocalAssetItemsThumpPath+ code +".png";

            if (File.Exists(filePath))

            {

                byte[] imageData=File.ReadAllBytes(filePath);

                // LoadImage replaces the 2×2 size with the decoded image's size; when it fails,
                // the fallback image is used instead.
                thump = new Texture2D(2, 2); // Placeholder size, will be resized automatically

                if(!thump.LoadImage(imageData))		// this automatically resizes the texture dimensions

                {

                    thump=StoreData.ins.No_Thumb_Img;

                }

            }

            else

            {

                Debug.Log ("Thump image for item ("+code+") not exist, it will download shortly");

                // ItemInfo is not a MonoBehaviour, so the download coroutine runs on the shared
                // CoroutineRunner.
                CoroutineRunner.Instance.StartCoroutine(AssetsDownloader.ins.DownloadThumb(code));

            }

        }

        /// <summary>
        /// Reads and parses the whole file on every call, then returns the first entry whose code
        /// matches exactly. A missing file or no match logs a message and returns null.
        /// </summary>
        public static ItemInfo LoadFromJSON(string itemCode, string jsonFilePath)

        {
            // Check if the file exists

            if (!File.Exists(jsonFilePath))

            {

                Debug.LogError("JSON file not found at " + jsonFilePath);

                return null; // Return null if file is not found

            }



            // Read and deserialize the JSON into an ItemInfo object

            ItemInfo[] itemList = JsonHelper.FromJson<ItemInfo>(File.ReadAllText(jsonFilePath));



            // Find the matching item based on the ID

            foreach (ItemInfo item in itemList)

            {

                if (item.code == itemCode)

                {

                    return item; // Return the matching ItemInfo object

                }

            }



            Debug.LogWarning("No matching ItemInfo found for ID " + itemCode + " in " + jsonFilePath);

            return null; // Return null if no matching ItemInfo is found

        }

    }

    public static class JsonHelper

    {

        public static T[] FromJson<T>(string json)

        {

            // JsonUtility cannot parse a top-level array, so the text is wrapped first: "[{...}]"
            // becomes {"array":[{...}]}, and the key must match the Wrapper field name.
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"array\":" + json + "}");
            return wrapper.array;

        }



        [Serializable]

        private class Wrapper<T>

        {

            public T[] array;

        }

    }

    /// <summary>
    /// Host for coroutines started from plain classes. It is created on first use and kept across
    /// scene loads with DontDestroyOnLoad, so a download carries on after a scene change.
    /// </summary>
    public class CoroutineRunner : MonoBehaviour

    {

        private static CoroutineRunner _instance;



        public static CoroutineRunner Instance

        {

            get

            {

                if (_instance == null)

                {

                    GameObject runnerObject = new GameObject("CoroutineRunner");

                    _instance = runnerObject.AddComponent<CoroutineRunner>();

                    DontDestroyOnLoad(runnerObject);

                }

                return _instance;

            }

        }

    }



    /// <summary>
    /// One stock entry of a store. Price is a string that the UI shows with the currency appended,
    /// and info stays null until LoadItemInfo finds a match.
    /// </summary>
    [Serializable]

    public class Item

    {

        public int id;

        public string code;

        public ItemInfo info;

        public string p_d;

        public string e_d;

        public string price;

        public string dprt;

        public string category;

        public string parent;

        public string desc;

        public string note;

        public string layers;

        public int qty;

        public int status;

        public double dis;


        /// <summary>
        /// Looks up this item's code in the given JSON file; on failure info is set to null and a
        /// warning names the item id.
        /// </summary>
        public void LoadItemInfo(string jsonFilePath)
        {
            info = ItemInfo.LoadFromJSON(code, jsonFilePath);
            if (info == null)
            {
                Debug.LogWarning($"Failed to load ItemInfo for item ID {id}");
            }
        }

    }

    /// <summary>
    /// Copy of an Item's fields without its info, for sending or storing the item alone.
    /// </summary>
    public class ItemDTO

    {

        public int id;

        public string code;

        public string p_d;

        public string e_d;

        public string price;

        public string dprt;

        public string category;

        public string parent;

        public string desc;

        public string note;

        public string layers;

        public int qty;

        public int status;

        public double dis;



        public ItemDTO(Item item)

        {

            id=item.id;

            code=item.code;

            p_d=item.p_d;

            e_d=item.e_d;

            price=item.price;

            dprt=item.dprt;

            category=item.category;

            parent=item.parent;

            desc=item.desc;

            note=item.note;

            layers=item.layers;

            qty=item.qty;

            status=item.status;

            dis=item.dis;

        }

    }

    /// <summary>
    /// One shelf of a board; its Items array is rebuilt from the id list each time itemsids is
    /// assigned.
    /// </summary>
    [Serializable]

    public class Shelf

    {

        public int id;

        public string board;

        public string num;

        public string nam;

        public string w;

        public string h;

        public string d;

        [SerializeField]

        private string[] _itemsids; // The actual serialized field

        [SerializeField]

        private Item[] items; // The actual serialized field

        public string note;

        public Item[] Items()

        {

            return items;

        }

        /// <summary>
        /// JsonUtility fills only fields, so GetItems runs only when something assigns this
        /// property.
        /// </summary>
        public string[] itemsids

        {

            get

            {

                return _itemsids;

            }

            set

            {

                _itemsids = value;

                GetItems();

            }

        }

        /// <summary>
        /// Builds an array the same length as the id list; ids missing from
        /// StoreData.itemsIdDictionary leave null slots. Example: ids "5" and "9" with only "5"
        /// known give [item 5, null].
        /// </summary>
        private void GetItems()

        {

            items=new Item[_itemsids.Length];

            for (int i = 0; i < _itemsids.Length; i++)

            {

                if (StoreData.itemsIdDictionary.ContainsKey(_itemsids[i]))

                {

                    items[i]=StoreData.itemsIdDictionary[_itemsids[i]];

                }

            }

        }

    }

    [Serializable]

    public class Board

    {

        public int id;

        public int num;

        public string nam;

        public string w;

        public string h;

        public string d;

        public Shelf[] shelves;

        public string type;

        public string note;

        [SerializeField]

        private Vector3 position;

        [SerializeField]

        private Vector3 rotation;

        public Vector3 GetPosition()

        {

            return position;

        }

        /// <summary>
        /// Hidden from the Inspector; reading it gives the position as text with the parentheses of
        /// Vector3.ToString removed.
        /// </summary>
        [HideInInspector]

        public string pos // Use 'pos' for accessing position

        {

            get

            {

                return position.ToString().Replace("(", "").Replace(")", "");

            }

            set

            {

                // Strings of 10 characters or fewer are ignored and leave the current position;
                // otherwise exactly "x, y, z" is expected, with dots as the getter writes it.
                if (value.Length > 10)

                {

                    string[] tmpPos=value.Split(',');

                    position.x=float.Parse(tmpPos[0], CultureInfo.InvariantCulture);

                    position.y=float.Parse(tmpPos[1], CultureInfo.InvariantCulture);

                    position.z=float.Parse(tmpPos[2], CultureInfo.InvariantCulture);

                }

            }

        }

        public Vector3 GetRotation()

        {

            return rotation;

        }

        [HideInInspector]

        public string rot // Use 'rot' for accessing rotation

        {

            get

            {

                return rotation.ToString().Replace("(", "").Replace(")", "");

            }

            set

            {

                // Same rule as pos: "0, 90, 0" is only 8 characters, so it is ignored, while "0.0,
                // 90.0, 0.0" is parsed. Fewer than three comma parts make the indexing below
                // throw.
                if (value.Length > 10)

                {

                    string[] tmpRot=value.Split(',');

                    rotation.x=float.Parse(tmpRot[0], CultureInfo.InvariantCulture);

                    rotation.y=float.Parse(tmpRot[1], CultureInfo.InvariantCulture);

                    rotation.z=float.Parse(tmpRot[2], CultureInfo.InvariantCulture);

                }

            }

        }

    }

    /// <summary>
    /// Root record of one store, holding its boards and the full item list.
    /// </summary>
    [Serializable]

    public class Store

    {

        public string id;

        public string version;

        public string name;

        public string address;

        public string phone;

        public string logo;

        public string type;

        public string status;

        public Board[] boards;

        public Item[] items;

    }

    /// <summary>
    /// List form of stores, as held in a rows field.
    /// </summary>
    [Serializable]

    public class StoreDetailsList

    {
        public List<Store> rows;
    }

    /// <summary>
    /// One cart line with a name, quantity and unit price.
    /// </summary>
    [Serializable]

    public class BasketItemData

    {

        public string ItemName;

        public int quantity;

        public float price;

    }

    [Serializable]

    public class BasketItems

    {

        public BasketItemData[] ItemsData;

    }



    /// <summary>
    /// A user's delivery address with its location ids and free-text building, floor and note.
    /// </summary>
    [Serializable]

    public class AddressData

    {

        public int id;

        public int user_id;

        public string country;

        public int city_id;

        public int area_id;

        public int street_id;

        public string building;

        public string floor;

        public string note;

        public string location;

        public string status;

    }
    /// <summary>
    /// Result with a success flag, an id and an error text.
    /// </summary>
    [Serializable]

    public class ResponseData

    {

        public bool success;

        public int id;

        public string error;

    }
    [Serializable]

    public class AddressRequest

    {

        public int user_id;

    }

}
