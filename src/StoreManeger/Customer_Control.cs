/*
 * Handles the customer side of a store scene: picking a shelf item, previewing it, and opening or
 * closing the shopping cart. In desktop and Android mode, a double click that hits an object
 * tagged "Item" fills the Basket_Items info panel. It then builds a preview under tmpCart, either
 * an instantiated model or a textured quad, and the mouse wheel or a two-finger pinch rescales it.
 * In XR mode, VR_Select_Item builds the same kind of preview and makes the right-hand ray
 * interactor hold it straight away. VR_Release_Item lets it go. Item_Code, Preview_Obj,
 * initialScale and Is_Player_Moving are shared between these paths and Update, which clears the
 * preview and hides the panels while Is_Player_Moving is true.
 */
using ArabicSupport;

using System;


using System.Collections;

using System.Collections.Generic;

using System.Globalization;


using System.Text.RegularExpressions;

using UnityEngine;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

using UnityEngine.UI;

using UnityEngine.XR;

using UnityEngine.EventSystems;

using NexusCharacterSystem;

using JetBrains.Annotations;

using LitJson;

using TMPro;

using UnityEngine.Networking;

using UnityEngine.XR.Interaction.Toolkit;

using UnityEngine.SceneManagement;



namespace StoreManeger

{
    /// <summary>
    /// Component meant to be on a single scene object; Awake turns it off in admin mode, so Update
    /// and the input handling only run for customers.
    /// </summary>
    public class Customer_Control : MonoBehaviour

    {
        /// <summary>
        /// Set in Awake to the latest instance, so other scripts reach this component through it.
        /// </summary>
        public static Customer_Control ins;

        /// <summary>
        /// Filled by Assign_rayInteractor when XR is enabled; VR_Select_Item and VR_Release_Item
        /// need it assigned first.
        /// </summary>
        public XRRayInteractor rayInteractor;

        [Header("Scaling Settings")]

        public float scaleSpeed = 0.5f; // Speed of scaling

        /// <summary>
        /// Used only for pinch scaling, where it is multiplied by a further 0.005 per pixel of
        /// finger spread.
        /// </summary>
        public float scaleSpeed_Andoid = 0.1f;

        /// <summary>
        /// minScale and maxScale bound a multiplier of initialScale, not an absolute size: with
        /// initialScale (2,2,2) the preview can range from (1,1,1) to (6,6,6).
        /// </summary>
        public float minScale = 0.5f;  // Minimum scale

        public float maxScale = 3f;    // Maximum scale

        /// <summary>
        /// Two left clicks less than 0.3 seconds apart count as a double click.
        /// </summary>
        private float adaptiveThreshold = 0.3f;  // Time threshold for double click

        [Header("Store Obejcts")]
        public GameObject _Player;
        public GameObject Preview_Obj;
        public GameObject item_model;
        public GameObject Cart_Base;
        public GameObject tmpCart;
        public GameObject Global_Volume;

        /// <summary>
        /// Scale of the preview when it was created; each scaling step reads the current ratio to
        /// it and writes initialScale times the clamped ratio.
        /// </summary>
        private Vector3 initialScale;

        /// <summary>
        /// Finger distance in pixels captured when either touch of a pinch begins; later frames
        /// measure the spread against it.
        /// </summary>
        private float initialTouchDistance;

        private float currentTouchDistance;

        /// <summary>
        /// Time.time of the previous left click; it is updated on every click, so a third quick
        /// click also counts as a double click with the second.
        /// </summary>
        private float lastClickTime;

        [Header("Other Values")]

        public string Item_Code="";
        public string UserName;
        public Text txt_User_Name;
        private HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();

        /// <summary>
        /// Runs before Start, so the singleton is set and the enabled state is decided before any
        /// other script's Start reads them.
        /// </summary>
        private void Awake()

        {
            ins = this;

            // A component disabled here gets neither Update nor Start, so in admin mode the user
            // name and the ray interactor are never assigned.
            if (Switch_Mode.isAdmin)
            {
                enabled = false;
            }
            else
            {
                enabled = true;
            }

        }
        /// <summary>
        /// Needs Login.ins to exist already, because the user name is copied from it.
        /// </summary>
        void Start()

