// The Supermarket scene, as its scene file holds it: the player with its character system and XR rig
// templates, the store (ChargeStore with the Store_<type> and Board_<type> prefabs), the shop's UI (item
// panel, cart and check-out, settings, tutorial), the admin's shelf editor, and the managers the code
// reaches through their static ins. Prefabs are assets (Player.Prefab), cloned by the code.
using System;
using System.Collections.Generic;
using NexusCharacterSystem;
using StoreManeger;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using B = Host.Build;

namespace Host
{
    public static class SupermarketScene
    {
        /// <summary>
        /// Build creates everything in dependency order: the UI and prefabs first, then the world
        /// and player, then the scripts that receive references to them, then the button wiring and
        /// input actions that call those scripts' methods. Moving a script's creation below the
        /// code that binds its methods would leave those bindings without a target.
        /// </summary>
        public static void Build(Options o)
        {
            // the project's settings that the scene's code reads: layers and quality levels
            foreach (var (layer, name) in new[] { (8, "Store"), (9, "Boards"), (10, "HUD") }) LayerMask.SetLayerName(layer, name);
            // The order of these names gives quality indices 0, 1 and 2, which is the same order
            // as the three quality toggles built from the quality array further down.
            QualitySettings.names = new[] { "Performant", "Balanced", "High Fidelity" };
            var es = B.Obj("EventSystem");
            es.AddComponent<EventSystem>();
            // InputSystemUIInputModule routes UI pointer and navigation events through the new
            // Input System package, matching the InputAction bindings made for the XR buttons at
            // the end of Build.
            es.AddComponent<InputSystemUIInputModule>();

            // ---------------------------------------------------------------- UI
            var canvas = B.UI<Canvas>("Canvas", (Transform)null);
            GameObject ui = canvas.gameObject;
            var userName = B.Text("Txt_User_Name", ui);
            var btnBasket = B.Button("Btn_Basket", ui, "Basket");
            var btnSettings = B.Button("Btn_Settings", ui, "Settings");
            // Panel_Cover is passed only to SwitchCanvasMode.
            var panelCover = B.Obj("Panel_Cover", ui);
            // MemoryUsageDisplay receives this text as memoryUsageText further down.
            var memory = B.Text("Txt_Memory", ui);

            // the item panel
            var info = B.Obj("Item_Info_Panel", ui, false);
            // Array.ConvertAll keeps the order of the names, so infoTexts[0] to [4] are name,
            // description, price, quantity and subtotal, and the Basket_Items wiring relies on
            // those indices.
            var infoTexts = Texts(info, "Txt_Item_Name", "Txt_Desc", "Txt_Item_Price", "Txt_Item_Qty", "Txt_Sub_Total");
            var thumb = B.UI<RawImage>("Thumb_Img", info);
            var btnAdd = B.Button("Btn_Add", info, "+");
            var btnMin = B.Button("Btn_Min", info, "-");
            var btnAddToCart = B.Button("Btn_Add_To_Cart", info, "Add to cart");
            var btnCancel = B.Button("Btn_Cancel", info, "Cancel");

            // the cart panel, its rows, totals and check-out with the delivery address
            var cart = B.Obj("Cart_Panel", ui, false);
            // Cart_Content is the parent of the row container and is handed to Basket_Items as
            // Content_Rect.
            var cartContent = B.UI<RectTransform>("Cart_Content", cart);
            // Cart_Items is handed to Basket_Items as _Container, alongside the Img_Prefab row
            // prefab.
            var cartRows = B.UI<RectTransform>("Cart_Items", cartContent);
            // Indices 0 to 5 of cartTexts are item name, price, quantity, subtotal, grand total
            // and store name, in the order the Basket_Items wiring reads them.
            var cartTexts = Texts(cart, "Txt_Item_Name2", "Txt_Item_Price2", "Txt_Item_Qty2", "Txt_Sub_Total2", "Txt_All_Total", "Txt_Store_Name");
            var storeLogo = B.UI<Image>("Store_Logo", cart);
            var btnCheckOut = B.Button("Btn_Check_Out", cart, "Check out");
            // The check-out button starts non-interactable and is wired to
            // SendOrder.Check_Out_Order later in Build.
            btnCheckOut.interactable = false;
            var btnCloseCart = B.Button("Btn_Close_Cart", cart, "Close");
            var note = B.UI<TMP_InputField>("Input_Note", cart);
            var addressGroup = B.UI<ToggleGroup>("Address_Choice", cart);
            // Both address toggles share one ToggleGroup, so the saved-address and new-address
            // choices are exclusive. Saved starts on and New starts off, so exactly one toggle in
            // the group is on from the start.
            var tglSaved = Toggle("Tgl_Saved_Address", addressGroup.gameObject, true, addressGroup);
            var tglNew = Toggle("Tgl_New_Address", addressGroup.gameObject, false, addressGroup);
            // The index order is addresses, cities, areas, streets, and AddressManager's four
            // dropdown fields are filled by these indices.
            var addressDropdowns = Dropdowns(cart, "Dd_Addresses", "Dd_Cities", "Dd_Areas", "Dd_Streets");
            var building = B.UI<TMP_InputField>("Input_Building", cart);
            var floor = B.UI<TMP_InputField>("Input_Floor", cart);
            // The cover holds a text and three images (tick, error, load); Basket_Items receives
            // the cover and the three images' GameObjects.
            var cover = B.Obj("Cart_Panel_Cover", cart, false);
            B.Text("Txt_Cover", cover);
            var tick = B.UI<Image>("Tick_Img", cover, false);
            var error = B.UI<Image>("Error_Img", cover, false);
            var load = B.UI<Image>("Load_Img", cover, false);

            // the settings panel and the tutorial
            var settings = B.Obj("Settings_Panel", ui, false);
            // These names are used both as the toggles' object names and as the User_Settings
            // field names they are stored in.
            var lightToggles = new[] { "Light_Toggle", "Light_W_RP", "Light_W_Temp", "Light_Local" };
            var qualityGroup = B.UI<ToggleGroup>("Quality", settings);
            // The field names for these toggles are given separately, by the same index, when the
            // toggles are created.
            var quality = new[] { "Tgl_Performant", "Tgl_Balanced", "Tgl_High_Fidelity" };
            var scale = B.UI<Slider>("Render_Scale_Slider", settings);
            // The slider's range runs from 0.1 to 3; User_Settings receives it as
            // renderScaleSlider.
            scale.minValue = 0.1f;
            scale.maxValue = 3f;
            // In order, these are the render-scale label, the server-update label and the
            // look-dropdown label, matching settingsTexts[0] to [2] in the User_Settings wiring.
            var settingsTexts = Texts(settings, "Txt_Render_Scale", "Txt_Server_Update", "Txt_Look_Dropdown");
            var keyDropdown = B.UI<Dropdown>("Dd_Key", settings);
            var btnLogout = B.Button("Btn_Logout", settings, "Log out");
            var btnClose = B.Button("Btn_Close", settings, "Close");
            var tutorial = B.Obj("Tutorial_Frame", ui, false);
            var tutorialImg = B.UI<Image>("Tutorial_Img", tutorial, false);
            var tutorialImgVr = B.UI<Image>("Tutorial_Img_VR", tutorial, false);
            // The tutorial image toggle has no group and starts off; its listener calls
            // Check_Tutorial_Img_State further down.
            var imgToggle = Toggle("Img_Toggle", tutorial, false);
            var btnCloseTutorial = B.Button("Btn_Close_Tutorial", tutorial, "OK");

            // the item categories
            var categories = B.Obj("Categories", ui);
            // Indices 0 to 2 are category, subcategory and sub-subcategory, each assigned to
            // CategoryManager by that index.
            var categoryDropdowns = Dropdowns(categories, "Dd_Category", "Dd_Subcategory", "Dd_Subsubcategory");

            // the admin's panels
            var admin = B.Obj("Admin_Panel", ui, false);
            // adminTexts[0] to [2] are the board name, the shelf name and the shelf section
            // number, which go to Admin_Control.
            var adminTexts = Texts(admin, "Txt_Board_Name", "Txt_Shelf_Name", "Txt_Shelf_Section_Num");
            var adminContent = B.UI<RectTransform>("Admin_Content", admin);
            // The grid's GameObject becomes AdminItemUI's Container, and its parent Admin_Content
            // becomes AdminItemUI's Content_Rect.
            var container = B.UI<GridLayoutGroup>("Container", adminContent);
            var followers = B.UI<RectTransform>("Follower_Parent", admin);
            var noThumb = B.UI<RawImage>("No_Thumb_Img", admin);
            var btnShowAdd = B.Button("Btn_Show_Add", admin, "Add items");
            var btnSave = B.Button("Btn_Save", admin, "Save");
            var add = B.Obj("Add_Items_Panel", ui, false);
            var typeDropdown = B.UI<Dropdown>("Type_Dropdown", add);
            var addContainer = B.UI<RectTransform>("Item_Add_Container", add);
            var preview2 = B.UI<RawImage>("Preview_Img2", add);
            var btnAddDropdown = B.Button("Btn_Add_Dropdown", add, "+");
            var btnApplyAdd = B.Button("Btn_Apply_Add", add, "Apply");
            var change = B.Obj("Change_Items_Panel", ui, false);
            var chTypeDropdown = B.UI<Dropdown>("Ch_Type_Dropdown", change);
            // The change panel's item list is a searchable TMP dropdown from SearchDropdown; its
            // value changes trigger AdminItemUI.Preview_Item.
            var chItemDropdown = SearchDropdown("Ch_Item_Dropdown", change);
            var preview = B.UI<RawImage>("Preview_Img", change);
            var btnApplyChange = B.Button("Btn_Apply_Change", change, "Apply");

            // ---------------------------------------------------------------- prefabs
            var cartRow = CartRow();
            // The price tag prefab carries its own Canvas with a background image and a Price
            // text, and Player_references receives it as PriceTag.
            var priceTag = Prefab("PriceTag");
            var tagCanvas = B.UI<Canvas>("Canvas", priceTag);
            B.UI<Image>("Bg", tagCanvas.transform);
            B.Text("Price", tagCanvas.gameObject);
            // The chain adds a RectTransform to the new prefab and then a Button, so adminItem is
            // the Button component. Unity throws if an assigned tag such as Admin_Item is not
            // defined in the project's tag list.
            var adminItem = Prefab("Admin_Item").AddComponent<RectTransform>().gameObject.AddComponent<Button>();
            adminItem.tag = "Admin_Item";
            adminItem.gameObject.AddComponent<Image>();
            adminItem.gameObject.AddComponent<CanvasGroup>();
            B.UI<RawImage>("Thumb", adminItem.transform);
            B.Button("Btn_Delete", adminItem.gameObject, "x");
            var follower = Prefab("Admin_Item_Follower").AddComponent<RectTransform>();
            B.UI<RawImage>("Thumb", follower);
            var emptyItem = Prefab("Admin_Item_Empty").AddComponent<RectTransform>();
            // The TMP_Dropdown prefab becomes AdminItemUI's uiItemPrefab, and an Image is added to
            // its object.
            var itemDropdown = Prefab("Item_Dropdown").AddComponent<RectTransform>().gameObject.AddComponent<TMP_Dropdown>();
            itemDropdown.gameObject.AddComponent<Image>();
            var stores = new List<GameObject>();
            var boards = new List<GameObject>();
            // Each type adds one store prefab and one board prefab, so index 0 is Store_1 or
            // Board_1 and index 1 is type 2. ToArray keeps this order for ChargeStore.
            foreach (string type in new[] { "1", "2" })
            {
                stores.Add(StorePrefab("Store_" + type));
                boards.Add(BoardPrefab("Board_" + type));
            }

            // ---------------------------------------------------------------- the world and the player
            B.Obj("Store");
            // These two empty roots are found again by name through GameObject.Find when
            // ChargeStore's groups are set.
            B.Obj("Boards");
            var lighting = B.Obj("_Lighting");
            // _Lighting gets two lamps (Lamp_1 and Lamp_2), while each of the other two lighting
            // groups gets one. All three groups go to User_Settings.
            for (int i = 1; i <= 2; i++) B.Obj("Lamp_" + i, lighting).AddComponent<Light>();
            var lightingRp = B.Obj("_Lighting_With_RP");
            B.Obj("Lamp_RP", lightingRp).AddComponent<Light>();
            var lightingLocal = B.Obj("_Lighting_Local");
            B.Obj("Lamp_Local", lightingLocal).AddComponent<Light>();
            var volume = B.Obj("Global_Volume", (Transform)null, false);
            // The price tag container goes to Player_references as PriceTags_Container, next to
            // the PriceTag prefab.
            var tagsContainer = B.Obj("PriceTags_Container");

            var player = B.Obj("Player");
            // The Player tag, like the Basket, Cancel, Shelf and button tags below, must exist in
            // the project's tag list, because Unity throws on an undefined tag.
            player.tag = "Player";
            var characterSystem = B.Obj("CharacterSystem", player);
            // The Teleportation Area object is created inline and handed straight to
            // SystemDetection.
            characterSystem.AddComponent<SystemDetection>().TeleportationArea = B.Obj("Teleportation Area");
            var tools = B.Obj("Player_Tools", player);
            var rightHandle = B.Obj("Right_Basket_Handle", tools);
            var leftHandle = B.Obj("Left_Basket_Handle", tools);
            // The two tool zones get the Basket and Cancel tags, which is how their trigger
            // colliders can be told apart.
            var cloudBasket = Zone("Cloud_Basket", tools, "Basket");
            var cloudDelete = Zone("Cloud_Delete", tools, "Cancel");
            var shoppingCart = B.Obj("Shopping_Cart", player);
            var cartBase = B.Obj("Cart_Base", shoppingCart);
            // Cart_Base's BoxCollider goes to Customer_Control, while the separate Cart_Collisions
            // object goes to Basket_Items.
            cartBase.AddComponent<BoxCollider>();
            var cartCollisions = B.Obj("Cart_Collisions", shoppingCart);
            var tmpCart = B.Obj("tmpCart", player);
            var mirror = B.Obj("Mirror", player);

            // ---------------------------------------------------------------- the scripts
            var refs = Script<Player_references>();
            // Each pair gives a Player_references field name and its value. Cash_Reg and
            // EmptyRecycle are AudioSources created inline under the player. The three action
            // templates are set on this script at the end of Build, after the scripts whose
            // methods they call exist.
            Set(refs, ("CharacterSystem", characterSystem), ("Player_Tools", tools), ("Right_Basket_Handle", rightHandle),
                ("Left_Basket_Handle", leftHandle), ("Btn_Basket", btnBasket.gameObject), ("Mirror", mirror),
                ("Shopping_Cart", shoppingCart), ("PriceTags_Container", tagsContainer), ("PriceTag", priceTag),
                ("Cloud_Basket", cloudBasket), ("Cloud_Delete", cloudDelete), ("uiCanvas", canvas),
                ("Cash_Reg", B.Obj("Cash_Reg", player).AddComponent<AudioSource>()),
                ("EmptyRecycle", B.Obj("EmptyRecycle", player).AddComponent<AudioSource>()));

            // Customer_Control receives the player, the cart base, tmpCart, the global volume and
            // the user-name text.
            var customer = Script<Customer_Control>();
            Set(customer, ("_Player", player), ("Cart_Base", cartBase), ("tmpCart", tmpCart), ("Global_Volume", volume),
                ("txt_User_Name", userName));

            var basket = Script<Basket_Items>();
            // Tick, error and load are passed as their GameObjects, while store_logo and Thumb_Img
            // are passed as the Image and RawImage components themselves. The text pairs follow
            // the index order of infoTexts and cartTexts.
            Set(basket, ("Item_Info_Panel", info), ("Cart_Panel", cart), ("Cart_Panel_Cover", cover), ("Tick_Img", tick.gameObject),
                ("Error_Img", error.gameObject), ("Load_Img", load.gameObject), ("Cart_Collisions", cartCollisions),
                ("_Container", cartRows.gameObject), ("Img_Prefab", cartRow), ("Check_Out_btn", btnCheckOut),
                ("txt_Item_name", infoTexts[0]), ("txt_Desc", infoTexts[1]), ("txt_item_Price", infoTexts[2]),
                ("txt_item_Qty", infoTexts[3]), ("txt_Sub_Total", infoTexts[4]), ("txt_Item_name2", cartTexts[0]),
                ("txt_item_Price2", cartTexts[1]), ("txt_item_Qty2", cartTexts[2]), ("txt_Sub_Total2", cartTexts[3]),
                ("txt_All_Total", cartTexts[4]), ("store_name", cartTexts[5]), ("store_logo", storeLogo),
                ("Thumb_Img", thumb), ("Content_Rect", cartContent));
            // Basket_Updates is only created here; it gets no references.
            Script<Basket_Updates>();
            var sendOrder = Script<SendOrder>();
            // Input_Note is assigned directly rather than through Set.
            sendOrder.Input_Note = note;

            var addresses = Script<AddressManager>();
            Set(addresses, ("addressesDropdown", addressDropdowns[0]), ("citiesDropdown", addressDropdowns[1]),
                ("areasDropdown", addressDropdowns[2]), ("streetsDropdown", addressDropdowns[3]),
                ("Input_Building", building), ("Input_Floor", floor), ("tgl_NewAddress", tglNew), ("tgl_SavedAddress", tglSaved));

            var store = Script<ChargeStore>();
            // GameObject.Find only returns active objects and picks the first one with a matching
            // name. This relies on the Store and Boards roots created in the world section
            // existing and being active when this line runs.
            store.StoreGroup = GameObject.Find("Store").transform;
            store.boardsGroup = GameObject.Find("Boards").transform;
            store.StorePrefabs = stores.ToArray();
            store.boardPrefabs = boards.ToArray();
            // AssetsDownloader and StoreDataUploader are only created here; they get no
            // references.
            Script<AssetsDownloader>();
            Script<StoreDataUploader>();   // the admin's save and the log-out post the store's files through it

            // User_Settings receives its panels, lighting groups, tutorial parts and settings
            // controls here, and its light and quality toggles in the two loops that follow.
            var user = Script<User_Settings>();
            Set(user, ("Settings_Panel", settings), ("_Lighting", lighting), ("_Lighting_With_RP", lightingRp),
                ("_Lighting_Local", lightingLocal), ("Tutorial_Frame", tutorial), ("Btn_Logout", btnLogout),
                ("Btn_Settings", btnSettings), ("Btn_Close", btnClose), ("Img_Toggle", imgToggle),
                ("Tutorial_Img", tutorialImg), ("Tutorial_Img_VR", tutorialImgVr), ("renderScaleSlider", scale),
                ("txt_Render_Scale", settingsTexts[0]), ("txt_server_update", settingsTexts[1]),
                ("txt_Look_Dropdown", settingsTexts[2]), ("keyDropdown", keyDropdown));
            foreach (string name in lightToggles)
            {
                var t = Toggle(name, settings, name != "Light_W_Temp");   // as the scene's lights stand: on, lamps white
                // The listener is added after Toggle() has already set isOn, so giving the toggle
                // its starting value does not call Change_Settings. Every later change calls it.
                t.onValueChanged.AddListener(_ => user.Change_Settings());
                B.Set(user, name, t);
            }
            for (int i = 0; i < quality.Length; i++)
            {
                // Only i == 1 starts on, so Balanced is the default and exactly one toggle in the
                // group is on. Index 0 is stored as togglePerformant and index 2 as
                // toggleHighFidelity.
                var t = Toggle(quality[i], qualityGroup.gameObject, i == 1, qualityGroup);
                B.Set(user, new[] { "togglePerformant", "toggleBalanced", "toggleHighFidelity" }[i], t);
            }
            imgToggle.onValueChanged.AddListener(_ => user.Check_Tutorial_Img_State());
            // The tutorial's OK button only deactivates the frame; no script is called.
            btnCloseTutorial.onClick.AddListener(() => tutorial.SetActive(false));

            // SwitchCanvasMode receives the shared canvas, the panel cover and the settings
            // button.
            var canvasMode = Script<SwitchCanvasMode>();
            Set(canvasMode, ("uiCanvas", canvas), ("Panel_Cover", panelCover), ("BtnShowSettings", btnSettings));
            // GetPlatformType is only created here; it gets no references.
            Script<GetPlatformType>();
            Script<MemoryUsageDisplay>().memoryUsageText = memory;
            var category = Script<CategoryManager>();
            Set(category, ("categoryDropdown", categoryDropdowns[0]), ("subcategoryDropdown", categoryDropdowns[1]),
                ("subSubcategoryDropdown", categoryDropdowns[2]));

            // Admin_Control receives the no-thumbnail image, the player and the three admin texts.
            // Its VR_Admin_Selection is bound to the right controller's activate action at the end
            // of Build.
            var adminControl = Script<Admin_Control>();
            Set(adminControl, ("No_Thumb_Img", noThumb), ("_Player", player), ("txt_Board_Name", adminTexts[0]),
                ("txt_Shelf_Name", adminTexts[1]), ("txt_Shelf_Section_Num", adminTexts[2]));
            // AdminItemUI receives the three admin panels, the four item prefabs and the dropdowns
            // and previews of the add and change panels.
            var adminUi = Script<AdminItemUI>();
            Set(adminUi, ("Admin_Panel", admin), ("Add_Items_Panel", add), ("Change_Items_Panel", change),
                ("Container", container.gameObject), ("uiElementPrefab", adminItem.gameObject),
                ("uiElementPrefab_Follower", follower.gameObject), ("uiElementEmptyPrefab", emptyItem.gameObject),
                ("uiItemAddContainer", addContainer.gameObject), ("Follower_Parent", followers.gameObject),
                ("Type_Dropdown", typeDropdown), ("uiItemPrefab", itemDropdown), ("Ch_Type_Dropdown", chTypeDropdown),
                ("Ch_Item_Dropdown", chItemDropdown), ("Content_Rect", adminContent), ("dropdown_Rect", addContainer),
                ("Preview_Img", preview), ("Preview_Img2", preview2));

            // the inspector's wiring of the buttons to the project's methods
            btnBasket.onClick.AddListener(customer.Showing_shoppingCart_Panel);
            // The close button calls the same Customer_Control method as the basket button, and so
            // does the left controller's primary action.
            btnCloseCart.onClick.AddListener(customer.Showing_shoppingCart_Panel);
            btnAdd.onClick.AddListener(basket.Btn_Add);
            btnMin.onClick.AddListener(basket.Btn_Min);
            btnAddToCart.onClick.AddListener(basket.Add_To_Cart);
            btnCancel.onClick.AddListener(customer.Cancel_Selecting_Item);
            btnCheckOut.onClick.AddListener(sendOrder.Check_Out_Order);
            btnShowAdd.onClick.AddListener(adminUi.Show_Add_New_Items_Panel);
            btnSave.onClick.AddListener(adminUi.Update_Data_Locally);
            btnAddDropdown.onClick.AddListener(adminUi.Add_items_DropDown_Btn);
            btnApplyAdd.onClick.AddListener(adminUi.Update_admin_panel_items);
            // The selected index is ignored; Preview_Item is called on every change to the item
            // dropdown.
            chItemDropdown.onValueChanged.AddListener(_ => adminUi.Preview_Item());
            btnApplyChange.onClick.AddListener(adminUi.Apply_Item_Changes);

            // the joystick of touch devices turns the view
            var look = B.Obj("Joystick_Look");
            // The Joystick sits on the canvas, while JoystickCameraLooking is on a separate root
            // object that holds a reference to it.
            var joystick = B.Obj("Joystick", ui).AddComponent<Joystick>();
            look.AddComponent<JoystickCameraLooking>().joystick = joystick;

            // the XR rig's interaction manager and the button templates Player_references copies onto the controllers
            // (their actions also bound to keys, as for the XR device simulator: T trigger, G grip, Y primary, M menu)
            B.Obj("XR Interaction Manager").AddComponent<XRInteractionManager>();
            // Each tuple is (action name, keyboard key, press handler, release handler). For
            // example, Right Select becomes a button action bound to <Keyboard>/t that calls
            // VR_Select_Item on press and VR_Release_Item on release; the other entries have no
            // release handler.
            Set(refs, ("Right_Actions", Actions("Right_Actions", ("Right Select", "t", customer.VR_Select_Item, customer.VR_Release_Item),
                    ("Right Activate", "g", adminControl.VR_Admin_Selection, null))),
                ("Left_Actions", Actions("Left_Actions", ("Left Primary", "y", customer.Showing_shoppingCart_Panel, null))),
                ("XROrigin_Actions", Actions("XROrigin_Actions", ("Menu", "m", user.Show_Settings, null))));
        }

