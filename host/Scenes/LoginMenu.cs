// The LoginMenu scene, as Unity's scene file holds it: the start-up managers, the sign-in, register and
// activation frames, the store and avatar pickers, the account panel (details, addresses, password,
// orders), the prefabs whose children the code indexes, the event system, the cameras and the XR rig.
using System;
using StoreManeger;
using TMPro;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.XR.Interaction.Toolkit.UI;
using B = Host.Build;

namespace Host
{
    /// <summary>
    /// Builds every object of the login scene and assigns each script's references in code, in
    /// place of inspector wiring.
    /// </summary>
    public static class LoginMenuScene
    {
        /// <summary>
        /// Reads only Server from the options.
        /// </summary>
        public static void Build(Options o)
        {
            // Scripts wake in creation order: the paths first, then the stores holder that the others read.
            var dir = B.Obj("StoreDirectory").AddComponent<StoreDirectory>();
            // Both the site domain and the API domain point at the same server URL.
            dir.domain = o.Server;
            dir.API_domain = o.Server;
            var data = B.Obj("StoreData").AddComponent<StoreData>();
            var progress = B.Obj("TrackProgress").AddComponent<TrackProgress>();
            // Each of these scripts gets its own root object named after its type, so a command
            // can reach it by that name.
            foreach (Type t in new[] { typeof(GetUsersData), typeof(StoreData_Fetcher), typeof(JSONComparer),
                typeof(VersionChecker), typeof(BasketManager), typeof(Basket_Updates), typeof(FetchOrders), typeof(AssetsDownloader), typeof(GetPlatformType) })
                B.Obj(t.Name).AddComponent(t);
            var avatars = B.Obj("AvatarDownloader").AddComponent<AvatarDownloader>();
            var login = B.Obj("Login").AddComponent<Login>();
            var menu = B.Obj("MainMenuUI").AddComponent<MainMenuUI>();
            var account = B.Obj("UserAccountManager").AddComponent<UserAccountManager>();
            var mode = B.Obj("SwitchLoginCanvasMode").AddComponent<SwitchLoginCanvasMode>();

            // One EventSystem carries both input modules, so the desktop and the XR pointers share
            // it.
            var events = B.Obj("EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<InputSystemUIInputModule>();
            events.AddComponent<XRUIInputModule>();
            var mainCamera = B.Obj("Main Camera").AddComponent<Camera>();
            // The tag is what lets Camera.main find this camera.
            mainCamera.tag = "MainCamera";
            var xrTools = B.Obj("XRTools");
            // This builds the chain XRTools/XR Origin/Camera Offset/XR Main Camera.
            var origin = B.Obj("XR Origin", xrTools).AddComponent<XROrigin>();
            var xrCamera = B.Obj("XR Main Camera", B.Obj("Camera Offset", origin.gameObject)).AddComponent<Camera>();
            // Each controller sits under the origin and carries an ActionBasedController and an
            // XRRayInteractor.
            GameObject controller(string name)
            {
                var c = B.Obj(name, origin.gameObject);
                c.AddComponent<ActionBasedController>();
                c.AddComponent<XRRayInteractor>();
                return c;
            }
            // Login holds both controller objects.
            login.L_Controller = controller("Left Controller");
            login.R_Controller = controller("Right Controller");

            // The canvas is a root with a CanvasScaler, and every panel below hangs from it.
            var canvas = B.UI<Canvas>("Canvas", (Transform)null);
            canvas.gameObject.AddComponent<CanvasScaler>();
            GameObject root = canvas.gameObject;
            // A panel is a bare RectTransform object, optionally inactive.
            GameObject panel(string name, GameObject parent, bool active = true) => B.UI<RectTransform>(name, parent, active).gameObject;
            TMP_InputField input(string name, GameObject parent) => B.UI<TMP_InputField>(name, parent);
            Image image(string name, GameObject parent, bool active = true) => B.UI<Image>(name, parent, active);
            // The inspector's wiring (persistent listeners: they outlive RemoveAllListeners, as in Unity).
            void wire(UnityEventBase e, UnityEngine.Object target, string method, object arg = null) => Player.AddPersistentListener(e, target, method, arg);
            // A button that hides some objects and shows one (or none).
            Button nav(string name, GameObject parent, string label, GameObject show, params GameObject[] hide)
            {
                // The hide listeners are added before the show listener. If an object were both
                // hidden and shown, the show, coming last, would win.
                var b = B.Button(name, parent, label);
                foreach (var h in hide) wire(b.onClick, h, "SetActive", false);
                if (show != null) wire(b.onClick, show, "SetActive", true);
                return b;
            }

            // ---- desktop background, loading cover
            mode.uiCanvas = canvas;
            // SwitchLoginCanvasMode gets the background, both cameras, the event system and the XR
            // tools.
            mode.Login_Background = image("Login_Background", root).gameObject;
            mode.xrMainCamera = xrCamera;
            mode.mainCamera = mainCamera;
            mode.eventSystem = events;
            mode.XRTools = xrTools;
            // The load cover starts active, with its status text and progress bar.
            var loadUI = panel("StoreData_Load_UI", root);
            menu.StoreData_Load_UI = loadUI;
            menu.txt_Loading_Status = B.Text("txt_Loading_Status", loadUI);
            progress.progressBar = B.UI<Slider>("ProgressBar", loadUI);

            // ---- sign in, register, activate
            var loginPanel = login.Login_Panel = panel("Login_Panel", root);
            // The sign-in frame starts active, while the register, second register and activation
            // frames start hidden.
            var loginFrame = login.Login_frame = panel("Login_frame", loginPanel);
            var register = login.Register_Frame = panel("Register_Frame", loginPanel, false);
            var register2 = login.Register_Frame2 = panel("Register_Frame2", loginPanel, false);
            var activation = login.Activation_Frame = panel("Activation_Frame", loginPanel, false);
            login.Input_User = input("Input_User", loginFrame);
            login.Input_Password = input("Input_Password", loginFrame);
            login.tgl_Remember = B.UI<Toggle>("tgl_Remember", loginFrame);
            // "Remember me" starts checked.
            login.tgl_Remember.isOn = true;
            login.Btn_Login = B.Button("Btn_Login", loginFrame, "Login");
            // Sign up hides the sign-in frame and shows the first register frame. The button is
            // not stored on Login.
            nav("Btn_SignUp", loginFrame, "Sign up", register, loginFrame);
            // Login's input list holds only the user name and password fields.
            login.inputFields = new() { login.Input_User, login.Input_Password };

            login.Input_New_User = input("Input_New_User", register);
            login.Input_New_Password = input("Input_New_Password", register);
            login.Input_Phone = input("Input_Phone", register);
            login.Input_email = input("Input_email", register);
            // Next moves from the first register frame to the second, and Back returns to sign-in.
            nav("Btn_Next", register, "Next", register2, register);
            nav("Btn_Back", register, "Back", loginFrame, register);
            login.Input_Address = input("Input_Address", register2);
            login.Input_City = input("Input_City", register2);
            login.dropdown_Country = B.UI<TMP_Dropdown>("dropdown_Country", register2);
            login.Btn_Register = B.Button("Btn_Register", register2, "Register");
            // This back button is stored on Login as well as wired to switch frames.
            login.Btn_Register_Back = nav("Btn_Register_Back", register2, "Back", loginFrame, register2);
            login.Img_Register_load = image("Img_Register_load", register2, false).gameObject;

            login.Input_OTP = input("Input_OTP", activation);
            login.Btn_Activate = B.Button("Btn_Activate", activation, "Activate");
            login.Btn_ResendCode = B.Button("Btn_ResendCode", activation, "Resend Code");
            // Resend starts disabled, with its timer text at "01:00".
            login.Btn_ResendCode.interactable = false;
            login.txt_ResendTimer = B.Text("txt_ResendTimer", activation, "01:00");
            login.Img_Activation_load = image("Img_Activation_load", activation, false).gameObject;
            nav("Btn_Activation_Back", activation, "Back", loginFrame, activation);

            var loading = login.Img_Load = image("Img_Load", loginPanel, false).gameObject;
            login.progressBar = B.UI<Slider>("progressBar", loading);
            login.progressText = B.Text("progressText", loading);
            // Each click on Login shows the loading image, whatever Login itself does on the
            // click.
            wire(login.Btn_Login.onClick, loading, "SetActive", true);
            login.txt_Status = B.Text("txt_Status", loginPanel);
            login.Btn_OpenWebGL = B.Button("Btn_OpenWebGL", loginPanel, "Open WebGL");
            // The WebGL button and the quit button call Login's methods by name.
            wire(login.Btn_OpenWebGL.onClick, login, "OpenWEBGL");
            var quit = B.Button("Btn_Quit", loginPanel, "Quit");
            wire(quit.onClick, login, "Quit_App");
            // The mode switcher gets the quit button's object, not the Button component.
            mode.Btn_Quit = quit.gameObject;

            var tutorial = login.Login_Instructions = panel("Login_Instructions", root, false);
            login.tgl_NeverShow = B.UI<Toggle>("tgl_NeverShow", tutorial);
            // "Never show" starts unchecked. Each change of its value calls Save_Tutorial_Info.
            login.tgl_NeverShow.isOn = false;
            wire(login.tgl_NeverShow.onValueChanged, login, "Save_Tutorial_Info");
            // Close only hides the instructions and shows nothing.
            nav("Btn_CloseInstructions", tutorial, "Close", null, tutorial);

            // ---- stores, avatars, start shopping
            var storeFrame = login.Store_Frame = panel("Store_Frame", root, false);
            // The store frame starts hidden. It holds the user name text and the stores list that
            // StoreData fills.
            login.txt_Username = B.Text("txt_Username", storeFrame);
            var stores = panel("Stores_Container", storeFrame);
            data.stores_Container = stores;
            // StoreData gets the container both as an object and as its RectTransform.
            data.Content_Rect = stores.GetComponent<RectTransform>();
            data.Store_Preview = image("Store_Preview", storeFrame);
            data.Store_Name_Preview = B.Text("Store_Name_Preview", storeFrame);
            // The avatar chooser and the start button are awake from the start (behind the login panel):
            // the default avatar's download writes its progress on both.
            var avatarFrame = panel("Avatar_Frame", root);
            // Index 1 among the canvas children puts the avatar frame after Login_Background and
            // before StoreData_Load_UI, Login_Panel, Login_Instructions and Store_Frame. As an
            // earlier sibling, it is drawn under them.
            avatarFrame.transform.SetSiblingIndex(1);
            Player.LeaveEmpty(avatars, "loadedAvatar");   // None until an avatar bundle is loaded
            avatars.char_Container = panel("Char_Container", avatarFrame);
            avatars.char_ContainerCover = panel("Char_ContainerCover", avatarFrame, false);
            avatars.Char_Preview = image("Char_Preview", avatarFrame);
            avatars.Char_Name_Preview = B.Text("Char_Name_Preview", avatarFrame);
            avatars.downloadAvatar_Btn = B.Button("downloadAvatar_Btn", avatarFrame, "Download Avatar");
            // Download Avatar starts disabled and calls Download_Avatar when clicked.
            avatars.downloadAvatar_Btn.interactable = false;
            wire(avatars.downloadAvatar_Btn.onClick, avatars, "Download_Avatar");
            login.Btn_Start_Shopping = B.Button("Btn_Start_Shopping", avatarFrame, "Start Shopping");
            // Start Shopping starts disabled.
            login.Btn_Start_Shopping.interactable = false;
            var shopping = login.Img_Load_Shopping = image("Img_Load_Shopping", avatarFrame, false).gameObject;
            // Start Shopping's listeners are added in order: first the loading image is shown,
            // then Select_Store is called.
            wire(login.Btn_Start_Shopping.onClick, shopping, "SetActive", true);
            wire(login.Btn_Start_Shopping.onClick, login, "Select_Store");
            login.progressBarShopping = B.UI<Slider>("progressBarShopping", shopping);
            login.progressTextShopping = B.Text("progressTextShopping", shopping);
            // Log out sits in the store frame, and only Login holds it.
            login.Btn_LogOut = B.Button("Btn_LogOut", storeFrame, "Log out");

            // ---- account: details and password, addresses, orders
            var acc = panel("Account", storeFrame);
            // Only the details tab starts active.
            var detailsTab = panel("AccountTab", acc);
            var addressesTab = panel("AddressesTab", acc, false);
            var ordersTab = account.OrdersTab = panel("OrdersTab", acc, false);
            // Each tab button shows its own tab and hides the other two. B.Set reaches a field by
            // name on the class or a base class, public or not.
            B.Set(account, "accountDetailsBtn", nav("accountDetailsBtn", acc, "Account Details", detailsTab, addressesTab, ordersTab));
            B.Set(account, "myAddressesBtn", nav("myAddressesBtn", acc, "My Addresses", addressesTab, detailsTab, ordersTab));
            account.myOrdersBtn = nav("myOrdersBtn", acc, "My Orders", ordersTab, detailsTab, addressesTab);
            // Each text object is named after the field it fills.
            foreach (string f in new[] { "txtUsername", "txtPhone", "txtEmail" }) B.Set(account, f, B.Text(f, detailsTab));
            B.Set(account, "Input_ShowPassword", input("Input_ShowPassword", detailsTab));
            var passPanel = account.uChangePassPanel = panel("uChangePassPanel", detailsTab, false);
            // Change Password only shows the password panel and hides nothing.
            nav("Btn_ChangePassword", detailsTab, "Change Password", passPanel);
            account.uInput_NewPass = input("uInput_NewPass", passPanel);
            account.uInput_ConfirmPass = input("uInput_ConfirmPass", passPanel);
            account.uChangePassBtn = B.Button("uChangePassBtn", passPanel, "Change");
            // The status text starts as "Type new password".
            account.txtPassStatus = B.Text("txtPassStatus", passPanel, "Type new password");

            account.addressesDropdown = B.UI<Dropdown>("addressesDropdown", addressesTab);
            // These three dropdowns are named after their fields and sit directly on the addresses
            // tab, apart from the new-address panel's own dropdowns.
            foreach (string f in new[] { "uCitiesDropdown", "uAreasDropdown", "uStreetsDropdown" }) B.Set(account, f, B.UI<Dropdown>(f, addressesTab));
            account.uInput_Building = input("uInput_Building", addressesTab);
            account.uInput_Floor = input("uInput_Floor", addressesTab);
            var newAddress = panel("NewAddressPanel", addressesTab, false);
            // Both buttons are named after their fields; only the labels differ.
            foreach (string f in new[] { "applyChangesBtn", "deleteAddressBtn" }) B.Set(account, f, B.Button(f, addressesTab, f == "applyChangesBtn" ? "Apply Changes" : "Delete"));
            // New Address shows the hidden panel, and its Close button below hides it again.
            B.Set(account, "showNewAddressPanelBtn", nav("showNewAddressPanelBtn", addressesTab, "New Address", newAddress));
            account.citiesDropdown = B.UI<Dropdown>("citiesDropdown", newAddress);
            account.areasDropdown = B.UI<Dropdown>("areasDropdown", newAddress);
            account.streetsDropdown = B.UI<Dropdown>("streetsDropdown", newAddress);
            account.Input_Building = input("Input_Building", newAddress);
            account.Input_Floor = input("Input_Floor", newAddress);
            B.Set(account, "addNewAddressBtn", B.Button("addNewAddressBtn", newAddress, "Add"));
            B.Set(account, "closeNewAddressPanelBtn", nav("closeNewAddressPanelBtn", newAddress, "Close", null, newAddress));

            var orders = account.OrdersContainer = panel("OrdersContainer", ordersTab);
            // The orders list and, below, the order items list are each given as an object and as
            // its RectTransform.
            account.rectOrder = orders.GetComponent<RectTransform>();
            var details = account.Order_Details_Panel = panel("Order_Details_Panel", ordersTab, false);
            account.txtPrice = B.Text("txtPrice", details);
            account.txtDiscount = B.Text("txtDiscount", details);
            account.txtTax = B.Text("txtTax", details);
            account.txtDelivCost = B.Text("txtDelivCost", details);
            account.txtOrderTime = B.Text("txtOrderTime", details);
            account.txtTotal = B.Text("txtTotal", details);
            account.txtStatus = B.Text("txtStatus", details);
            var items = account.OrderItemsContainer = panel("OrderItemsContainer", details);
            account.rectOrderItem = items.GetComponent<RectTransform>();
            // Close only hides the details panel.
            nav("Btn_CloseDetails", details, "Close", null, details);
            // The account cover starts hidden, with a "Please wait ..." text child.
            account.Frame_Cover = panel("Frame_Cover", acc, false);
            B.Text("Text", account.Frame_Cover, "Please wait ...");

            // ---- prefabs (assets: only their copies wake)
            var storeBtn = data.store_Btn = B.Button("Store_Btn", null).gameObject;   // 0 name
            // Children are created in the numbered order, and index 0 is the label Text that
            // Build.Button adds first. Adding or reordering children shifts the indices the code
            // reads.
            image("Logo", storeBtn);                                                      // 1 logo
            B.Text("Id", storeBtn);                                                       // 2 id
            B.Text("Type", storeBtn);                                                     // 3 type
            // The avatar button follows the same child layout: label at 0, then Thumb, Index and
            // Tick.
            var charBtn = avatars.char_Btn = B.Button("Char_Btn", null).gameObject;   // 0 name
            image("Thumb", charBtn);                                                      // 1 thumbnail
            B.Text("Index", charBtn);                                                     // 2 index
            image("Tick", charBtn);                                                       // 3 downloaded tick
            // The order row is a button whose OrderUI gets three texts after the label child.
            var row = B.Button("Order_Row", null);
            var orderUI = row.gameObject.AddComponent<OrderUI>();
            orderUI.orderIdText = B.Text("txt_OrderId", row.gameObject);
            orderUI.createTimeText = B.Text("txt_Time", row.gameObject);
            orderUI.statusText = B.Text("txt_Status", row.gameObject);
            account.OrdersPrefab = row.gameObject;
            // The order item is a bare root panel with three texts and a RawImage thumbnail.
            var item = account.OrderItemPrefab = panel("Order_Item", null);
            foreach (string t in new[] { "txt_Name", "txt_Qty", "txt_Price" }) B.Text(t, item);
            B.UI<RawImage>("Thumb", item);
            // All four prefabs were created as roots with a null parent before being registered.
            foreach (var prefab in new[] { storeBtn, charBtn, row.gameObject, item }) Player.Prefab(prefab);
        }
    }
}