        {
            // The ray interactor is only looked up when an XR device is active; desktop and
            // Android rely on the mouse and touch paths instead.
            if (XRSettings.enabled)
            {
                StartCoroutine(Assign_rayInteractor());
            }

            UserName=Login.ins.MainUsername;
            txt_User_Name.text=Login.ins.MainUsername;
        }
        /// <summary>
        /// Waits for the character system to be built and then 0.5 seconds more before taking the
        /// right-hand ray interactor from the XR rig's references.
        /// </summary>
        IEnumerator Assign_rayInteractor()

        {

            yield return new WaitUntil(() => Player_references.ins.is_Char_System_Created);

            yield return new WaitForSeconds(.5f);

            rayInteractor=Player_references.ins.xrInteractionManager.GetComponent<XR_References>().rayInteractor_right;
        }
        /// <summary>
        /// While true, Update clears any unconfirmed preview every frame; OnDoubleClick and
        /// VR_Select_Item set it to false, and Cancel_Selecting_Item sets it back to true.
        /// </summary>
        public bool Is_Player_Moving;

        /// <summary>
        /// Runs once per frame. It handles, in order: cursor release, preview clean-up,
        /// double-click detection, scaling and the Space toggle for the cart.
        /// </summary>
        void Update()

        {
            // Releasing the key chosen in User_Settings frees and shows the cursor; keys outside
            // the seven that ConvertToKeyCode knows map to KeyCode.None.
            if (Input.GetKeyUp(ConvertToKeyCode(User_Settings.ins.selectedKey)))
            {
                Cursor.lockState = CursorLockMode.None;

                Cursor.visible = true;
            }

            // An item already added to the cart keeps its preview even after movement resumes.
            if (Is_Player_Moving && !Basket_Items.ins.Added_To_Cart)

            {

                // Checking Item_Code first makes the clean-up happen once: after the children are
                // destroyed, the code is emptied and later frames skip the loop.
                if (Item_Code!="" && tmpCart.transform.childCount > 0)

                {
                    // Destroy is deferred to the end of the frame, so removing children while
                    // iterating the transform does not disturb the loop.
                    foreach (Transform item in tmpCart.transform)

                    {

                        Destroy(item.gameObject);

                    }

                    Item_Code="";

                }

                // Runs every frame while the flag is true, keeping the info panel and the
                // post-processing volume hidden.
                Basket_Items.ins.Item_Info_Panel.SetActive(false);

                Global_Volume.SetActive(false);

            }

            //double click

            if (Input.GetMouseButtonDown(0))

            {

                // Example: clicks at 10.00 s and 10.25 s differ by 0.25, which is below 0.3, so
                // the second click opens an item; clicks at 10.00 s and 10.40 s do not.
                if (Time.time - lastClickTime < adaptiveThreshold)

                {

                    OnDoubleClick();

                }

                // Stored after the comparison so that the check always compares against the click
                // before this one.
                lastClickTime = Time.time;

            }

            //Scalling

            if (SystemDetection.Instance.platformType==SystemDetection.PlatformType.Android)

            {
                // Pinch scaling works only with exactly two touches and an existing preview; one
                // or three fingers leave the scale alone.
                if (Preview_Obj != null && Input.touchCount == 2)

                {

                    Touch touch0 = Input.GetTouch(0);

                    Touch touch1 = Input.GetTouch(1);

                    currentTouchDistance = Vector2.Distance(touch0.position, touch1.position);

                    // A new touch restarts the baseline, so the first frame of a pinch gives a
                    // delta of zero.
                    if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)

                    {

                        initialTouchDistance = currentTouchDistance;

                    }

                    // The delta is measured from the start of the pinch, not from the last frame.
                    float delta = currentTouchDistance - initialTouchDistance;

                    float scaleFactor = 0.005f; // Reduce this value for slower scaling

                    // Example: fingers 200 px farther apart than at the start give 200 × 0.1 ×
                    // 0.005 = 0.1. Because that is added to the ratio already reached, a held
                    // spread keeps adding 0.1 to the ratio every frame.
                    float targetScaleChange = delta * scaleSpeed_Andoid * scaleFactor;

                    // Only the x axis is read, so the ratio assumes the preview was scaled
                    // uniformly since creation.
                    float targetScale = (Preview_Obj.transform.localScale.x / initialScale.x) + targetScaleChange;

                    // Clamping the ratio, not the final scale, makes the limits relative to the
                    // size the preview started at.
                    targetScale = Mathf.Clamp(targetScale, minScale, maxScale);

                    Preview_Obj.transform.localScale = initialScale * targetScale;

                }
            }
            else
            {
                if (Preview_Obj != null)

                {

                    // Desktop and XR modes scale with the wheel; the axis is 0 on frames without
                    // scrolling, so nothing is written then.
                    float scroll = Input.GetAxis("Mouse ScrollWheel");

                    if (scroll != 0)

                    {

                        // Example: one wheel notch giving 0.1 adds 0.1 × 0.5 = 0.05 to the ratio,
                        // so a preview at 1.0 becomes 1.05 times initialScale.
                        float targetScale = (Preview_Obj.transform.localScale.x / initialScale.x) + (scroll * scaleSpeed);

                        targetScale = Mathf.Clamp(targetScale, minScale, maxScale);
                        Preview_Obj.transform.localScale = initialScale * targetScale;

                    }

                }
            }
            if (Input.GetKeyDown(KeyCode.Space)) // If Space key Pressed!