        // ---------------------------------------------------------------- helpers

        static T Script<T>() where T : Component => B.Obj(typeof(T).Name).AddComponent<T>();

        /// <summary>A prefab: an asset of the project, not an object of the scene (its children are built under it after).</summary>
        static GameObject Prefab(string name) => UnityEngine.StandIn.Player.Prefab(new GameObject(name));

        /// <summary>An OnButtonPress template: per input action, what its press and release call.</summary>
        static GameObject Actions(string name, params (string action, string key, UnityAction press, UnityAction release)[] entries)
        {
            // The OnButtonPress component collects one InputActionWithEvents per entry, in the
            // order the entries are given.
            var go = B.Obj(name);
            var buttons = go.AddComponent<OnButtonPress>();
            foreach (var (action, key, press, release) in entries)
            {
                // Each entry gets a new Button-type InputAction with a single keyboard binding,
                // for example ("Menu", "m") gives <Keyboard>/m. It is wrapped in an
                // InputActionReference created at runtime.
                var e = new InputActionWithEvents { action = InputActionReference.Create(new InputAction(action, InputActionType.Button, "<Keyboard>/" + key)) };
                e.OnPress.AddListener(press);
                // A null release handler means OnRelease gets no listener.
                if (release != null) e.OnRelease.AddListener(release);
                buttons.actionEvents.Add(e);
            }
            return go;
        }

