/*
 * Drives the Supermarket scene end to end through a Session that replays text commands (type,
 * click, point, mouse, key, touch, choose, drag, trigger, wait) and reads JSON files the player
 * and a file-backed server write. Shop and Admin sign in and reach the store, then both hand off
 * to Built, which blocks until the boards exist. Tests then inspect scene state through static
 * `ins` singletons and GameObject paths resolved by Host.Commands. Calling s.Start() and then
 * Shop(s: s) re-enters with the same data folders, which checks that baskets, shelves and settings
 * saved in one run come back in the next. Each test holds its Session in a `using`, so it is
 * disposed when the test ends.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StoreManeger;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The Supermarket scene (issues 8, 9, 11): entered the real way, from the LoginMenu's "Start Shopping",
    /// the ItemsEditor's "Go to store", or an XR admin's sign-in.</summary>
    public class SupermarketTests
    {
        /// <summary>
        /// Hierarchy paths under the first board's clone, used as targets for point, Active and
        /// Text.
        /// </summary>
        const string Shelf1 = "Board_1(Clone)/Shelves/Shelf_1", Shelf2 = "Board_1(Clone)/Shelves/Shelf_2";
        /// <summary>
        /// Shelf 1 holds C001 and C002 and shelf 2 holds C003, matching the section names asserted
        /// in TheStoreIsBuiltFromItsBoards.
        /// </summary>
        const string Coffee = Shelf1 + "/C001-Group", Milk = Shelf1 + "/C002-Group", Flakes = Shelf2 + "/C003-Group";

        // ---------------------------------------------------------------- entering

        static void Run(Session s, params string[] commands) { foreach (var c in commands) s.Run(c); }
        /// <summary>
        /// Only fills the fields and presses Btn_Login; each caller waits for whatever scene or
        /// buttons should follow.
        /// </summary>
        static void SignIn(Session s, string user, string pass) => Run(s, "type Input_User " + user, "type Input_Password " + pass, "click Btn_Login");

        /// <summary>The customer signs in, chooses the store (button index) and starts shopping.</summary>
        static Session Shop(bool xr = false, string platform = "WindowsPlayer", Session s = null)
        {
            // Passing an existing session lets a test re-enter after s.Start() while keeping the
            // player and server data it has already written.
            s ??= new Session(xr, platform);
            SignIn(s, "customer", "1234");
            // Store buttons appear only after the store list arrives, so clicking index 0 before
            // this wait could hit a missing button.
            Assert.True(s.Until(() => StoreData.ins.storeButton.Length > 0 && StoreData.ins.storeButton[0] != null), "no store buttons");
            s.Run("click StoreData.storeButton.0");
            // Choosing button 0 must select store id 1 and enable Btn_Start_Shopping, so the next
            // click does not land on a disabled button.
            Assert.True(s.Until(() => StoreData.ins.selected_store_id == 1 && Login.ins.Btn_Start_Shopping.interactable), "store not chosen");
            s.Run("click Btn_Start_Shopping");
            return Built(s);
        }

        /// <summary>The store's admin signs in and goes to the store (desktop: through the ItemsEditor).</summary>
        static Session Admin(bool xr = false)
        {
            var s = new Session(xr);
            SignIn(s, "admin1", "admin");
            // A desktop admin lands in ItemsEditor and has to press BtnGotoStore; an XR admin is
            // expected to reach Supermarket directly, and Built checks that.
            if (!xr)
            {
                // The button must both exist and be interactable before it is clicked.
                Assert.True(s.Until(() => SceneManager.GetActiveScene().name == "ItemsEditor" && GameObject.Find("BtnGotoStore") != null && GameObject.Find("BtnGotoStore").GetComponent<Button>().interactable), "no ItemsEditor");
                s.Run("click BtnGotoStore");
            }
            return Built(s);
        }

        static Session Built(Session s)
        {
            // Waits with a limit of 60 for the scene, the character system and every board. A
            // board counts as built once its id is above 0 and its component is disabled.
            Assert.True(s.Until(() => SceneManager.GetActiveScene().name == "Supermarket" && Player_references.ins && Player_references.ins.is_Char_System_Created
                && Store().boards.Length > 0 && Store().boards.All(b => b && b.theBoard.id > 0 && !b.enabled), 60),
                "the store was not built");
            return s;
        }

        /// <summary>
        /// Looks the ChargeStore up again on each call, so the result follows the scene currently
        /// loaded after a restart.
        /// </summary>
        static ChargeStore Store() => Object.FindObjectOfType<ChargeStore>();
        static string Text(string target) => Host.Commands.TextOf(Host.Commands.Target(target));
        static bool Active(string target) => Host.Commands.Target(target).activeInHierarchy;
        static string[] Options(string dropdown) => Host.Commands.Target(dropdown).GetComponent<Dropdown>().options.Select(o => o.text).ToArray();
        static string[] Children(GameObject g) => Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).name).ToArray();
        /// <summary>
        /// This is the player's local cache under vr_store_res. Served, below, reads the server's
        /// files, so a test can compare the two sides.
        /// </summary>
        static string Read(Session s, string file) => File.ReadAllText(Path.Combine(s.PlayerData, "vr_store_res", file));
        static string Served(Session s, string file) => File.ReadAllText(Path.Combine(s.ServerData, file));
        /// <summary>
        /// Lists the item-group names of board 0's chosen shelf, in section order, which is the
        /// order the shelf shows its items.
        /// </summary>
        static string[] Groups(int shelf = 0) => Store().boards[0].shelves[shelf].shelfSections.Select(x => x.ItemsGroup.name).ToArray();

        static void Pick(Session s, string item, bool add = true)
        {
            // Aims at the item and sends button 0 with a count of 2, the double click that opens
            // the item panel.
            Run(s, "point " + item, "mouse 0 2");
            // Fails with the item's name if the panel did not open, before any add is attempted.
            Assert.True(Basket_Items.ins.Show_Items_Panel, "no item panel for " + item);
            if (add) s.Run("click Btn_Add_To_Cart");
        }

        /// <summary>The items into the cart, then the cart panel (Space).</summary>
        static void Cart(Session s, params string[] items)
        {
            foreach (var i in items) Pick(s, i);
            // Space toggles the cart panel; TheCartPanelChangesRowsTotalsAndTheSavedBasket closes
            // it again the same way.
            s.Run("key Space");
        }

        /// <summary>
        /// Takes the newest row of a server table; the cast fails if that row is not a JSON object.
        /// </summary>
        static JObject Last(Session s, string table) => (JObject)JArray.Parse(Served(s, table)).Last;

        // ---------------------------------------------------------------- issue 8: the customer

        [Fact]
        public void TheStoreIsBuiltFromItsBoards()
        {
            using var s = Shop();
            var store = Store();
            Assert.Equal("Store_1(Clone)", store.StoreGroup.GetChild(0).name);
            // Two boards are cloned; the position and rotation checks below show that each board's
            // stored transform is applied.
            Assert.Equal(new[] { "Board_1(Clone)", "Board_2(Clone)" }, store.boards.Select(b => b.name));
            Assert.Equal(new Vector3(-2, 0, 3), store.boards[0].transform.position);
            Assert.Equal(270f, store.boards[1].transform.eulerAngles.y, 3);
            var sections = store.boards[0].shelves[0].shelfSections;
            Assert.Equal(new[] { "C001-Group", "C002-Group" }, sections.Select(x => x.ItemsGroup.name));
            Assert.Equal(0.9f, sections[1].ItemsGroup.transform.localPosition.x, 3);
            Assert.Equal("1.20", Text("PriceTags_Container/PriceTag-C002/Canvas/Price"));
            // Eight price tags in all for the built store; SavingAShelfStoresItAndRefillsIt relies
            // on this count not growing after a save.
            Assert.Equal(8, GameObject.Find("PriceTags_Container").transform.childCount);
            Assert.True(File.Exists(Path.Combine(s.PlayerData, "vr_store_res/assetbundles/C001.bundle")));
            Assert.True(File.Exists(Path.Combine(s.PlayerData, "vr_store_res/assetbundlesimg/C003.png")));
            // On the desktop player the basket button shows and the mirror is hidden;
            // OnAndroidAPinchScalesThePreview asserts the opposite.
            Assert.True(Active("Btn_Basket") && !Active("Mirror"));
            Assert.StartsWith("Brian", NexusCharacterSystem.SystemDetection.Instance.Avatar.name);
            // The avatar's right-hand IK target is the basket handle, so the hand follows the
            // basket.
            Assert.Equal(Player_references.ins.Right_Basket_Handle.transform, Player_references.ins.IKRig.rightHand.vrTarget);
        }

        [Fact]
        public void DoubleClickingAnItemOpensItsPanel()
        {
            using var s = Shop();
            Pick(s, Coffee, add: false);
            // Single-item prices carry "JD" with no space, while cart totals use " JD".
            Assert.Equal(("Coffee", "- Ground coffee, 500 g", "3.35JD"), (Text("Txt_Item_Name"), Text("Txt_Desc"), Text("Txt_Item_Price")));
            Assert.Equal("C001", Customer_Control.ins.Preview_Obj.name);
            Assert.NotNull(Basket_Items.ins.Thumb_Img.texture);
            Run(s, "click Btn_Add", "click Btn_Add");
            // Two Btn_Add clicks from 1 give 3. The expected subtotal is built from the float
            // product's own ToString, so the test follows float formatting rather than a fixed
            // number of decimals.
            Assert.Equal(("3", (3.35f * 3).ToString() + "JD"), (Text("Txt_Item_Qty"), Text("Txt_Sub_Total")));
            // Three Btn_Min clicks from 3 stop at 1, not 0, so the quantity has a floor of 1.
            for (int i = 0; i < 3; i++) s.Run("click Btn_Min");
            Assert.Equal(("1", "3.35JD"), (Text("Txt_Item_Qty"), Text("Txt_Sub_Total")));
            s.Run("axis Mouse ScrollWheel 10");
            // Scrolling by +10 overshoots and is clamped at the maximum scale of 3.
            Assert.Equal(3f, Customer_Control.ins.Preview_Obj.transform.localScale.x, 3);
            s.Run("axis Mouse ScrollWheel -10");
            // Scrolling by −10 clamps at the minimum scale of 0.5.
            Assert.Equal(0.5f, Customer_Control.ins.Preview_Obj.transform.localScale.x, 3);
            s.Run("click Btn_Cancel");
            Assert.False(Active("Item_Info_Panel"));
            // Closing the panel gives the player's controllers back.
            Assert.True(Player_references.ins.charMovement.Controllers_SetActive);
        }

        [Fact]
        public void OnAndroidAPinchScalesThePreview()
        {
            using var s = Shop(platform: "Android");
            Assert.True(!Active("Btn_Basket") && Active("Mirror"));
            Pick(s, Coffee, add: false);
            // Two fingers spreading from 100 to 300 pixels apart scale the preview up to its cap
            // of 3.
            Run(s, "touch 100,100 200,100", "touch 100,100 400,100");
            Assert.Equal(3f, Customer_Control.ins.Preview_Obj.transform.localScale.x, 3);
            // A bare "touch" lifts every finger, so the next pinch starts fresh. Moving from 400
            // to 10 pixels apart then shrinks the preview to its floor of 0.5.
            Run(s, "touch", "touch 100,100 500,100", "touch 100,100 110,100");
            Assert.Equal(0.5f, Customer_Control.ins.Preview_Obj.transform.localScale.x, 3);
        }

        [Fact]
        public void AddingToTheCartMakesOrMergesRowsAndTheBasketComesBack()
        {
            using var s = Shop();
            Pick(s, Coffee, add: false);
            // Adds Coffee with quantity 2 from its panel; the next Pick of Coffee merges into the
            // same row, giving 3, instead of adding a row.
            Run(s, "click Btn_Add", "click Btn_Add_To_Cart");
            Pick(s, Coffee);
            Pick(s, Flakes);
            Assert.Equal(new[] { "C001", "C003" }, Children(Basket_Items.ins._Container));
            // Each cart row shows its quantity, its code and the item's stock of 50.
            Assert.Equal(("3", "C001", "50"), (Text("Cart_Items/C001/Qty"), Text("Cart_Items/C001/Code"), Text("Cart_Items/C001/Stock")));
            // The saved basket keeps one entry per code, in the order the rows were made.
            Assert.Contains("{\"itemCode\":\"C001\",\"ItemQty\":3},{\"itemCode\":\"C003\",\"ItemQty\":1}", Read(s, "Basket-1.json"));
            // The thumbnail is removed from both the server and the local cache. Re-entering must
            // still rebuild both saved rows.
            foreach (var root in new[] { s.ServerData, s.PlayerData })   // a thumbnail that can no longer be had
                File.Delete(Path.Combine(root, "vr_store_res/assetthumpsimg/C003.png"));
            s.Start();
            Shop(s: s);
            Assert.Equal(new[] { "C001", "C003" }, Children(Basket_Items.ins._Container));
            // Rows restored from the saved basket recompute their subtotals, here 3 × 3.35.
            Assert.Equal(("3", (3 * 3.35f).ToString()), (Text("Cart_Items/C001/Qty"), Text("Cart_Items/C001/Sub_Total")));
            // The grand total adds Flakes' 2.5 to Coffee's 3 × 3.35.
            Assert.Equal((3 * 3.35f + 2.5f).ToString() + " JD", Text("Txt_All_Total"));
            Assert.True(Basket_Items.ins.Check_Out_btn.interactable);
        }

        [Fact]
        public void TheCartPanelChangesRowsTotalsAndTheSavedBasket()
        {
            using var s = Shop();
            Cart(s, Coffee, Flakes);
            Assert.True(Active("Cart_Panel"));
            // One Coffee plus one Flakes: 3.35 + 2.5 = 5.85 JD.
            Assert.Equal((3.35f + 2.5f).ToString() + " JD", Text("Txt_All_Total"));
            s.Run("click Cart_Items/C001/Btn_Add");
            // Coffee goes to 2, so its subtotal is 6.7 and the grand total is 6.7 + 2.5 = 9.2 JD.
            Assert.Equal(("2", "6.7", "9.2 JD"), (Text("Cart_Items/C001/Qty"), Text("Cart_Items/C001/Sub_Total"), Text("Txt_All_Total")));
            // The first Btn_Min takes Coffee from 2 to 1; the second is held by the floor of 1.
            Run(s, "click Cart_Items/C001/Btn_Min", "click Cart_Items/C001/Btn_Min");
            Assert.Equal("1", Text("Cart_Items/C001/Qty"));
            // The delete button sits under Btn_Min in each row and removes the whole row.
            s.Run("click Cart_Items/C003/Btn_Min/Btn_Delete_Item");
            Assert.Equal(new[] { "C001" }, Children(Basket_Items.ins._Container));
            Assert.Equal("3.35 JD", Text("Txt_All_Total"));
            // Removing a row also rewrites the local saved basket.
            Assert.Contains("[{\"itemCode\":\"C001\",\"ItemQty\":1}]", Read(s, "Basket-1.json"));
            s.Run("click Cart_Items/C001/Btn_Min/Btn_Delete_Item");
            Assert.Empty(Children(Basket_Items.ins._Container));
            // With no rows left, Btn_Check_Out is disabled.
            Assert.False(Basket_Items.ins.Check_Out_btn.interactable);
            s.Run("key Space");
            Assert.False(Active("Cart_Panel"));
        }

        [Fact]
        public void CheckingOutSendsTheOrderWithItsDiscountAndMailsIt()
        {
            using var s = Shop();
            Cart(s, Coffee, Milk);   // Milk is 10% off
            s.Run("click Btn_Check_Out");
            // Checkout is asynchronous. The cart empties and the cover hides only after the server
            // answers.
            Assert.True(s.Until(() => Basket_Items.ins._Container.transform.childCount == 0 && !Basket_Items.ins.Cart_Panel_Cover.activeSelf));
            Assert.Equal("Your order has been sent.", Text("Txt_Cover"));
            var order = Last(s, "orders.json");
            // With no new address and no note typed, the order uses the saved address "1" and a
            // fixed placeholder note.
            Assert.Equal(("1", "Theres no note with this order"), ((string)order["address"], (string)order["note"]));
            // Coffee 3.35 + Milk 1.20 = 4.55, less 10% of Milk's 1.20, which is 0.12, gives 4.43.
            Assert.Equal(4.55 - 0.12, (double)order["total"], 3);   // only Milk's line is discounted
            // The order line keeps Milk's undiscounted unit price of 1.2; the discount shows only
            // in the order total.
            Assert.Contains("\"ItemName\":\"Milk\",\"quantity\":1,\"price\":1.2", (string)order["order_items"]);
            // The server's outbox holds a mail whose subject names the new order's id.
            Assert.Contains("Subject: Your order " + order["id"], Served(s, "outbox.txt"));
            // After a successful checkout the local basket file is emptied too.
            Assert.Contains("\"basket\":[]", Read(s, "Basket-1.json"));
            Assert.True(User_Settings.ins.Btn_Settings.interactable);
        }

        [Fact]
        public void CheckingOutToANewAddressInsertsItFirst()
        {
            using var s = Shop();
            Cart(s, Coffee);
            // Irbid becomes city_id 2 in the stored address, as asserted below.
            Run(s, "toggle Tgl_New_Address on", "choose Dd_Cities Irbid");
            Run(s, "type Input_Building 7", "type Input_Note Ring twice", "click Btn_Check_Out");
            Assert.True(s.Until(() => Basket_Items.ins._Container.transform.childCount == 0));
            var address = Last(s, "addresses.json");
            Assert.Equal((2, "7"), ((int)address["city_id"], (string)address["building"]));
            var order = Last(s, "orders.json");
            // The order points at the address row just inserted, so the address must be saved
            // before the order is sent.
            Assert.Equal(((string)address["id"], "Ring twice"), ((string)order["address"], (string)order["note"]));
        }

        [Fact]
        public void ACheckOutTheServerRefusesShowsAnError()
        {
            using var s = Shop();
            Cart(s, Coffee);
            // Emptying users.json on the server makes it refuse requests for this account.
            File.WriteAllText(Path.Combine(s.ServerData, "users.json"), "[]");   // meanwhile the account is removed
            Run(s, "toggle Tgl_New_Address on", "choose Dd_Cities Irbid", "click Btn_Check_Out");
            Assert.True(s.Until(() => !Basket_Items.ins.Cart_Panel_Cover.activeSelf));
            // The refused address insert stops the checkout, so the newest order is still the
            // seeded id 1 and the cart keeps its row.
            Assert.Equal(1, (int)Last(s, "orders.json")["id"]);   // its new address refused, no order goes: the seed's order alone
            Assert.Equal(new[] { "C001" }, Children(Basket_Items.ins._Container));
            s.Run("toggle Tgl_Saved_Address on");
            // With the server disposed, checkout to a saved address fails outright and shows the
            // error text instead of clearing the cart.
            s.Server.Dispose();
            s.Run("click Btn_Check_Out");
            Assert.Equal("Error sending order, please try later.", Text("Txt_Cover"));
            Assert.Equal(new[] { "C001" }, Children(Basket_Items.ins._Container));
            // Settings stay disabled while the error cover shows and come back after the wait.
            s.Run("wait 2");
            Assert.True(User_Settings.ins.Btn_Settings.interactable);
        }

        [Fact]
        public void OnADecimalCommaDeviceTheStoreAndTheCartReadTheDottedNumbers()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The test checks that stored numbers written with
            // dots still parse, and the finally block restores the thread's culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var s = Shop();
                Assert.Equal(new Vector3(-2, 0, 3), Store().boards[0].transform.position);
                Assert.Equal(0.9f, Store().boards[0].shelves[0].shelfSections[1].ItemsGroup.transform.localPosition.x, 3);
                Pick(s, Flakes, add: false);
                // Flakes' preview scale of 0.2 is read from dotted data; a wrong parse would give
                // a different scale.
                Assert.Equal(0.2f, Customer_Control.ins.Preview_Obj.transform.localScale.x, 3);
                Run(s, "click Btn_Add", "click Btn_Add_To_Cart");
                // Two Flakes at 2.5 give a subtotal of 5, shown as "5JD".
                Assert.Equal("5JD", Text("Cart_Items/C003/Sub_Total"));
                s.Start();
                Shop(s: s);   // the saved basket's row
                Cart(s, Coffee);
                // The restored Flakes row (5) plus one Coffee (3.35) totals 8.35 JD.
                Assert.Equal("8.35 JD", Text("Txt_All_Total"));
                s.Run("click Btn_Check_Out");
                Assert.True(s.Until(() => Basket_Items.ins._Container.transform.childCount == 0));
                Assert.Equal(8.35, (double)Last(s, "orders.json")["total"], 3);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        /// <summary>
        /// True when each lighting toggle's state matches whether its lighting object is active.
        /// </summary>
        static bool LightsAgree(User_Settings u) =>
            u.Light_Toggle.isOn == Active("_Lighting") && u.Light_W_RP.isOn == Active("_Lighting_With_RP") && u.Light_Local.isOn == Active("_Lighting_Local");

        [Fact]
        public void SettingsApplyAreSavedAndComeBackOnTheNextEntry()
        {
            using var s = Shop();
            Assert.True(Active("Tutorial_Frame"));
            // Turning Img_Toggle on keeps Tutorial_Frame hidden on the next entry, as checked
            // after the restart.
            Run(s, "toggle Img_Toggle on", "click Btn_Settings");
            Assert.True(Active("Settings_Panel"));
            Assert.True(LightsAgree(User_Settings.ins) && !User_Settings.ins.Light_Toggle.isOn);   // a first entry: the code's defaults, lights off
            // Light_W_Temp, not Light_W_RP, is switched on, so _Lighting_With_RP stays inactive
            // while the lamps take a warm colour.
            foreach (var t in new[] { "Light_Toggle", "Light_W_Temp", "Light_Local" }) s.Run($"toggle {t} on");
            Assert.True(Active("_Lighting") && Active("_Lighting_Local") && !Active("_Lighting_With_RP"));
            Assert.Equal(new Color32(255, 255, 200, 255), (Color32)GameObject.Find("Lamp_1").GetComponent<Light>().color);
            s.Run("toggle Tgl_Performant on");
            // The performant toggle drops quality to level 0.
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            s.Run("slide Render_Scale_Slider 2.5");
            // The label shows the slider's 2.5, but the URP asset's render scale is clamped to its
            // maximum of 2.
            Assert.Equal(("2.5", 2f), (Text("Txt_Render_Scale"), ((UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset)QualitySettings.renderPipeline).renderScale));
            s.Run("choose Dd_Key Z");
            Assert.Equal(NexusCharacterSystem.CharMovement.Key.Z, NexusCharacterSystem.CharMovement.selectedKey);
            s.Run("key Escape");
            Assert.False(Active("Settings_Panel"));
            // Restarting and re-entering checks that every setting above was saved.
            s.Start();
            Shop(s: s);
            Assert.False(Active("Tutorial_Frame"));
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.True(User_Settings.ins.togglePerformant.isOn && User_Settings.ins.Light_W_Temp.isOn && !User_Settings.ins.Light_W_RP.isOn);
            Assert.True(LightsAgree(User_Settings.ins) && Active("_Lighting"));
            Assert.Equal(new Color32(255, 255, 200, 255), (Color32)GameObject.Find("Lamp_1").GetComponent<Light>().color);
            // The slider comes back at 2, not 2.5, so the clamped render scale is the value that
            // was kept.
            Assert.Equal((2f, NexusCharacterSystem.CharMovement.Key.Z), (User_Settings.ins.renderScaleSlider.value, User_Settings.ins.selectedKey));
        }

        [Fact]
        public void LoggingOutPostsTheBasketAndGoesBackToTheLoginMenu()
        {
            using var s = Shop();
            Pick(s, Milk);
            // Renames a board in the server's store data while the customer shops.
            string table = Path.Combine(s.ServerData, "store_data/1.json"), edited = Served(s, "store_data/1.json").Replace("Breakfast", "Morning");
            File.WriteAllText(table, edited);   // meanwhile the admin renames a board
            Run(s, "click Btn_Settings", "click Btn_Logout");
            Assert.True(s.Until(() => SceneManager.GetActiveScene().name == "LoginMenu"));
            // Picks this customer's basket for store 1 from the server's baskets table.
            var basket = JArray.Parse(Served(s, "baskets.json")).First(b => (string)b["user_id"] == "1" && (string)b["store_id"] == "1");
            Assert.Equal("C002", (string)basket["basket"][0]["itemCode"]);
            // The server's store file is unchanged, so logging out sends only the basket.
            Assert.Equal(edited, File.ReadAllText(table));   // the customer posts no store data
        }

        [Fact]
        public void TheStoresSmallBehaviours()
        {
            using var s = Shop();
            Assert.Equal(RenderMode.ScreenSpaceOverlay, Player_references.ins.uiCanvas.renderMode);
            // The cart base entering the doors' trigger swings the left door from 90 degrees back
            // toward 0 within one wait.
            Run(s, "trigger Doors Cart_Base enter", "wait 1");
            Assert.InRange(Object.FindObjectOfType<Open_Doors>().Left_Door.transform.localEulerAngles.y, 0f, 10f);   // swung from 90
            Pick(s, Coffee, add: false);
            // Dragging with button 0 held over the preview model turns it about its y axis.
            Run(s, "point Customer_Control.item_model", "mouse 0 down", "axis Mouse X 1", "mouse 0 up");
            Assert.NotEqual(0f, Customer_Control.ins.item_model.transform.localEulerAngles.y);
            // A sideways joystick turns the view and counts as the player moving.
            s.Run("stick Joystick 1 0");
            var look = Object.FindObjectOfType<JoystickCameraLooking>().transform;
            Assert.NotEqual(0f, look.localEulerAngles.y);
            Assert.True(Customer_Control.ins.Is_Player_Moving);
            Run(s, "stick Joystick 0 0.7", "wait 2");   // held up: the view stops short of straight up, never upside down
            Assert.Equal(0f, look.localEulerAngles.z, 1);
            // A localEulerAngles.x of 271 is a pitch of −89 degrees: the view stops one degree
            // short of straight up, and z stays 0.
            Assert.Equal(360f - 89f, look.localEulerAngles.x, 1);
            Assert.StartsWith("GC Memory: ", Text("Txt_Memory"));
            // The subcategory dropdown starts filled for the first category.
            Assert.Equal(new[] { "Hot Drinks", "Juices" }, Options("Dd_Subcategory"));   // the first category's, shown chosen
            s.Run("choose Dd_Category Dairy");
            // Choosing Dairy refills the next level down with Dairy's subcategory.
            Assert.Equal(new[] { "Fresh Milk" }, Options("Dd_Subsubcategory"));
            Assert.False(Object.FindObjectOfType<GetPlatformType>().is_VR);
            s.Run("point " + Shelf1);
            Assert.False(Active(Shelf1 + "/Selection"));   // the selection cube is the admin's
        }

        // ---------------------------------------------------------------- issue 9: the admin

        static void OpenShelf(Session s, string shelf = Shelf1)
        {
            // A single button-0 click on the pointed shelf opens the admin panel.
            Run(s, "point " + shelf, "mouse 0");
            Assert.True(Active("Admin_Panel"), "no admin panel");
        }

        static GameObject Container => AdminItemUI.ins.Container;

        [Fact]
        public void TheAdminOpensAShelfAndClosesIt()
        {
            using var s = Admin();
            // In admin mode the shopping components are off and the cart is hidden.
            Assert.False(Basket_Items.ins.enabled || Customer_Control.ins.enabled || Active("Shopping_Cart"));
            // The shelves' colliders are enabled so the admin can point at them.
            Assert.True(Store().boards[0].shelves[0].GetComponent<BoxCollider>().enabled);
            s.Run("point " + Shelf2);
            Assert.True(Active(Shelf2 + "/Selection"));
            OpenShelf(s);
            Assert.Equal(new[] { "C001", "C002" }, Children(Container));
            Assert.NotNull(Container.transform.GetChild(0).GetChild(0).GetComponent<RawImage>().texture);
            // Shelf 1 of board "Breakfast" shows 2 sections, matching its two item tiles.
            Assert.Equal(("Breakfast", "Shelf 1", "2"), (Text("Txt_Board_Name"), Text("Txt_Shelf_Name"), Text("Txt_Shelf_Section_Num")));
            // the shelf's items are drawn with the first half of their bundle's materials
            Assert.Equal(new[] { "C001_Main" }, Host.Commands.Target(Coffee).GetComponent<MeshRenderer>().sharedMaterials.Select(m => m.name));
            // Movement is disabled while the panel is open; a right click closes the panel and
            // turns movement back on.
            Assert.False(Player_references.ins.charMovement.enabled);
            s.Run("mouse 1");
            Assert.False(Active("Admin_Panel"));
            Assert.True(Player_references.ins.charMovement.enabled);
        }

        [Fact]
        public void TheAdminAddsChangesRemovesAndReordersItems()
        {
            using var s = Admin();
            OpenShelf(s);
            // The new add row is addressed by the code it starts with, C001. Choosing Corn Flakes
            // switches its preview to C003's thumbnail.
            Run(s, "click Btn_Show_Add", "click Btn_Add_Dropdown", "choose Item_Add_Container/C001 Corn Flakes");
            Assert.Equal(StoreData.itemsCodeDictionary["C003"].info.GetThump(), AdminItemUI.ins.Preview_Img2.texture);
            s.Run("click Btn_Apply_Add");
            Assert.Equal(new[] { "C001", "C002", "C003" }, Children(Container));
            s.Run("click Container/C002");
            Assert.Equal("Milk", AdminItemUI.ins.Ch_Item_Dropdown.options[AdminItemUI.ins.Ch_Item_Dropdown.value].text);
            // The search is case-insensitive: "or" matches "Corn Flakes" and "Orange Juice",
            // leaving only those two.
            s.Run("type Ch_Item_Dropdown/Search or");
            Assert.Equal(new[] { "Corn Flakes", "Orange Juice" }, AdminItemUI.ins.Ch_Item_Dropdown.options.Select(o => o.text));
            s.Run("choose Ch_Item_Dropdown Orange Juice");
            Assert.Equal("Orange Juice", Text("Ch_Item_Dropdown/Search"));
            Assert.False(AdminItemUI.ins.Ch_Item_Dropdown.IsExpanded);   // hidden after the choice
            Assert.Equal(StoreData.itemsCodeDictionary["C004"].info.GetThump(), AdminItemUI.ins.Preview_Img.texture);
            s.Run("click Btn_Apply_Change");
            // Applying the change replaces C002 in place, so the order of the tiles is kept.
            Assert.Equal(new[] { "C001", "C004", "C003" }, Children(Container));
            // Dropping C001 onto the tile right after it moves it one place on: C001, C004, C003
            // becomes C004, C001, C003.
            Run(s, "point Container/C004", "drag Container/C001 Container/C004"); // onto the tile right after it: one place on
            Assert.Equal(new[] { "C004", "C001", "C003" }, Children(Container));
            s.Run("click Container/C001/Btn_Delete");
            Assert.Equal(new[] { "C004", "C003" }, Children(Container));
            // Deleting a tile also removes its follower, leaving one follower per remaining tile.
            Assert.Equal(2, AdminItemUI.ins.Follower_Parent.transform.childCount);
            // Dragging C004 onto the tile after it swaps the last two.
            Run(s, "point Container/C003", "drag Container/C004 Container/C003");
            Assert.Equal(new[] { "C003", "C004" }, Children(Container));
        }

        [Fact]
        public void TheAdminAddsMoreThanFifteenItemsAtOnce()
        {
            using var s = Admin();
            OpenShelf(s);
            s.Run("click Btn_Show_Add");
            // Each click returns an empty string, meaning the command raised no error. Sixteen new
            // rows plus the shelf's two existing items make the 18 tiles checked below.
            for (int i = 0; i < 16; i++) Assert.Equal("", s.Run("click Btn_Add_Dropdown"));
            s.Run("click Btn_Apply_Add");
            Assert.Equal(18, Container.transform.childCount);
        }

        [Fact]
        public void SavingAShelfStoresItAndRefillsIt()
        {
            using var s = Admin();
            OpenShelf(s);
            // Removing Coffee and adding Corn Flakes leaves the shelf as C002 then C003.
            Run(s, "click Container/C001/Btn_Delete", "click Btn_Show_Add", "click Btn_Add_Dropdown");
            Run(s, "choose Item_Add_Container/C001 Corn Flakes", "click Btn_Apply_Add", "click Btn_Save");
            // Saving uploads asynchronously; the test waits for the uploader's status flag.
            Assert.True(s.Until(() => StoreDataUploader.ins.status));
            // Items are stored by id as strings: C002 is "2" and C003 is "3".
            Assert.Equal(new[] { "2", "3" }, StoreData.ins.theStore.boards[0].shelves[0].itemsids);
            Assert.Contains("\"itemsids\":[\"2\",\"3\"]", Read(s, "boards-1.json"));
            // The server keeps "boards" as a JSON string holding an array, so it is parsed a
            // second time.
            var boards = JArray.Parse((string)JObject.Parse(Served(s, "store_data/1.json"))["boards"]);
            Assert.Equal(new[] { "2", "3" }, boards[0]["shelves"][0]["itemsids"].Select(i => (string)i));
            Assert.Equal(new[] { "C002-Group", "C003-Group" }, Groups());
            // Still eight tags, because the tags of the replaced groups were removed along with
            // them.
            Assert.Equal(8, GameObject.Find("PriceTags_Container").transform.childCount);   // the old tags went with their groups
            // Deleting the local boards cache makes the next entry load the shelf from the server,
            // which must return the saved order.
            File.Delete(Path.Combine(s.PlayerData, "vr_store_res", "boards-1.json"));
            s.Start();
            Shop(s: s);
            Assert.Equal(new[] { "C002-Group", "C003-Group" }, Groups());
        }

        // ---------------------------------------------------------------- issue 11: XR

        [Fact]
        public void InXrTheRigIsFoundAndTheUiGoesOnThePlayersTools()
        {
            using var s = Shop(xr: true);
            var xr = XR_References.instance;
            // Unity's object truth test makes each of these fail when the reference is missing or
            // destroyed.
            Assert.True(xr.XR_Origin && xr.controller && xr.rayInteractor_left);
            Assert.Equal("Ray Interactor", xr.rayInteractor_right.name);
            Assert.Same(xr, Player_references.ins.xrInteractionManager.GetComponent<XR_References>());
            // The right controller has two button actions and the XR origin has one.
            Assert.Equal(2, Player_references.ins.rightHandController.GetComponent<NexusCharacterSystem.OnButtonPress>().actionEvents.Count);
            Assert.Single(Player_references.ins.xrOrigin.GetComponent<NexusCharacterSystem.OnButtonPress>().actionEvents);
            var canvas = Player_references.ins.uiCanvas;
            // The UI canvas turns into a world-space canvas parented to Player_Tools.
            Assert.Equal((RenderMode.WorldSpace, "Player_Tools"), (canvas.renderMode, canvas.transform.parent.name));
            // The desktop Settings and Shopping_Cart buttons are hidden in XR.
            Assert.False(Active("Btn_Settings") || Active("Shopping_Cart"));
        }

        [Fact]
        public void InXrTheRayPicksAnItemIntoTheBasketOrTheBin()
        {
            using var s = Shop(xr: true);
            // Holding T while pointing grabs the item with the ray, and Cloud_Basket shows as the
            // drop target.
            Run(s, "point " + Coffee, "key T down");
            var held = Customer_Control.ins.Preview_Obj;
            Assert.True(held.GetComponent<GrabReleaseCheck>().isSelected && Active("Cloud_Basket"));
            // Releasing inside Cloud_Basket adds a C001 row and parents the held object to
            // Cart_Base.
            Run(s, "trigger C001 Cloud_Basket enter", "key T up");
            Assert.Equal(new[] { "C001" }, Children(Basket_Items.ins._Container));
            Assert.Equal(Customer_Control.ins.Cart_Base.transform, held.transform.parent);
            // Remembers how often the recycle sound has played so the next drop can be counted.
            int recycled = Player_references.ins.EmptyRecycle.timesPlayed;
            Run(s, "point " + Milk, "key T down");
            held = Customer_Control.ins.Preview_Obj;
            s.Run("key T up");
            // An item released outside the basket is destroyed, so Unity treats it as null, and
            // the recycle sound plays exactly once more.
            Assert.True(!held && Player_references.ins.EmptyRecycle.timesPlayed == recycled + 1);
            // The cart still holds only the Coffee row.
            Assert.Single(Children(Basket_Items.ins._Container));
            // the grab's own select-entered step runs (GrabReleaseCheck called no base)
            var item = GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<GrabReleaseCheck>();
            // Set by the select-entered listener, which the manual interaction below must trigger.
            bool entered = false;
            item.selectEntered.AddListener(_ => entered = true);
            XR_References.instance.rayInteractor_right.StartManualInteraction(item);
            Assert.True(entered);
        }

        [Fact]
        public void AnXrAdminSelectsAShelfWithTheRay()
        {
            using var s = Admin(xr: true);
            // Pointing the ray at shelf 2 shows its selection cube before any press.
            s.Run("point " + Shelf2);
            Assert.True(Active(Shelf2 + "/Selection"));
            // Pressing G opens the admin panel for the pointed shelf, not the first one: the panel
            // shows "Shelf 2" and its single C003 tile.
            s.Run("key G");
            Assert.True(Active("Admin_Panel"));
            Assert.Equal("Shelf 2", Text("Txt_Shelf_Name"));
            Assert.Equal(new[] { "C003" }, Children(Container));
        }
    }
}