            {

                // Space is ignored while the note input is focused so typing a space does not
                // toggle the cart (IsActive() was true whenever the open cart showed the field,
                // so Space could never close the cart).
                if (!SendOrder.ins.Input_Note.isFocused)
                {
                    Showing_shoppingCart_Panel();

                }
            }

        }

        /// <summary>
        /// Opens the item under the mouse: it raycasts from the main camera, resets the
        /// Basket_Items quantity and price display, builds a preview by item type, and then blocks
        /// movement until the item is confirmed or cancelled.
        /// </summary>
        void OnDoubleClick()

        {

            // No item can be opened while the cart or the settings are showing.
            if (!Basket_Items.ins.Show_Cart_Panel && !User_Settings.Is_Show_Settings)

            {
                // Both checks keep a double click on a UI element from also selecting the shelf
                // item behind it.
                if (!IsPointerOverUI() && !IsTouchOverUI())
                {

                    // Only one item can be open at a time; Cancel_Selecting_Item or closing the
                    // cart clears this flag.
                    if (!Basket_Items.ins.Show_Items_Panel)

                    {
                        // Uses Input.mousePosition; on Android, Unity's mouse emulation fills it
                        // from the first touch.
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                        RaycastHit hit;

                        if (Physics.Raycast(ray, out hit))

                        {


                            // Only colliders tagged "Item" open a preview; any other hit is
                            // ignored.
                            if (hit.collider != null && hit.collider.tag == "Item")

                            {

                                // Quantity starts at 1 and the totals at zero before the item's
                                // own price is written below.
                                Basket_Items.ins.Total_Qty=1;

                                Basket_Items.ins.Total_Price=0;

                                Basket_Items.ins.txt_item_Qty.text="1";

                                Basket_Items.ins.txt_item_Price.text="0.0";

                                Basket_Items.ins.txt_Sub_Total.text="0.0";

                                Basket_Items.ins.txt_Desc.text="";

                                Basket_Items.ins.Added_To_Cart=false;

                                //----------------------------

                                Item_Code=hit.collider.transform.name;

                                // The shelf object may be named with a "-Group" suffix; removing
                                // it gives the key for StoreData.itemsCodeDictionary, so
                                // "A12-Group" becomes "A12".
                                Item_Code=Item_Code.Replace ("-Group","");



                                Basket_Items.ins.txt_Item_name.text = StoreData.itemsCodeDictionary[Item_Code].info.nam;

                                Basket_Items.ins.txt_Desc.text = "- "+StoreData.itemsCodeDictionary[Item_Code].info.desc;



                                // Loads the thumbnail from disk or starts a download; when the
                                // file is not yet on disk, GetThump returns the stored texture or
                                // the store's no-thumbnail image.
                                StoreData.itemsCodeDictionary [Item_Code].info.LoadThumpTexture ();

                                Basket_Items.ins.Thumb_Img.texture=StoreData.itemsCodeDictionary [Item_Code].info.GetThump ();



                                // The price string and the currency text are joined without any
                                // formatting, so a price of "12.5" with "$" shows "12.5$".
                                Basket_Items.ins.txt_item_Price.text =StoreData.itemsCodeDictionary[Item_Code].price + StoreData.ins.LocalCurrency;

                                Basket_Items.ins.txt_Sub_Total.text=Basket_Items.ins.txt_item_Price.text;



                                string itemType=StoreData.itemsCodeDictionary[Item_Code].info.type;



                                // Type "0" builds a 3D model preview and type "11" a flat image
                                // quad; any other type returns without a preview.
                                switch (itemType)

                                {

                                    case "0": //Model

                                        // An empty parent acts as a pivot, so scaling and rotation
                                        // happen around the point set below rather than around the
                                        // model's own origin.
                                        Preview_Obj = new GameObject();

                                        // Created at the world origin with an identity rotation,
                                        // so the world and local positions of the model match
                                        // until the pivot moves.
                                        item_model = Instantiate(StoreData.itemsCodeDictionary[Item_Code].info.GetModel(), Vector3.zero, Quaternion.identity, Preview_Obj.transform);

                                        // h is written with a dot, so it is parsed in the invariant culture; half the
                                        // height is used to drop the model so its centre, not its
                                        // base, sits at the parent's origin.
                                        float modelHalfY = float.Parse(StoreData.itemsCodeDictionary[Item_Code].info.h, CultureInfo.InvariantCulture) / 2;

                                        // Example: h of "0.4" gives modelHalfY 0.2, so the model
                                        // sits at y -0.2 under the pivot. The pivot is then raised
                                        // by 0.2, which leaves the model's centre 0.1 below the
                                        // camera.
                                        item_model.transform.position=new Vector3(0, -modelHalfY, 0);

                                        // Spawn the item in front of the player

                                        Preview_Obj.transform.SetParent(_Player.transform);

                                        // Places the pivot about 0.67 units in front of the camera
                                        // and 0.1 lower, plus the half height.
                                        Preview_Obj.transform.position = Camera.main.transform.position + Camera.main.transform.forward / 1.5f - new Vector3(0, 0.1f, 0) + new Vector3(0, modelHalfY, 0);

                                        // LookAt points the pivot's forward axis at the camera;
                                        // the next line keeps only the yaw so the model stays
                                        // upright.
                                        Preview_Obj.transform.LookAt(Camera.main.transform);

                                        Preview_Obj.transform.rotation = Quaternion.Euler(0, Preview_Obj.transform.eulerAngles.y, 0);

                                        // SetParent keeps the world pose by default, so the
                                        // preview stays where it was placed but becomes a child of
                                        // tmpCart, which Update and the cart toggle clear.
                                        Preview_Obj.transform.SetParent(tmpCart.transform);

                                        Preview_Obj.tag="PreviewObj";

                                        Preview_Obj.name=Item_Code;

                                        // Both the pivot and its first child, the instantiated
                                        // model, move to the HUD layer.
                                        Preview_Obj.layer = LayerMask.NameToLayer("HUD");

                                        Preview_Obj.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("HUD");



                                        // The material count is read from the model's own
                                        // MeshRenderer, so the model root must carry one.
                                        var matLength = item_model.GetComponent<MeshRenderer>().materials.Length;

                                        var mats=new Material[matLength];

                                        for (int i = 0; i < matLength; i++)

                                        {

                                            // Materials are looked up by item code plus index:
                                            // "A12" with index 1 uses the key "A121". Those shared
                                            // material objects get their shader set to URP Lit.
                                            mats[i] = AssetsDownloader.ins.assetsHighMats[Item_Code + i];

                                            mats[i].shader = Shader.Find("Universal Render Pipeline/Lit");

                                        }

                                        // GetComponentInChildren also checks the model root first,
                                        // so this writes to the same renderer whose count was
                                        // read.
                                        item_model.GetComponentInChildren<MeshRenderer>().materials = mats;



                                        // The collider on the model is what a later raycast or
                                        // rotation handler can hit.
                                        item_model.AddComponent<BoxCollider>();

                                        item_model.AddComponent<Rotate_Object>().parent=Preview_Obj.transform;

                                        // On Android the global volume stays off and the rotation
                                        // speed is lower: 40 there against 120 elsewhere.
                                        if (SystemDetection.Instance.platformType==SystemDetection.PlatformType.Android)

                                        {

                                            Global_Volume.SetActive(false);

                                            item_model.GetComponent<Rotate_Object>().speed=40;

                                        }

                                        else

                                        {

                                            Global_Volume.SetActive(true);

                                            item_model.GetComponent<Rotate_Object>().speed=120;

                                        }

                                        break;

                                    case "11": //Text

                                        // Unity's quad primitive comes with a MeshCollider; making
                                        // it convex allows it to be used with physics.
                                        Preview_Obj = GameObject.CreatePrimitive(PrimitiveType.Quad);

                                        // Width, height and depth are parsed from the item info in
                                        // the invariant culture, so values like "0.5" read the
                                        // same on every system locale.
                                        Preview_Obj.GetComponent<MeshCollider>().convex=true;

                                        float halfY = float.Parse(StoreData.itemsCodeDictionary[Item_Code].info.h, CultureInfo.InvariantCulture) / 2;



                                        float objectWidth = float.Parse(StoreData.itemsCodeDictionary[Item_Code].info.w, CultureInfo.InvariantCulture);

                                        float objectHeight = float.Parse(StoreData.itemsCodeDictionary[Item_Code].info.h, CultureInfo.InvariantCulture);

                                        float objectDepth = float.Parse(StoreData.itemsCodeDictionary[Item_Code].info.d, CultureInfo.InvariantCulture);



                                        Preview_Obj.transform.SetParent(_Player.transform);

                                        Preview_Obj.transform.position = Camera.main.transform.position + Camera.main.transform.forward / 1.5f - new Vector3(0, 0.1f, 0) + new Vector3(0, halfY, 0);

                                        Preview_Obj.transform.LookAt(Camera.main.transform);

                                        // LookAt aims +Z at the camera; the extra 180 degrees
                                        // turns the quad's visible face, which points along -Z,
                                        // toward the viewer.
                                        Preview_Obj.transform.rotation = Quaternion.Euler(0, Preview_Obj.transform.eulerAngles.y+180, 0);

                                        Preview_Obj.transform.SetParent(tmpCart.transform);

                                        // Set after parenting, so the width, height and depth are
                                        // local to tmpCart. Example: w "0.3", h "0.5", d "0.01"
                                        // give a quad 0.3 wide and 0.5 high.
                                        Preview_Obj.transform.localScale=new Vector3(objectWidth, objectHeight, objectDepth);

                                        Preview_Obj.tag="PreviewObj";

                                        Preview_Obj.name=Item_Code;

                                        Preview_Obj.AddComponent<BoxCollider>();



                                        Preview_Obj.layer = LayerMask.NameToLayer("HUD");

                                        // A new quad has no children, so this guard skips the
                                        // child layer step.
                                        if (Preview_Obj.transform.childCount > 0)

                                        {

                                            Preview_Obj.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("HUD");

                                        }

                                        // The image is drawn through a new transparent URP Lit
                                        // material, so the PNG's alpha shows through around the
                                        // text.
                                        Material txtMat = new Material(Shader.Find("Universal Render Pipeline/Lit"));

                                        ChangeFromOpaqueToTransparent(txtMat);

                                        // The sprite is read from the local image folder as code +
                                        // ".png", so the image must already be stored there.
                                        Sprite sprite = AssetsDownloader.ins.LoadSprite(StoreDirectory.LocalAssetBundlesImgPath + Item_Code + ".png");

                                        txtMat.mainTexture=sprite.texture;

                                        Preview_Obj.GetComponent<Renderer>().material=txtMat;



                                        break;

                                    default:

                                        print ("Unsupported item type: " + itemType);

                                        // No preview is made for it: what follows the switch would work on a
                                        // missing or an earlier preview.
                                        return;

                                }



                                // Captured after the switch so scaling ratios are relative to the
                                // size the preview was created at.
                                initialScale=Preview_Obj.transform.localScale;

                                // Setting the flag to false here stops Update from clearing the
                                // new preview on the next frame.
                                Is_Player_Moving=false;

                                Basket_Items.ins.Item_Info_Panel.SetActive(true);

                                Basket_Items.ins.Show_Items_Panel=true;



                                // Player movement controls stay off while the item is open.
                                Player_references.ins.charMovement.Controllers_SetActive= false;

                            }

                        }

                    }

                }

            }

        }