        static void Set(object target, params (string field, object value)[] fields)
        {
            // Each pair is handed on in order, so when a field name repeats, the later value is
            // applied after the earlier one.
            foreach (var (field, value) in fields) B.Set(target, field, value);
        }

        /// <summary>
        /// Array.ConvertAll keeps the order of the names, so callers can rely on fixed indices into
        /// the returned array.
        /// </summary>
        static Text[] Texts(GameObject parent, params string[] names) => Array.ConvertAll(names, n => B.Text(n, parent));

        static Dropdown[] Dropdowns(GameObject parent, params string[] names) => Array.ConvertAll(names, n => B.UI<Dropdown>(n, parent));

        static Toggle Toggle(string name, GameObject parent, bool on, ToggleGroup group = null)
        {
            var t = B.UI<Toggle>(name, parent);
            // isOn is set before the group is assigned and before any caller adds listeners, so
            // the starting value fires no handlers from this file.
            t.isOn = on;
            t.group = group;
            // The label shows the toggle's object name as its text.
            B.Text("Label", t.gameObject, name);
            return t;
        }

        /// <summary>A TMP dropdown with its search field as child 2 and the ItemSearch on it.</summary>
        static TMP_Dropdown SearchDropdown(string name, GameObject parent)
        {
            // An Image is added to the dropdown's own object, and its children are created as
            // Label, Arrow and then Search.
            var d = B.UI<TMP_Dropdown>(name, parent);
            d.gameObject.AddComponent<Image>();
            B.UI<TextMeshProUGUI>("Label", d.transform);
            B.UI<Image>("Arrow", d.transform);
            // Creating the Search field third is what makes it child index 2, so inserting a child
            // before it would change that index.
            B.UI<TMP_InputField>("Search", d.transform);
            // ItemSearch is added after the search field already exists.
            d.gameObject.AddComponent<ItemSearch>();
            return d;
        }

