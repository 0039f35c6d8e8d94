/*
 * Drives the admin editor for a shelf's item list: a horizontal row of draggable item tiles, each
 * paired with a follower copy, an add panel of item-picker dropdown rows, and a change panel for
 * swapping one tile's item. Items are looked up through StoreData's id, code and name
 * dictionaries. The GameObject name of a tile or dropdown row holds its item code, which is how
 * the panels pass items to each other. A typical path is Show_Add_New_Items_Panel, then one
 * Add_items_DropDown_Btn per row, then Update_admin_panel_items to turn the rows into tiles, then
 * Update_Data_Locally to write the tile order into the shelf, save locally and push to the server.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;

namespace StoreManeger
{
    public class AdminItemUI : MonoBehaviour
    {

        public static AdminItemUI ins;

        [Header("UI Elements")]
        public GameObject[] newElement;
        public GameObject newEmptyElement;

        [Header("Admin Panels")]
        public GameObject Admin_Panel;
        public GameObject Add_Items_Panel;
        public GameObject Change_Items_Panel;

        [Header("Admin Upper Panel")]
        public GameObject Container;
        public GameObject uiElementPrefab;
        public GameObject uiElementPrefab_Follower;
        public GameObject uiElementEmptyPrefab;
        public GameObject uiItemAddContainer;
        public GameObject Follower_Parent;

        [Header("Dropdown lists")]
        public Dropdown Type_Dropdown;
        public TMP_Dropdown uiItemPrefab;
        public TMP_Dropdown[] NewuiItemPrefab;
        public Dropdown Ch_Type_Dropdown;
        public TMP_Dropdown Ch_Item_Dropdown;

        [Header("Lists (Scroll view) Containers")]
        public RectTransform Content_Rect;
        public RectTransform dropdown_Rect;
        public Item[] storeItems;

        [Header("Preview Images")]
        public RawImage Preview_Img;
        public RawImage Preview_Img2;

        List<string> itemOptions = new List<string>();
        List<string> sectionOptions = new List<string>();
        int tmpChildIndex;

        private string tmpCode = "";
        private string tmpSearchtxt = "";

        void Awake()
        {
            ins = this;

            // Outside admin mode the component is disabled, so Unity does not run Start and the
            // dropdowns stay unfilled unless it is enabled later.
            if (Switch_Mode.isAdmin)
            {
                enabled = true;
            }
            else
            {
                enabled = false;
            }
        }

        void Start()
        {
            Type_Dropdown.ClearOptions();
            Ch_Type_Dropdown.ClearOptions();

            //Adding sec-2 (sections) options to first dropdownlist.
            sectionOptions = new List<string> { "Pasta, rice, and cereals", "Bread and baked goods", "Household and cleaning",
                                                "Meat and fish", "Cans and jars", "Sauces and condiments","Herbs and spices",
                                                "Frozen foods","Personal care", "Baby products", "Snacks", "Drinks"};
            Type_Dropdown.AddOptions(sectionOptions);
            Ch_Type_Dropdown.AddOptions(sectionOptions);

            // Ids are tried as string keys from "1" up to Count + 1, so with 3 items the keys "1"
            // to "4" are checked. A missing key is logged and skipped, which keeps itemOptions in
            // id order for the change dropdown and every add-panel row.
            for (int i = 1; i < StoreData.itemsIdDictionary.Count + 2; i++)
            {
                if (StoreData.itemsIdDictionary.ContainsKey(i.ToString()))
                {
                    itemOptions.Add(StoreData.itemsIdDictionary[i.ToString()].info.nam.ToString());
                }
                else
                {
                    Debug.LogWarning("Item Not Added : " + i.ToString());
                }
            }

            Ch_Item_Dropdown.ClearOptions();
            Ch_Item_Dropdown.AddOptions(itemOptions);

            Debug.Log("Change_Item_Dropdown Ready" + itemOptions.Count.ToString());

            // Starts with fifteen empty row slots, and Add_items_DropDown_Btn grows the array when
            // there are more rows than slots.
            NewuiItemPrefab = new TMP_Dropdown[15];
        }

        public void Show_Add_New_Items_Panel()
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed while the
            // loop runs and every old row gets removed.
            for (int i = 0; i < uiItemAddContainer.transform.childCount; i++)
            {
                Destroy(uiItemAddContainer.transform.GetChild(i).gameObject);
            }

            Add_Items_Panel.SetActive(true);
            Change_Items_Panel.SetActive(false);

        }

        //Add other items (From Dropdown Lists) to Admin_Content panel //
        public void Create_Items_In_Admin_Panel(string code)
        {
            // The tile is named with the item code. Update_Data_Locally and Apply_Item_Changes
            // read that name back to find the item.
            var tmp = Instantiate(uiElementPrefab, Container.transform);
            tmp.name = code;

            // Each tile's follower is created together with it under Follower_Parent, so the two
            // share a sibling index, which Apply_Item_Changes relies on.
            var tmp_Follower = Instantiate(uiElementPrefab_Follower, Follower_Parent.transform);

            // Both branches set up the tile the same way: the drag component gets its container
            // and follower, child 1 becomes the delete button, and clicking the tile opens the
            // change panel.
            if (XRSettings.enabled)
            {
                tmp.AddComponent<DraggableElement>();
                tmp.GetComponent<DraggableElement>().Container = Container;
                tmp.GetComponent<DraggableElement>().Follower = tmp_Follower;
                tmp.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    Remove_item();
                });
                tmp.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Show_Change_Admin_Items_Panel(code);
                });
            }
            else
            {
                tmp.AddComponent<DraggableElement>();
                tmp.GetComponent<DraggableElement>().Container = Container;
                tmp.GetComponent<DraggableElement>().Follower = tmp_Follower;
                tmp.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    Remove_item();
                });
                tmp.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Show_Change_Admin_Items_Panel(code);
                });
            }

            // The thumbnail is loaded before it is read, and the same texture goes on the tile and
            // its follower.
            StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
            tmp.transform.GetChild(0).GetComponent<RawImage>().texture = StoreData.itemsCodeDictionary[code].info.GetThump();
            tmp_Follower.transform.GetChild(0).GetComponent<RawImage>().texture 
                = StoreData.itemsCodeDictionary[code].info.GetThump();

            // The content width is 150 units per tile, so five tiles give a width of 750.
            Content_Rect.sizeDelta = new Vector2(0, 0);
            Content_Rect.sizeDelta = new Vector2(Container.transform.childCount * 150, 0);
        }

        //Create new Items (Dropdown Lists) in Add_Item panel with pop up dropdown button controling//
        public void Add_items_DropDown_Btn()
        {
            int count = 0;

            // The row count taken before instantiating is the index the new row gets, and the
            // change listener below captures that index.
            count = uiItemAddContainer.transform.childCount;
            // The array starts with 15 slots; a further row makes room for itself.
            if (count >= NewuiItemPrefab.Length) System.Array.Resize(ref NewuiItemPrefab, count + 1);

            NewuiItemPrefab[count] = Instantiate(uiItemPrefab, uiItemAddContainer.transform);
            NewuiItemPrefab[count].ClearOptions();
            NewuiItemPrefab[count].AddOptions(itemOptions);
            NewuiItemPrefab[count].enabled = true;
            NewuiItemPrefab[count].image.color = Color.white;

            NewuiItemPrefab[count].onValueChanged.AddListener(delegate
            {
                Naming(count);
            });

            // The new row is named after the code of the option it first shows, so it carries a
            // code even if the user never changes the selection.
            string tmp = NewuiItemPrefab[count].options[NewuiItemPrefab[count].value].text;
            NewuiItemPrefab[count].name = StoreData.itemsNameDictionary[tmp].info.code.ToString();

            // The height is 40 units per child of dropdown_Rect, so three rows give a height of
            // 120.
            dropdown_Rect.sizeDelta = new Vector2(0, dropdown_Rect.transform.childCount*40);

        }

        /// <summary>
        /// Runs when the row at index count changes its selection. It renames the row to the chosen
        /// item's code and shows that item's thumbnail in the second preview.
        /// </summary>
        void Naming(int count)
        {
            string tmp = NewuiItemPrefab[count].options[NewuiItemPrefab[count].value].text;
            string code = StoreData.itemsNameDictionary[tmp].info.code.ToString();
            NewuiItemPrefab[count].name = code;

            StoreData.itemsCodeDictionary[NewuiItemPrefab[count].name].info.LoadThumpTexture();
            Preview_Img2.texture = StoreData.itemsCodeDictionary[NewuiItemPrefab[count].name].info.GetThump();
            StartCoroutine(Refresh_Thumb(count, code));
        }

        /// <summary>
        /// Waits until the thumbnail file exists at the local thumbnail path, then reloads it. A
        /// preview shown before the file was on disk is then replaced with the real image.
        /// </summary>
        private IEnumerator Refresh_Thumb(int count, string code)
        {
            string thumpLocalPath = StoreDirectory.LocalAssetItemsThumpPath + code + ".png";
            yield return new WaitUntil(() => File.Exists(thumpLocalPath)== true);

            StoreData.itemsCodeDictionary[NewuiItemPrefab[count].name].info.LoadThumpTexture();
            Preview_Img2.texture = StoreData.itemsCodeDictionary[NewuiItemPrefab[count].name].info.GetThump();

            print("Thumb refreshed");
        }

        //Update Items Dictionaries//
        public void Update_admin_panel_items()
        {
            print(uiItemAddContainer.transform.childCount);
            for (int i = 0; i < uiItemAddContainer.transform.childCount; i++)
            {
                print(uiItemAddContainer.transform.GetChild(i).name);
                // Each row's name is the item code set by Add_items_DropDown_Btn or Naming, so
                // every row becomes one tile, appended after the existing tiles.
                string code = uiItemAddContainer.transform.GetChild(i).name;

                Create_Items_In_Admin_Panel(code);
            }
            Add_Items_Panel.SetActive(false);
        }
        //Change_Item panel with pop up dropdown button controling//
        public void Show_Change_Admin_Items_Panel(string code)
        {

            Change_Items_Panel.SetActive(true);
            Add_Items_Panel.SetActive(false);

            // The item comes from the currently selected UI object rather than from the code
            // argument. Its sibling index is kept in tmpChildIndex for Apply_Item_Changes.
            if (EventSystem.current.currentSelectedGameObject.tag == "Admin_Item")
            {
                tmpCode = EventSystem.current.currentSelectedGameObject.name;
                tmpSearchtxt = StoreData.itemsCodeDictionary[tmpCode].info.nam;
                tmpChildIndex = EventSystem.current.currentSelectedGameObject.transform.GetSiblingIndex();

                    Ch_Item_Dropdown.transform.GetChild(2).GetComponent<TMP_InputField>().text = "";
                // The first option whose text matches the item name is selected and the method
                // returns. With no match the dropdown keeps its previous value and a warning is
                // logged.
                for (int i = 0; i < Ch_Item_Dropdown.options.Count; i++)
                {
                    if (Ch_Item_Dropdown.options[i].text == tmpSearchtxt)
                    {
                        Ch_Item_Dropdown.value = i;
                        Ch_Item_Dropdown.RefreshShownValue();
                        return;
                    }
                }
                Debug.LogWarning("Option not found in the dropdownItems: " + tmpSearchtxt);
            }
        }

        public void Preview_Item()
        {
            string tmp = Ch_Item_Dropdown.options[Ch_Item_Dropdown.value].text;
            // The displayed item name is turned back into a code through the name dictionary,
            // which is keyed by that name.
            string code = StoreData.itemsNameDictionary[tmp].info.code.ToString();

            StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
            Preview_Img.texture = StoreData.itemsCodeDictionary[code].info.GetThump();
            StartCoroutine(Refresh_Thumb(code));
        }

        /// <summary>
        /// Works like the row overload, but updates the change panel's Preview_Img.
        /// </summary>
        private IEnumerator Refresh_Thumb(string code)
        {
            string thumpLocalPath = StoreDirectory.LocalAssetItemsThumpPath + code + ".png";
            yield return new WaitUntil(() => File.Exists(thumpLocalPath) == true);

            StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
            Preview_Img.texture = StoreData.itemsCodeDictionary[code].info.GetThump();

            print("Thumb refreshed");
        }

        public void Apply_Item_Changes()
        {
            string tmp = Ch_Item_Dropdown.options[Ch_Item_Dropdown.value].text;
            string code = StoreData.itemsNameDictionary[tmp].info.code.ToString();

            // Renames and retextures the tile at tmpChildIndex, which
            // Show_Change_Admin_Items_Panel recorded, and also retextures the follower at the same
            // index.
            Container.transform.GetChild(tmpChildIndex).name = code;
            StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
            Container.transform.GetChild(tmpChildIndex).GetChild(0).GetComponent<RawImage>().texture = StoreData.itemsCodeDictionary[code].info.GetThump();
            Follower_Parent.transform.GetChild(tmpChildIndex).GetChild(0).GetComponent<RawImage>().texture = StoreData.itemsCodeDictionary[code].info.GetThump();
        }

        //Remove_items (Delete Button)//
        public void Remove_item()
        {
            // Acts only when the clicked object is the delete button. Its parent is the tile,
            // whose drag component holds the follower that must be removed too.
            if (EventSystem.current.currentSelectedGameObject.name == "Btn_Delete")
            {
                Destroy(EventSystem.current.currentSelectedGameObject.transform.parent.GetComponent<DraggableElement>().Follower.gameObject);
                Destroy(EventSystem.current.currentSelectedGameObject.transform.parent.gameObject);
                // Destroy takes effect at the end of the frame, so the count still holds the removed item.
                Content_Rect.sizeDelta = new Vector2((Container.transform.childCount - 1) * 150, 0);
            }
        }

        public void Update_Data_Locally()
        {
            // Item ids are collected in the tiles' current sibling order, so the order left after
            // dragging is the order saved to the shelf.
            string[] tmp_array = new string[Container.transform.childCount];
            for (int i = 0; i < Container.transform.childCount; i++)
            {
                tmp_array[i] = StoreData.itemsCodeDictionary[Container.transform.GetChild(i).name].id.ToString();
            }

            // shelf_id and board_id are turned from one-based numbers into zero-based indexes.
            int shelfID = Admin_Control.ins.shelf_id - 1;
            int boardID = Admin_Control.ins.board_id - 1;
            
            print(boardID.ToString()+","+ shelfID.ToString());

            // Shelf ids past the first twelve are counted across boards, so twelve shelves per
            // board are subtracted: shelf_id 14 on board_id 2 gives 13 - 1 * 12 = 1.
            if(shelfID > 11) // shelf 12-13....
            {
                shelfID = shelfID -boardID* 12;
            }

            print("new shelf id :"+ shelfID.ToString());

            // The shelf's item list is replaced by the new array, not merged with the old one.
            StoreData.ins.theStore.boards[boardID].shelves[shelfID].itemsids = tmp_array;

            // The local save happens before the shelf's ChargeShelf component is enabled and
            // before the server update starts.
            StoreDataUploader.ins.WriteToLocal();

            Admin_Control.ins.currentShelf.GetComponent<ChargeShelf>().enabled=true;

            Update_Server_Data();
        }

        /// <summary>
        /// Also runs as the last step of Update_Data_Locally, after the local save.
        /// </summary>
        public void Update_Server_Data()
        {
            StoreDataUploader.ins.UpdateBoards();
            User_Settings.Is_Show_Settings = false;
        }

    }
}