        /// <summary>
        /// Called to close an open item without adding it; it lets Update remove the preview on the
        /// next frame.
        /// </summary>
        public void Cancel_Selecting_Item()

        {

            // Update does the clean-up, and only if the item was not added to the cart.
            Is_Player_Moving = true;

            Basket_Items.ins.Show_Items_Panel = false;

            Basket_Items.ins.Item_Info_Panel.SetActive(false);

            // Dropping the reference stops scaling at once, even before the preview object itself
            // is destroyed.
            Preview_Obj = null;



            Player_references.ins.charMovement.Controllers_SetActive = true;



        }

        /// <summary>
        /// Toggles the cart panel, for example from the Space key. Opening the cart discards any
        /// open preview and recalculates the totals, and closing it also clears the item-panel
        /// flag.
        /// </summary>
        public void Showing_shoppingCart_Panel()

        {
            if (!User_Settings.Is_Show_Settings)

            {
                // Clears the UI selection first so that a button or field selected before the
                // toggle does not keep focus.
                Deselect();



                // Flipping the flag before the branch means that the first branch handles opening
                // and the second handles closing.
                Basket_Items.ins.Show_Cart_Panel=!Basket_Items.ins.Show_Cart_Panel;

                if (Basket_Items.ins.Show_Cart_Panel)

                {

                    // The same clean-up as in Update, so an item that is open but not confirmed
                    // disappears when the cart opens.
                    if (Item_Code!="" && tmpCart.transform.childCount > 0)

                    {
                        foreach (Transform item in tmpCart.transform)

                        {

                            Destroy(item.gameObject);

                        }

                        Item_Code="";

                    }



                    // The item info panel and the volume are hidden because only the cart is
                    // shown.
                    Basket_Items.ins.Cart_Panel.SetActive(true);



                    Basket_Items.ins.Item_Info_Panel.SetActive(false);

                    Global_Volume.SetActive(false);



                    Basket_Items.ins._Cart_Item_Name="";

                    // Totals are recalculated each time the cart opens, after the selected cart
                    // item name has been cleared.
                    Basket_Items.ins.Calculate_Items_Price();

                }

                else

                {

                    // Closing the cart also clears Show_Items_Panel, so a new item can be opened
                    // afterwards.
                    Basket_Items.ins.Cart_Panel.SetActive(false);

                    Basket_Items.ins.Show_Items_Panel=false;

                }
            }

        }