        /// <summary>A trigger zone of the player's tools (shown while an item is held in XR).</summary>
        static GameObject Zone(string name, GameObject parent, string tag)
        {
            // The zone gets a trigger BoxCollider, so objects pass through it and raise trigger
            // events instead of colliding.
            var z = B.Obj(name, parent, false);
            z.tag = tag;
            z.AddComponent<BoxCollider>().isTrigger = true;
            return z;
        }

        /// <summary>The cart row: 0 price, 1 quantity, 2 subtotal, 3 name, 4 thumbnail, 5 +, 6 − (its child 1 delete),
        /// 7 currency, 8 code, 9 discount, 10 stock.</summary>
        static GameObject CartRow()
        {
            // Children are created in the same order as the indices in the summary: four texts (0
            // to 3), then Thumb with the Img inside it (4), then the plus and minus buttons (5 and
            // 6), then four more texts (7 to 10). Adding a child earlier in this sequence shifts
            // every later index.
            var row = Prefab("Img_Prefab");
            row.AddComponent<RectTransform>();
            row.AddComponent<Button>();
            row.AddComponent<Image>();
            Texts(row, "Price", "Qty", "Sub_Total", "Name");
            B.UI<RawImage>("Img", B.UI<RectTransform>("Thumb", row));
            B.Button("Btn_Add", row, "+").tag = "Btn_Add";
            var min = B.Button("Btn_Min", row, "-");
            min.tag = "Btn_Min";
            // The delete button is created as a child of the minus button, not of the row.
            B.Button("Btn_Delete_Item", min.gameObject, "x").tag = "Delete_Item";
            Texts(row, "Currency", "Code", "Discount", "Stock");
            return row;
        }

