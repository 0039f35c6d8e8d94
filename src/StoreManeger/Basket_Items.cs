/*
 * Builds and keeps the shopper's cart list in the UI. At start it copies the saved basket from
 * BasketManager into parallel code and quantity arrays and makes one row from Img_Prefab per item.
 * Each row's children hold price, quantity, subtotal, name, code, stock and discount. Later
 * changes come from Add_To_Cart, fed by the item info panel, and Control_Cart_items, fed by the
 * row buttons; both edit the row texts directly. Those texts are the cart's state:
 * Calculate_Items_Price reads them back, and Update_Basket_Locally passes the basket on after each
 * change. Rows are addressed by fixed child index, so the prefab's child order must match every
 * GetChild index used here.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Globalization;
using UnityEngine.Networking;
using UnityEngine.XR.Interaction.Toolkit.Transformers;
using UnityEngine.XR;

namespace StoreManeger
{
    /// <summary>
    /// The cart rows under _Container are the only record of the cart once built; the arrays are
    /// filled only at start.
    /// </summary>
    public class Basket_Items : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so other scripts can reach the instance even when admin mode has disabled
        /// it.
        /// </summary>
        public static Basket_Items ins;

        [Header("Basket UI And other Objects")]
        public GameObject Item_Info_Panel;
        public GameObject Cart_Panel;
        public GameObject Cart_Panel_Cover;
        public GameObject Tick_Img;
        public GameObject Error_Img;
        public GameObject Load_Img;
        public GameObject Cart_Collisions;


        public GameObject _Container;
        public GameObject Img_Prefab;
        public Button Check_Out_btn;

        [Header("Texts On Item`s info Panel")]
        public Text txt_Item_name;
        public Text txt_Desc;
        public Text txt_item_Price;
        public Text txt_item_Qty;
        public Text txt_Sub_Total;

        /// <summary>
        /// Quantity chosen on the item info panel; Btn_Min keeps it at 1 or more, and Add_To_Cart
        /// adds it to a matching row.
        /// </summary>
        public int Total_Qty = 1;

        [Header("Texts in Cart Panel")]
        public Text txt_Item_name2;
        public Text txt_item_Price2;
        public Text txt_item_Qty2;
        public Text txt_Sub_Total2;
        public Text txt_All_Total;

        [Header("Thumbs Images")]
        public RawImage Thumb_Img;
        public RawImage Thumb_No_Img;

        [Header("For Storing Customer Items")]
        public string[] itemCode;
        public string[] itemQty;
        /// <summary>
        /// Taken from BasketManager at start, and later set to the row count while Add_To_Cart
        /// scans the rows.
        /// </summary>
        public int Basket_Items_Count;

        [Header("Store details")]
        public Image store_logo;
        public Text store_name;

        [Header("Other Values")]
        public bool Show_Cart_Panel;
        public bool Show_Items_Panel;
        public bool Added_To_Cart;
        public float Total_Price;
        public double discount;
        public string _Cart_Item_Name;
        public RectTransform Content_Rect;


        void Awake()
        {
            ins = this;

            // A disabled MonoBehaviour gets no Start call, so in admin mode the basket is never
            // read or shown; Awake still runs and sets ins.
            if (Switch_Mode.isAdmin)
            {
                this.enabled = false;
            }
            else
            {
                this.enabled = true;
            }

        }

        void Start()
        {
            StartCoroutine(User_Items_Read());
        }

        /// <summary>
        /// Needs StoreData.ins and BasketManager.ins ready by this component's Start. The loop
        /// indexes itemCode and itemQty up to GetItemsCount, so that count must equal the length of
        /// the basket's items list. It also looks up each code in StoreData.itemsCodeDictionary, so
        /// every basket code must be a key there.
        /// </summary>
        public IEnumerator User_Items_Read()
        {
            store_logo.sprite = StoreData.ins.Store_Preview.sprite;
            store_name.text = StoreData.ins.Store_Name_Preview.text;

            // Fetch the current basket from BasketManager
            var currentBasket = BasketManager.ins.GetBasket();

            if (currentBasket != null && currentBasket.items != null && currentBasket.items.Count > 0)
            {
                // Populate local arrays with basket items
                itemCode = new string[currentBasket.items.Count];
                itemQty = new string[currentBasket.items.Count];

                for (int i = 0; i < currentBasket.items.Count; i++)
                {
                    itemCode[i] = currentBasket.items[i].itemCode;
                    itemQty[i] = currentBasket.items[i].ItemQty.ToString(); // Convert int to string
                }
            }
            else
            {
                Debug.LogWarning("The basket is empty or not initialized.");
            }

            Basket_Items_Count = BasketManager.ins.GetItemsCount();

            // Check-out is switched on here only when there are items; it is never switched off
            // here.
            if (Basket_Items_Count > 0)
            {
                Check_Out_btn.interactable = true;
            }


            print("Basket_Items_Count : " + Basket_Items_Count);
            for (int i = 0; i < Basket_Items_Count; i++)
            {
                GameObject tmpImg;
                tmpImg = Instantiate(Img_Prefab, this.transform.position, Quaternion.identity);
                tmpImg.transform.SetParent(_Container.transform, false);

                // The thumbnail is loaded once now and again after its download. The loop does
                // not move to the next item until that download ends; a failed one leaves the
                // no-thumb image (waiting for the file hung the basket on it).
                StoreData.itemsCodeDictionary[itemCode[i]].info.LoadThumpTexture();
                Thumb_Img.texture = StoreData.itemsCodeDictionary[itemCode[i]].info.GetThump();

                string thumpLocalPath = StoreDirectory.LocalAssetItemsThumpPath + StoreData.itemsCodeDictionary[itemCode[i]].info.code + ".png";

                if (!File.Exists(thumpLocalPath)) yield return AssetsDownloader.ins.DownloadThumb(StoreData.itemsCodeDictionary[itemCode[i]].info.code);
                {
                    StoreData.itemsCodeDictionary[itemCode[i]].info.LoadThumpTexture();
                    Thumb_Img.texture = StoreData.itemsCodeDictionary[itemCode[i]].info.GetThump();
                    print("Thumb refreshed");
                }
                // Thumb_Img is a shared holder for the current texture; each row receives its own
                // reference to the texture on child 4's first child.
                tmpImg.transform.GetChild(4).GetChild(0).GetComponent<RawImage>().texture = Thumb_Img.texture;
                tmpImg.tag = "Cart_Item";

                tmpImg.name = itemCode[i];
                // Rows built here show the bare price with no currency suffix, while rows from
                // Add_To_Cart copy panel texts; Calculate_Items_Price trims currency characters,
                // so it accepts both forms.
                tmpImg.transform.GetChild(0).GetComponent<Text>().text = StoreData.itemsCodeDictionary[itemCode[i]].price;
                tmpImg.transform.GetChild(1).GetComponent<Text>().text = itemQty[i];
                // Subtotal is quantity times price. Prices are written with a dot, so they are
                // parsed, and the cart's sums written, in the invariant culture whatever the
                // device's. For example, "3" and "2.5" give "7.5".
                tmpImg.transform.GetChild(2).GetComponent<Text>().text = (float.Parse(itemQty[i]) * float.Parse(StoreData.itemsCodeDictionary[itemCode[i]].price, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                tmpImg.transform.GetChild(3).GetComponent<Text>().text = StoreData.itemsCodeDictionary[itemCode[i]].info.nam;
                tmpImg.transform.GetChild(8).GetComponent<Text>().text = itemCode[i];
                tmpImg.transform.GetChild(10).GetComponent<Text>().text = StoreData.itemsCodeDictionary[itemCode[i]].qty.ToString();
                // dis is a fraction of the price, so 0.15 becomes 15 and the label reads "15%". A
                // zero discount hides the label.
                discount = StoreData.itemsCodeDictionary[itemCode[i]].dis * 100;

                if (discount > 0)
                {
                    tmpImg.transform.GetChild(9).gameObject.SetActive(true);
                    tmpImg.transform.GetChild(9).GetComponent<Text>().text = discount.ToString() + "%";
                }
                else
                {
                    tmpImg.transform.GetChild(9).gameObject.SetActive(false);
                }

                // The row body and its three buttons all call the same handler, which tells them
                // apart by the tag of the selected object.
                tmpImg.GetComponent<Button>().onClick.AddListener(() => { Control_Cart_items(); });

                tmpImg.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => { Control_Cart_items(); });
                tmpImg.transform.GetChild(6).GetComponent<Button>().onClick.AddListener(() => { Control_Cart_items(); });
                tmpImg.transform.GetChild(6).GetChild(1).GetComponent<Button>().onClick.AddListener(() => { Control_Cart_items(); });

                // Child 1 of child 6 is shown only while the quantity is 1 or less: "1" shows it,
                // "2" hides it.
                if (int.Parse(itemQty[i]) > 1)
                {
                    tmpImg.transform.GetChild(6).GetChild(1).gameObject.SetActive(false);
                }
                else if (int.Parse(itemQty[i]) <= 1)
                {
                    tmpImg.transform.GetChild(6).GetChild(1).gameObject.SetActive(true);
                }
            }
            // Each row is given 160 units of height, so 3 rows make the scroll content 480 tall.
            Content_Rect.sizeDelta = new Vector2(0, _Container.transform.childCount * 160);
            Calculate_Items_Price();
            print("User Basket Ready");
        }

        /// <summary>
        /// The price text carries the currency suffix, which is removed before parsing. For
        /// example, a price of "2.5" plus the suffix, with Total_Qty 3, gives a subtotal of 7.5
        /// plus the suffix. A price showing "0.0" plus the suffix leaves the subtotal unchanged.
        /// </summary>
        public void Btn_Add()
        {
            Total_Qty += 1;
            txt_item_Qty.text = Total_Qty.ToString();

            if (txt_item_Price.text != "0.0" + StoreData.ins.LocalCurrency)
            {
                string str;

                str = txt_item_Price.text;
                str = str.Replace(StoreData.ins.LocalCurrency, "");

                Total_Price = float.Parse(str, CultureInfo.InvariantCulture) * Total_Qty;
                txt_Sub_Total.text = Total_Price.ToString(CultureInfo.InvariantCulture) + StoreData.ins.LocalCurrency;
            }
        }

        /// <summary>
        /// Going below 1 resets the quantity to 1 and returns without touching the subtotal;
        /// otherwise the subtotal is worked out as in Btn_Add.
        /// </summary>
        public void Btn_Min()
        {
            Total_Qty -= 1;
            txt_item_Qty.text = Total_Qty.ToString();
            if (Total_Qty < 1)
            {

                Total_Qty = 1;
                txt_item_Qty.text = Total_Qty.ToString();
            }
            else if (txt_item_Price.text != "0.0" + StoreData.ins.LocalCurrency)
            {
                string str;

                str = txt_item_Price.text;
                str = str.Replace(StoreData.ins.LocalCurrency, "");

                Total_Price = float.Parse(str, CultureInfo.InvariantCulture) * Total_Qty;
                txt_Sub_Total.text = Total_Price.ToString(CultureInfo.InvariantCulture) + StoreData.ins.LocalCurrency;
            }
        }

        /// <summary>
        /// Places the previewed object in the 3D cart and then updates the list. If a row with the
        /// same displayed name exists, its quantity is increased; otherwise a new row is made from
        /// the info panel texts. The basket is stored locally afterwards.
        /// </summary>
        public void Add_To_Cart()
        {
            bool isDuplicate = false;
            float cart_qty = 0;
            string itemPrice = "";

            Check_Out_btn.interactable = true;

            // Without XR the object is moved through the player to the cart base. The last
            // SetParent with false keeps its local values relative to Cart_Base. With XR, true
            // keeps the world pose where it was dropped.
            if (!XRSettings.enabled)
            {
                Customer_Control.ins.Preview_Obj.transform.SetParent(Customer_Control.ins._Player.transform, false);
                Customer_Control.ins.Preview_Obj.transform.position = Customer_Control.ins.Cart_Base.transform.position;
                Customer_Control.ins.Preview_Obj.transform.SetParent(Customer_Control.ins.Cart_Base.transform, false);
            }
            else
            {
                Customer_Control.ins.Preview_Obj.transform.SetParent(Customer_Control.ins.Cart_Base.transform, true);
            }

            // A Rigidbody is added only if none exists; Remove_PreviewObj_physics freezes or
            // removes it after a short wait.
            if (!Customer_Control.ins.Preview_Obj.GetComponent<Rigidbody>())
            {
                Customer_Control.ins.Preview_Obj.AddComponent<Rigidbody>();
            }

            Added_To_Cart = true;
            StartCoroutine(Remove_PreviewObj_physics());

            for (int i = 0; i < _Container.transform.childCount; i++)
            {
                // Rows are matched by the displayed name in child 3, not by code. A row showing
                // "2" with Total_Qty 3 becomes "5", and its subtotal becomes price times 5.
                if (_Container.transform.GetChild(i).GetChild(3).GetComponent<Text>().text == txt_Item_name.text)
                {
                    print("Duplicated found , Quantity Added");

                    isDuplicate = true;
                    cart_qty = float.Parse(_Container.transform.GetChild(i).transform.GetChild(1).GetComponent<Text>().text);
                    cart_qty += Total_Qty;
                    _Container.transform.GetChild(i).transform.GetChild(1).GetComponent<Text>().text = cart_qty.ToString();

                    itemPrice = _Container.transform.GetChild(i).transform.GetChild(0).GetComponent<Text>().text;
                    itemPrice = itemPrice.Replace(StoreData.ins.LocalCurrency, "");
                    // This subtotal is written with the currency suffix appended;
                    // Calculate_Items_Price strips it again when summing.
                    _Container.transform.GetChild(i).transform.GetChild(2).GetComponent<Text>().text = (float.Parse(itemPrice, CultureInfo.InvariantCulture) * cart_qty).ToString(CultureInfo.InvariantCulture) + StoreData.ins.LocalCurrency;

                    // The same rule as at start: child 1 of child 6 is visible only at a quantity
                    // of 1 or less.
                    if (cart_qty <= 1)
                    {
                        _Container.transform.GetChild(i).transform.GetChild(6).GetChild(1).gameObject.SetActive(true);
                    }
                    else if (cart_qty > 1)
                    {
                        _Container.transform.GetChild(i).transform.GetChild(6).GetChild(1).gameObject.SetActive(false);
                    }

                    Customer_Control.ins.Is_Player_Moving = true;
                    Item_Info_Panel.SetActive(false);
                    Customer_Control.ins.Global_Volume.SetActive(false);
                    Player_references.ins.charMovement.Controllers_SetActive = true;
                    break;
                }

                // Because break leaves the loop on a match, this runs only for the rows checked
                // before the match.
                Basket_Items_Count = _Container.transform.childCount;
                print("Basket_Items_Count : " + Basket_Items_Count);
            }

            // The new row's name and code come from StoreData.itemsNameDictionary keyed by the
            // displayed name, so that name must be a key there. The row is named by code, which
            // Control_Cart_items and Delete_From_Cart use to find it.
            if (!isDuplicate)
            {
                GameObject tmpImg;
                tmpImg = Instantiate(Img_Prefab, this.transform.position, Quaternion.identity);
                tmpImg.transform.SetParent(_Container.transform, false);
                tmpImg.transform.GetChild(4).GetChild(0).GetComponent<RawImage>().texture = Thumb_Img.texture;
                tmpImg.tag = "Cart_Item";
                tmpImg.name = StoreData.itemsNameDictionary[txt_Item_name.text].info.code.ToString();
                tmpImg.transform.GetChild(0).GetComponent<Text>().text = txt_item_Price.text;
                tmpImg.transform.GetChild(1).GetComponent<Text>().text = txt_item_Qty.text;
                tmpImg.transform.GetChild(2).GetComponent<Text>().text = txt_Sub_Total.text;
                tmpImg.transform.GetChild(3).GetComponent<Text>().text = txt_Item_name.text;
                tmpImg.transform.GetChild(8).GetComponent<Text>().text = StoreData.itemsNameDictionary[txt_Item_name.text].info.code.ToString();
                tmpImg.transform.GetChild(10).GetComponent<Text>().text = StoreData.itemsNameDictionary[txt_Item_name.text].qty.ToString();
                discount = StoreData.itemsNameDictionary[txt_Item_name.text].dis * 100;

                if (discount > 0)
                {
                    tmpImg.transform.GetChild(9).gameObject.SetActive(true);
                    tmpImg.transform.GetChild(9).GetComponent<Text>().text = discount.ToString() + "%";
                }
                else
                {
                    tmpImg.transform.GetChild(9).gameObject.SetActive(false);
                }

                tmpImg.GetComponent<Button>().onClick.AddListener(() => { Control_Cart_items(); });

                tmpImg.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => { Control_Cart_items(); });
                tmpImg.transform.GetChild(6).GetComponent<Button>().onClick.AddListener(() => { Control_Cart_items(); });
                tmpImg.transform.GetChild(6).GetChild(1).GetComponent<Button>().onClick.AddListener(() => { Control_Cart_items(); });

                if (int.Parse(txt_item_Qty.text) > 1)
                {
                    tmpImg.transform.GetChild(6).GetChild(1).gameObject.SetActive(false);
                }
                else if (int.Parse(txt_item_Qty.text) <= 1)
                {
                    tmpImg.transform.GetChild(6).GetChild(1).gameObject.SetActive(true);
                }

                Content_Rect.sizeDelta = new Vector2(0, _Container.transform.childCount * 160);
            }

            // These steps repeat the ones in the duplicate branch, so both paths close the panel
            // and give movement back to the player.
            Customer_Control.ins.Is_Player_Moving = true;
            Item_Info_Panel.SetActive(false);
            Customer_Control.ins.Global_Volume.SetActive(false);
            Show_Items_Panel = false;
            Player_references.ins.charMovement.Controllers_SetActive = true;
            Player_references.ins.Cash_Reg.Play();

            // Control_Cart_items finds the clicked control through the current selection, so the
            // selection is cleared here.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            Update_Basket_Locally();
        }

        /// <summary>
        /// Requires a selected object in the event system when called. The row buttons call it on
        /// click, while the clicked control is selected. A row body fills the cart detail texts.
        /// Btn_Add and Btn_Min sit directly under the row, so their parent is the row. Delete_Item
        /// sits two levels down.
        /// </summary>
        public void Control_Cart_items()
        {
            float cart_qty = 0;
            string itemPrice = "";

            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.tag == "Cart_Item")
            {
                // The row is named by item code, so this detail field shows the code rather than
                // the display name.
                txt_Item_name2.text = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;
                _Cart_Item_Name = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;
                txt_item_Price2.text = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Text>().text;
                txt_item_Qty2.text = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.GetChild(1).GetComponent<Text>().text;
                txt_Sub_Total2.text = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.GetChild(2).GetComponent<Text>().text;
            }

            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.tag == "Btn_Add")
            {
                // Counts are parsed with the device culture but written back with plain ToString,
                // so a whole-number quantity makes a round trip, for example "2" to 3 to "3".
                cart_qty = float.Parse(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(1).GetComponent<Text>().text);
                cart_qty += 1;
                UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(1).GetComponent<Text>().text = cart_qty.ToString();

                itemPrice = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(0).GetComponent<Text>().text;
                itemPrice = itemPrice.Replace(StoreData.ins.LocalCurrency, "");

                UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(2).GetComponent<Text>().text = (cart_qty * float.Parse(itemPrice, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                txt_Sub_Total2.text = (cart_qty * float.Parse(itemPrice, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(6).GetChild(1).gameObject.SetActive(false);
            }

            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.tag == "Btn_Min")
            {
                cart_qty = float.Parse(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(1).GetComponent<Text>().text);

                // The count is read before the decrement, so a value below 3 means the result will
                // be 1 or less: 2 shows child 1 of child 6 and becomes 1.
                if (cart_qty < 3)
                {
                    UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(6).GetChild(1).gameObject.SetActive(true);
                }

                // At 1 the method returns at once, skipping the total, the clearing of the
                // selection and the local save.
                if (cart_qty < 2)
                {
                    return;
                }
                else
                {
                    cart_qty -= 1;
                    UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(1).GetComponent<Text>().text = cart_qty.ToString();

                    itemPrice = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(0).GetComponent<Text>().text;
                    itemPrice = itemPrice.Replace(StoreData.ins.LocalCurrency, "");

                    UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.GetChild(2).GetComponent<Text>().text = (cart_qty * float.Parse(itemPrice, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                    txt_Sub_Total2.text = (cart_qty * float.Parse(itemPrice, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                }
            }

            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.tag == "Delete_Item")
            {
                // The Delete_Item control is a grandchild of the row, so the grandparent's name is
                // the item code Delete_From_Cart searches for.
                _Cart_Item_Name = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.transform.parent.name;
                Delete_item();
            }

            Calculate_Items_Price();

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            Update_Basket_Locally();

        }

        /// <summary>
        /// The coroutine runs on this component, so it stops if this object is disabled or
        /// destroyed while the update is in progress.
        /// </summary>
        public void Update_Basket_Locally()
        {
            StartCoroutine(Basket_Updates.ins.UpdateOrAddBasket_Locally(StoreData.ins.selected_store_id));
        }

        /// <summary>
        /// Adds child 2 of every row. Trim removes any of the currency's characters from both ends,
        /// so "7.5" and "4" plus the suffix sum to "11.5", followed by a space and the currency.
        /// With no rows the total is 0.
        /// </summary>
        public void Calculate_Items_Price()
        {
            float total_items_price = 0;
            string subtotalText = "";
            txt_All_Total.text = total_items_price.ToString() + " " + StoreData.ins.LocalCurrency;

            for (int i = 0; i < _Container.transform.childCount; i++)
            {
                subtotalText = _Container.transform.GetChild(i).transform.GetChild(2).GetComponent<Text>().text;
                subtotalText = subtotalText.Trim(StoreData.ins.LocalCurrency.ToCharArray());
                total_items_price += float.Parse(subtotalText, CultureInfo.InvariantCulture);
            }
            txt_All_Total.text = total_items_price.ToString(CultureInfo.InvariantCulture) + " " + StoreData.ins.LocalCurrency;
        }


        public void Delete_item()
        {
            StartCoroutine(Delete_From_Cart());
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the wait lets childCount, the total and
        /// the content height stop counting the removed row. An empty _Cart_Item_Name does nothing.
        /// </summary>
        IEnumerator Delete_From_Cart()
        {
            if (_Container.transform.childCount == 0)
            {
                Check_Out_btn.interactable = false;
            }

            if (_Cart_Item_Name != "")
            {
                // The row is looked up in the cart list and the item in the 3D cart: a scene-wide
                // Find by the shared name gave the same object twice, so one of them stayed.
                Destroy(_Container.transform.Find(_Cart_Item_Name).gameObject);
                // The 3D object is looked up under Cart_Base by the item's code, so code must also
                // be a key of StoreData.itemsCodeDictionary.
                Destroy(Customer_Control.ins.Cart_Base.transform.Find(StoreData.itemsCodeDictionary[_Cart_Item_Name].info.code.ToString())?.gameObject);
                _Cart_Item_Name = "";
                yield return new WaitForSeconds(0.1f);
                if (_Container.transform.childCount == 0)
                {
                    Check_Out_btn.interactable = false;
                }
                Calculate_Items_Price();
                txt_Item_name2.text = "";
                txt_item_Price2.text = "0.0" + StoreData.ins.LocalCurrency;
                txt_item_Qty2.text = "0";
                txt_Sub_Total2.text = "0.0" + StoreData.ins.LocalCurrency;
                Content_Rect.sizeDelta = new Vector2(0, _Container.transform.childCount * 160);
                Update_Basket_Locally();
            }
        }

        /// <summary>
        /// With XR it waits 1.2 s and then turns off grabbing, freezes and makes kinematic the
        /// Rigidbody, and disables the collider, so the item stays where it lies in the cart.
        /// Without XR it waits 0.5 s and removes the Rigidbody, so physics no longer moves it.
        /// </summary>
        IEnumerator Remove_PreviewObj_physics()
        {
            if (XRSettings.enabled)
            {
                yield return new WaitForSeconds(1.2f);
                Customer_Control.ins.Preview_Obj.GetComponent<GrabReleaseCheck>().enabled = false;
                Customer_Control.ins.Preview_Obj.GetComponent<XRGeneralGrabTransformer>().enabled = false;

                Rigidbody rb = Customer_Control.ins.Preview_Obj.GetComponent<Rigidbody>();
                rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
                rb.useGravity = false;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.isKinematic = true;

                Customer_Control.ins.Preview_Obj.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
                if(Customer_Control.ins.Preview_Obj.gameObject != null && Customer_Control.ins.Preview_Obj.GetComponent<Rigidbody>() != null)
                {
                    Destroy(Customer_Control.ins.Preview_Obj.GetComponent<Rigidbody>());
                }
            }
        }

    }
}