        public void Deselect()

        {

            EventSystem.current.SetSelectedGameObject(null);

        }
        /// <summary>
        /// Checks the default pointer, which covers the mouse.
        /// </summary>
        private bool IsPointerOverUI()

        {

            return EventSystem.current.IsPointerOverGameObject();

        }

        /// <summary>
        /// Checks only the first touch, so a pinch whose second finger is over UI does not count as
        /// over UI.
        /// </summary>
        private bool IsTouchOverUI()

        {

            if (Input.touchCount > 0)

            {

                Touch touch = Input.GetTouch(0);

                if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))

                {

                    return true;

                }

            }

            return false;

        }


        //------------------------VR Selecting Part ---------------------------
        public void VR_Select_Item()

        {

            // XR version of OnDoubleClick. It uses the right-hand ray's current hit instead of a
            // camera ray, and it skips the pointer-over-UI checks.
            if (!Basket_Items.ins.Show_Cart_Panel && !User_Settings.Is_Show_Settings)

            {
                if (!Basket_Items.ins.Show_Items_Panel)

                {
                    RaycastHit hit;



                    // Uses the hit the ray interactor already holds for this frame rather than
                    // casting a new ray.
                    if (rayInteractor.TryGetCurrent3DRaycastHit(out hit))

                    {



                        // From here to the switch, the steps match OnDoubleClick, except that the
                        // description text is not reset or filled.
                        if (hit.collider != null && hit.collider.tag == "Item")

                        {

                            Basket_Items.ins.Total_Qty=1;

                            Basket_Items.ins.Total_Price=0;

                            Basket_Items.ins.txt_item_Qty.text="1";

                            Basket_Items.ins.txt_item_Price.text="0.0";

                            Basket_Items.ins.txt_Sub_Total.text="0.0";

                            Basket_Items.ins.Added_To_Cart=false;

                            //----------------------------

                            Item_Code=hit.collider.transform.name;

                            Item_Code=Item_Code.Replace ("-Group","");



                            Basket_Items.ins.txt_Item_name.text = StoreData.itemsCodeDictionary[Item_Code].info.nam;



                            StoreData.itemsCodeDictionary [Item_Code].info.LoadThumpTexture ();



                            Basket_Items.ins.Thumb_Img.texture=StoreData.itemsCodeDictionary [Item_Code].info.GetThump ();



                            Basket_Items.ins.txt_item_Price.text =StoreData.itemsCodeDictionary[Item_Code].price + StoreData.ins.LocalCurrency;

                            Basket_Items.ins.txt_Sub_Total.text=Basket_Items.ins.txt_item_Price.text;



                            string itemType=StoreData.itemsCodeDictionary[Item_Code].info.type;



                            switch (itemType)

                            {

                                case "0": //Model



                                    // In XR the model is instantiated directly as the preview,
                                    // with no separate pivot and no half-height offset.
                                    Preview_Obj = Instantiate(StoreData.itemsCodeDictionary[Item_Code].info.GetModel(), tmpCart.transform.position, Quaternion.identity);

                                    // Placed a third of a unit from the hit shelf object, against
                                    // that object's forward axis.
                                    Preview_Obj.transform.position = hit.collider.transform.position - hit.collider.transform.forward / 3;

                                    // SetParent keeps the world position, so the preview stays
                                    // beside the shelf while tmpCart owns it.
                                    Preview_Obj.transform.SetParent(tmpCart.transform);

                                    Preview_Obj.tag="PreviewObj";

                                    Preview_Obj.name=Item_Code;



                                    Preview_Obj.layer = LayerMask.NameToLayer("HUD");

                                    if (Preview_Obj.transform.childCount > 0)

                                    {

                                        Preview_Obj.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("HUD");

                                    }



                                    //-------------------

                                    Player_references.ins.Cloud_Basket.SetActive(true);

                                    // Cloud_Basket and Cloud_Delete are activated for both preview
                                    // types.
                                    Player_references.ins.Cloud_Delete.SetActive(true);



                                    // As in the desktop path, the number of materials comes from
                                    // the preview root's MeshRenderer, and each slot is filled
                                    // from the downloaded material table.
                                    int matLength = Preview_Obj.GetComponent<MeshRenderer>().materials.Length;

                                    Material[] mats = new Material[matLength];

                                    for (int i = 0; i < matLength; i++)

                                    {

                                        mats[i] = AssetsDownloader.ins.assetsHighMats[Item_Code + i];

                                        mats[i].shader = Shader.Find("Universal Render Pipeline/Lit");

                                    }

                                    Preview_Obj.GetComponentInChildren<MeshRenderer>().materials = mats;



                                    break;

                                case "11": //Text

                                    // The text item becomes a convex quad placed at the same
                                    // offset from the hit shelf object as a model.
                                    Preview_Obj = GameObject.CreatePrimitive(PrimitiveType.Quad);

                                    Preview_Obj.GetComponent<MeshCollider>().convex=true;

                                    Preview_Obj.transform.position = hit.collider.transform.position - hit.collider.transform.forward / 3;

                                    Preview_Obj.transform.SetParent(tmpCart.transform);

                                    Preview_Obj.tag="PreviewObj";

                                    Preview_Obj.name=Item_Code;

                                    Preview_Obj.layer = LayerMask.NameToLayer("HUD");

                                    if (Preview_Obj.transform.childCount > 0)

                                    {

                                        Preview_Obj.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("HUD");

                                    }



                                    //----------------------

                                    Player_references.ins.Cloud_Basket.SetActive(true);

                                    Player_references.ins.Cloud_Delete.SetActive(true);



                                    float objectWidth_T=float.Parse(StoreData.itemsCodeDictionary[Item_Code].info.w, CultureInfo.InvariantCulture);

                                    float objectHeight_T=float.Parse(StoreData.itemsCodeDictionary[Item_Code].info.h, CultureInfo.InvariantCulture);

                                    float objectDepth_T=float.Parse(StoreData.itemsCodeDictionary[Item_Code].info.d, CultureInfo.InvariantCulture);



                                    // The local scale below comes from the item's width, height
                                    // and depth, parsed in the invariant culture.
                                    Preview_Obj.transform.localEulerAngles = new Vector3(0, -90, 0);

                                    Preview_Obj.transform.localScale=new Vector3(objectWidth_T, objectHeight_T, objectDepth_T);



                                    Material txtMat = new Material(Shader.Find("Universal Render Pipeline/Lit"));

                                    ChangeFromOpaqueToTransparent(txtMat);

                                    Sprite sprite = AssetsDownloader.ins.LoadSprite(StoreDirectory.LocalAssetBundlesImgPath + Item_Code + ".png");

                                    txtMat.mainTexture=sprite.texture;

                                    Preview_Obj.GetComponent<Renderer>().material=txtMat;





                                    break;

                                default:

                                    print ("Unsupported item type: " + itemType);

                                    // No preview is made for it: what follows the switch would work on a
                                    // missing or an earlier preview.
                                    return;

                            }



                            // Both preview types get a BoxCollider and a grab component so that
                            // the ray can hold them.
                            Preview_Obj.AddComponent<BoxCollider>();

                            Preview_Obj.AddComponent<GrabReleaseCheck> ();

                            // With throwOnDetach false, releasing the preview does not pass the
                            // hand's velocity on to it.
                            Preview_Obj.GetComponent<GrabReleaseCheck> ().throwOnDetach = false;

                            // Velocity tracking moves the preview through its Rigidbody, following
                            // the ray.
                            Preview_Obj.GetComponent<GrabReleaseCheck> ().movementType = XRBaseInteractable.MovementType.VelocityTracking;

                            Preview_Obj.GetComponent<GrabReleaseCheck> ().velocityDamping=1;

                            // The preview's own transform is the attach point, so it is held by
                            // its origin.
                            Preview_Obj.GetComponent<GrabReleaseCheck> ().attachTransform=Preview_Obj.transform;

                            // Stored so that VR_Release_Item can reach the same interactable
                            // later.
                            cloneGrabInteractable = Preview_Obj.GetComponent<GrabReleaseCheck> ();

                            // Start the interaction in code

                            rayInteractor.StartManualInteraction (cloneGrabInteractable);



                            // Both preview types end with a fixed world yaw of 180 degrees.
                            Vector3 rotation = new Vector3 (0f, 180f, 0f);

                            Preview_Obj.transform.rotation = Quaternion.Euler (rotation);



                            // Unlike the desktop path, this path leaves Item_Info_Panel, the
                            // player controls and initialScale as they were.
                            Is_Player_Moving=false;

                            Basket_Items.ins.Show_Items_Panel=true;

                        }



                    }

                }

            }



        }

        /// <summary>
        /// Interactable of the latest VR preview; it is written by VR_Select_Item and read by
        /// VR_Release_Item.
        /// </summary>
        IXRSelectInteractable cloneGrabInteractable;

        /// <summary>
        /// Ends the manual grab that VR_Select_Item started; in admin mode, or when the ray holds
        /// nothing, it does nothing.
        /// </summary>
        public void VR_Release_Item()
        {

            if (!Switch_Mode.isAdmin)
            {
                if (rayInteractor.hasSelection)
                {
                    // Before release, the color of the held object's first material is set to
                    // white; reading .materials gives that renderer its own material copies.
                    cloneGrabInteractable.transform.gameObject.GetComponent<MeshRenderer> ().materials [0].color = Color.white;
                    rayInteractor.EndManualInteraction ();
                }
            }

        }

        //------------------------------------------------------------------------

        public static KeyCode ConvertToKeyCode(NexusCharacterSystem.CharMovement.Key customKey)

        {

            // Maps the seven letter keys that CharMovement offers to Unity key codes; any other
            // value gives KeyCode.None.
            switch (customKey)

            {

                case NexusCharacterSystem.CharMovement.Key.E: return KeyCode.E;

                case NexusCharacterSystem.CharMovement.Key.C: return KeyCode.C;

                case NexusCharacterSystem.CharMovement.Key.X: return KeyCode.X;

                case NexusCharacterSystem.CharMovement.Key.Z: return KeyCode.Z;

                case NexusCharacterSystem.CharMovement.Key.R: return KeyCode.R;

                case NexusCharacterSystem.CharMovement.Key.V: return KeyCode.V;

                case NexusCharacterSystem.CharMovement.Key.B: return KeyCode.B;

                default: return KeyCode.None;

            }

        }
        /// <summary>
        /// Sets a URP Lit material to transparent rendering with alpha clipping, so transparent
        /// parts of an item image are not drawn as solid.
        /// </summary>
        void ChangeFromOpaqueToTransparent(Material material)
        {
            // Set the shader to URP/Lit
            material.shader = Shader.Find("Universal Render Pipeline/Lit");
            material.SetFloat("_Surface", 1f); // Set to Transparent
            material.SetFloat("_AlphaClip", 1f); // Enable Alpha Clipping

            // Set blending mode for transparency
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            // Depth writing is off, so the quad does not hide objects drawn after it behind its
            // transparent parts.
            material.SetInt("_ZWrite", 0);
            material.renderQueue = 3000; // Transparent queue

            // Enable transparency keyword
            material.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
            material.DisableKeyword("_SURFACE_TYPE_OPAQUE");
        }
    }

}