        /// <summary>The store's building: floor and the entrance doors.</summary>
        static GameObject StorePrefab(string name)
        {
            var store = Prefab(name);
            // The floor gets a solid BoxCollider, while the doors get a trigger collider.
            B.Obj("Floor", store).AddComponent<BoxCollider>();
            var doors = B.Obj("Doors", store);
            doors.AddComponent<BoxCollider>().isTrigger = true;
            // Open_Doors is placed on the same object as the doors' trigger and receives the left
            // and right door objects, which are its children.
            var open = doors.AddComponent<Open_Doors>();
            open.Left_Door = B.Obj("Left_Door", doors);
            open.Right_Door = B.Obj("Right_Door", doors);
            return store;
        }

        /// <summary>A board (ChargeBoard, off until ChargeStore fills it) with its shelves two levels below it:
        /// each a ChargeShelf (off until the board turns it on) with its own size, a BoxCollider tagged Shelf
        /// and the admin's Selection_Cube.</summary>
        static GameObject BoardPrefab(string name)
        {
            var board = Prefab(name);
            var charge = board.AddComponent<ChargeBoard>();
            // The ChargeBoard component starts disabled, and each ChargeShelf below is disabled
            // the same way.
            charge.enabled = false;
            var shelvesRoot = B.Obj("Shelves", board);
            // The array has room for four shelves, and the loop fills every slot in index order.
            charge.shelves = new ChargeShelf[4];
            for (int i = 0; i < charge.shelves.Length; i++)
            {
                var shelf = B.Obj("Shelf_" + (i + 1), shelvesRoot);
                shelf.tag = "Shelf";
                // Each shelf is 0.45 units above the previous one, starting at 0.1. Shelf_1 sits
                // at 0.1, Shelf_2 at 0.55, Shelf_3 at 1.0 and Shelf_4 at 1.45.
                shelf.transform.localPosition = new Vector3(0, 0.1f + 0.45f * i, 0);
                shelf.AddComponent<BoxCollider>();
                var cube = shelf.AddComponent<Selection_Cube>();
                // The Selection child is created under the shelf and set as the Selection_Cube's
                // childObject.
                cube.childObject = B.Obj("Selection", shelf, false).transform;
                var s = shelf.AddComponent<ChargeShelf>();
                s.enabled = false;
                // The shelf names count from 1 but demoShelfNumber counts from 0, so Shelf_1 has
                // demoShelfNumber 0.
                s.demoShelfNumber = i;
                // The width, height and depth are stored as strings (1.8, 0.4 and 0.5), and every
                // shelf gets the same values.
                s.theShelf = new Shelf { w = "1.8", h = "0.4", d = "0.5" };
                charge.shelves[i] = s;
            }
            return board;
        }
    }
}
