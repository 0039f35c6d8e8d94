/*
 * Drives the login scene end to end through text commands run on a Session, then checks scene
 * objects, static flags and the files that the server and the player write. Small helpers wrap
 * command strings for signing in, choosing a store and logging out, and most of them end by
 * polling s.Until for the state the next step needs, so callers can chain them without waiting
 * themselves. Tests read both sides: ServerFile reads the server's data folder (users, addresses,
 * outbox mail), and Local points into the player's vr_store_res cache. Handlers added to
 * Player.Logged only see lines logged after they are attached, so each test attaches them before
 * the action it checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using StoreManeger;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit.UI;
using Xunit;

namespace Tests
{
    /// <summary>The LoginMenu scene (issues 5, 6, 7 and 11.1), driven with the host's commands.</summary>
    public class LoginMenuTests
    {
        /// <summary>
        /// Resolves a target name through Commands and returns its text; dotted names such as
        /// "Login.txt_Status" are passed to Commands.Target as they stand.
        /// </summary>
        static string Text(string target) => Commands.TextOf(Commands.Target(target));
        /// <summary>
        /// activeInHierarchy is false when any parent is inactive, so a frame counts as shown only
        /// if its whole parent chain is active.
        /// </summary>
        static bool Active(string target) => Commands.Target(target).activeInHierarchy;
        /// <summary>
        /// Path of a file in the player's local cache folder, which tests expect to appear after
        /// downloads and to be removed after log out.
        /// </summary>
        static string Local(Session s, string file) => Path.Combine(s.PlayerData, "vr_store_res", file);
        /// <summary>
        /// Reads a file from the server's data folder, so a test can see what a request actually
        /// stored or mailed rather than what the UI shows.
        /// </summary>
        static string ServerFile(Session s, string file) => File.ReadAllText(Path.Combine(s.ServerData, file));

        /// <summary>
        /// Runs the commands in the given order, so later commands such as a click act on what
        /// earlier typing set.
        /// </summary>
        static void Do(Session s, params string[] commands) { foreach (string c in commands) s.Run(c); }

        static void SignIn(Session s, string user, string pass, bool remember = true)
        {
            // Does not wait for a result, so callers poll for the outcome. The remember toggle is
            // set on every call, so an earlier step's choice never carries over.
            Do(s, "type Input_User " + user, "type Input_Password " + pass, "toggle tgl_Remember " + (remember ? "on" : "off"), "click Btn_Login");
        }

        static void SignInCustomer(Session s)
        {
            SignIn(s, "customer", "1234");
            // Polls for both the flag and the visible store frame, because the flag alone can be
            // true before the frame has switched.
            Assert.True(s.Until(() => Login.isLoggedIn && Active("Store_Frame")));
        }

        /// <summary>Logs out and waits until the stores and avatars are loaded again (the loading cover goes).</summary>
        static void LogOut(Session s)
        {
            s.Run("click Btn_LogOut");
            // All three conditions are polled together: store data reloaded, the loading cover
            // hidden and the flag cleared. Checking only the flag would let the next step run
            // while the stores are still loading.
            Assert.True(s.Until(() => StoreData.ins.storeDataIsLoaded && !Active("StoreData_Load_UI") && !Login.isLoggedIn));
        }

        /// <summary>The last activation code the server mailed to this address.</summary>
        static string Code(Session s, string email)
        {
            // The outbox is split into mails on "----". Last picks the newest mail addressed to
            // this user, so after a resend the newer code wins; Last throws if no mail matches,
            // which fails the test.
            string mail = ServerFile(s, "outbox.txt").Split("----").Last(m => m.Contains("To: " + email));
            // Takes the digits right after "code is " and stops at the first non-digit, so "code
            // is 4821." gives "4821".
            return new string(mail.Split("code is ")[1].TakeWhile(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Text of the i-th child of a store button. The start-up test reads children 0, 2 and 3 as
        /// text and child 1 as the logo image.
        /// </summary>
        static string Child(GameObject go, int i) => go.transform.GetChild(i).GetComponent<Text>().text;

        static void ChooseStore(Session s, int i)
        {
            // The index points into StoreData.store_BtnList, not at a store id: index 1 is the
            // store whose basket file is Basket-2.json.
            s.Run("click StoreData.store_BtnList." + i);
            // Start Shopping becoming interactable is what the tests take as the chosen store
            // having finished loading.
            Assert.True(s.Until(() => Login.ins.Btn_Start_Shopping.interactable));
        }

        /// <summary>Starts the program again (without the harness's wait), telling whether cond held at some frame of the start.</summary>
        static bool SeenWhileStarting(Session s, Func<bool> cond)
        {
            // Resets the player and clears the static login and version-check flags, which would
            // otherwise carry over into the new start and skip those steps.
            Player.Reset();
            Login.isLoggedIn = false;
            VersionChecker.isVersionCheckDone = false;
            // Uses the same server URL and player folder, so the cache written by the earlier
            // start is still there.
            Program.Setup(Options.Parse(new[] { "--server", s.Server.BaseUrl, "--data", s.PlayerData }));
            bool seen = false;
            // seen |= cond() evaluates cond on every frame before the load check, so a status that
            // shows only briefly is still recorded. The run stops once store data is loaded, with
            // 30 passed to RunUntil as its limit.
            Assert.True(Player.RunUntil(() => (seen |= cond()) && StoreData.ins.storeDataIsLoaded, 30));
            return seen;
        }

        // ------------------------------------------------------------------ issue 5

        [Fact]
        public void StartUpListsTheActiveStoresAndReadsTheCacheWhenTheServerIsDown()
        {
            using var s = new Session();
            // Each button reads as its name followed by children 2 and 3. Exactly two buttons are
            // expected, in this order.
            Assert.Equal(new[] { "Fresh Market 1 1", "City Mart 2 2" }, StoreData.ins.store_BtnList.Select(b => $"{Child(b, 0)} {Child(b, 2)} {Child(b, 3)}"));
            // Logos arrive after the list is built, so the test polls until every button's image
            // child has a sprite.
            Assert.True(s.Until(() => StoreData.ins.store_BtnList.All(b => b.transform.GetChild(1).GetComponent<Image>().sprite != null)));
            Assert.Equal(StoreData.ins.Status, Text("MainMenuUI.txt_Loading_Status"));
            // Each file the start must have cached. The file name is the assertion message, so a
            // failure names the missing file.
            foreach (string f in new[] { "StoresList.json", "items_info.json", "cities.json", "areas.json", "streets.json", "stores/logos/1.jpg" })
                Assert.True(File.Exists(Local(s, f)), f);

            // With the server gone, requests fail and the next start has to fall back to the
            // cached files checked above.
            s.Server.Dispose();
            Assert.True(SeenWhileStarting(s, () => Text("MainMenuUI.txt_Loading_Status") == "Server time out, App will read local files"));
            // The same store names come back from the local cache.
            Assert.Equal(new[] { "Fresh Market", "City Mart" }, StoreData.ins.store_BtnList.Select(b => Child(b, 0)));
        }

        [Fact]
        public void SignInGivesTheStoreFrameOrTheRightMessage()
        {
            using var s = new Session();
            // Empty fields are rejected at once, without a server round trip, so the status is
            // read without waiting.
            s.Run("click Btn_Login");
            Assert.Equal("Please fill all information", Text("Login.txt_Status"));
            SignIn(s, "customer", "wrong");
            Assert.True(s.Until(() => Text("Login.txt_Status") == "Wrong credentials, Check username or password"));
            SignIn(s, "newcomer", "1234");
            // An inactive account is sent to the activation frame instead of being signed in.
            Assert.True(s.Until(() => Active("Activation_Frame")));
            Assert.Equal("Activate your account", Text("Login.txt_Status"));
            s.Run("wait 2");
            // After two seconds the countdown text still starts with 00:5, for example 00:58 if it
            // began at 60 seconds.
            Assert.StartsWith("00:5", Text("txt_ResendTimer"));
            Assert.False(Login.isLoggedIn);

            // Return submits the form just like the login button does.
            Do(s, "click Btn_Activation_Back", "type Input_User customer", "type Input_Password 1234", "key Return");
            Assert.True(s.Until(() => Active("Store_Frame")));
            Assert.Equal("customer", Text("txt_Username"));
            // The email is filled in later than the username, so it is polled.
            Assert.True(s.Until(() => Text("txtEmail") == "customer@example.com"));
        }

        [Fact]
        public void RememberMeSignsInAtTheNextStartAndOffLeavesTheFieldsEmpty()
        {
            using var s = new Session();
            SignIn(s, "customer", "1234", remember: true);
            Assert.True(s.Until(() => Login.isLoggedIn));
            // With remember on, the next start signs the user in with no input.
            s.Start();
            Assert.True(s.Until(() => Login.isLoggedIn && Active("Store_Frame")));
            Assert.Equal("customer", Text("txt_Username"));

            LogOut(s);
            SignIn(s, "customer", "1234", remember: false);
            Assert.True(s.Until(() => Login.isLoggedIn));
            s.Start();
            s.Run("wait 1");
            Assert.False(Login.isLoggedIn);
            // With remember off, both inputs are empty after the restart. Joining them with "|"
            // makes a failure show both values.
            Assert.Equal("|", Text("Input_User") + "|" + Text("Input_Password"));
        }

        /// <summary>
        /// The password is always pw1, which the logging check further down searches for. The
        /// default phone is digits only.
        /// </summary>
        static void Register(Session s, string name, string email, string phone = "0791234567") =>
            Do(s, "type Input_New_User " + name, "type Input_New_Password pw1", "type Input_Phone " + phone, "type Input_email " + email, "type Input_Address Main St 1", "type Input_City Amman", "choose dropdown_Country Germany", "click Btn_Register");

        [Fact]
        public void RegisterAddsAnInactiveUserWhoActivatesAndSignsIn()
        {
            using var s = new Session();
            SignIn(s, "newcomer", "1234");   // an inactive sign-in first: Activate then goes to the user registered after it
            Assert.True(s.Until(() => Active("Activation_Frame")));
            // Goes back to the login frame, opens sign up and clicks Next before the form is
            // filled.
            Do(s, "click Btn_Activation_Back", "click Btn_SignUp", "click Btn_Next");
            // An email without an @ is refused before any request, so the status is read without
            // waiting.
            Register(s, "dana", "no-at-sign");
            Assert.Equal("Please fill all information correctly", Text("Login.txt_Status"));
            Register(s, "dana", "dana@example.com", "\"+962 79 123 4567\"");   // a phone that is no number: asked again, the form stays usable
            Assert.Equal("Please fill all information correctly", Text("Login.txt_Status"));
            // After a rejected form, the register button must be usable again and its loading
            // image hidden.
            Assert.True(Login.ins.Btn_Register.interactable && !Active("Img_Register_load"));
            // The name differs from the seeded user only in letter case, and the server still
            // reports it as taken.
            Register(s, "Customer", "dana@example.com");
            Assert.True(s.Until(() => Text("Login.txt_Status") == "User exists, try another name"));
            var logged = new List<string>();
            // The handler is attached before the successful register, so the lines that register
            // logs are captured.
            Player.Logged += (type, text) => logged.Add(text);
            Register(s, "dana", "dana@example.com");
            Assert.True(s.Until(() => Active("Activation_Frame")));
            Assert.Equal("Your account has been created, Activate it", Text("Login.txt_Status"));
            // Single fails unless exactly one stored user has this name, so the duplicate attempt
            // above added no row.
            var dana = JArray.Parse(ServerFile(s, "users.json")).Single(u => (string)u["name"] == "dana");
            Assert.Equal("Main St 1|Amman|Germany", $"{dana["address"]}|{dana["city"]}|{dana["country"]}");
            Assert.DoesNotContain(logged, line => line.Contains("pw1"));   // the password is not logged
            // In these tests status 1 is an inactive user and 0 is an activated one.
            Assert.Contains(GetUsersData.ins.tableData.rows, r => r.name == "dana" && r.status == 1);

            // The code is read from the server's outbox, the way a user would read the mail.
            Do(s, "type Input_OTP " + Code(s, "dana@example.com"), "click Btn_Activate");
            Assert.True(s.Until(() => Active("Login_frame") && !Active("Activation_Frame")));
            SignIn(s, "dana", "pw1");
            Assert.True(s.Until(() => Login.isLoggedIn && Active("Store_Frame")));
        }

        [Fact]
        public void ActivateWithAWrongCodeKeepsTheAccountInactiveAndResendWaitsForTheCountdown()
        {
            using var s = new Session();
            SignIn(s, "newcomer", "1234");
            Assert.True(s.Until(() => Active("Activation_Frame")));
            // 12x is not a code the server issued, so the account must stay inactive.
            Do(s, "type Input_OTP 12x", "click Btn_Activate");
            Assert.True(s.Until(() => Text("Login.txt_Status") == "Wrong activation code, try again"));
            Assert.Contains(GetUsersData.ins.tableData.rows, r => r.name == "newcomer" && r.status == 1);

            // The resend button stays disabled while the countdown runs; the 61-second wait takes
            // the timer to 00:00.
            Assert.False(Login.ins.Btn_ResendCode.interactable);
            s.Run("wait 61");
            Assert.Equal("00:00", Text("txt_ResendTimer"));
            s.Run("click Btn_ResendCode");
            // Splitting on the address prefix gives 3 parts once two mails have gone to this user:
            // one from the sign-in and one from the resend.
            Assert.True(s.Until(() => ServerFile(s, "outbox.txt").Split("To: newcomer@").Length == 3));
            // The button is disabled again right after the resend.
            Assert.False(Login.ins.Btn_ResendCode.interactable);

            Do(s, "type Input_OTP " + Code(s, "newcomer@example.com"), "click Btn_Activate");
            Assert.True(s.Until(() => Active("Login_frame") && !Active("Activation_Frame")));
            Assert.Contains(GetUsersData.ins.tableData.rows, r => r.name == "newcomer" && r.status == 0);
            SignIn(s, "newcomer", "1234");
            Assert.True(s.Until(() => Login.isLoggedIn && Active("Store_Frame")));
            // Errors is attached before the click, so anything logged while an empty address list
            // loads is collected.
            var errors = Errors();
            s.Run("click myAddressesBtn");   // no saved address: the edit fields stay empty
            Assert.True(s.Until(() => File.Exists(Local(s, "Addresses.json"))));
            s.Run("wait 1");
            Assert.Empty(errors);
        }

        [Fact]
        public void LogOutForgetsTheUserDeletesBasketsAndAddressesAndReloads()
        {
            using var s = new Session();
            SignInCustomer(s);
            ChooseStore(s, 1);
            // Choosing a store writes its basket file, and the address list is cached as well.
            Assert.True(s.Until(() => File.Exists(Local(s, "Basket-2.json")) && File.Exists(Local(s, "Addresses.json"))));
            LogOut(s);   // the stores and the avatar thumbnails load again
            Assert.True(Active("Login_frame") && !Active("Store_Frame") && AvatarDownloader.ins.char_BtnList.Count == 2);
            // Log out must remove the remembered user key and both cached files.
            Assert.False(PlayerPrefs.HasKey("User") || File.Exists(Local(s, "Basket-2.json")) || File.Exists(Local(s, "Addresses.json")));
        }

        [Fact]
        public void KeyboardTabMovesTheFocusEscapeQuitsAndTheTutorialChoiceIsKept()
        {
            using var s = new Session();
            Assert.True(s.Until(() => Active("Login_Instructions")));
            Do(s, "click Input_User", "key Tab");
            // Tab moves from the user field to the password field, and the second Tab wraps back
            // to the user field.
            Assert.Equal(Login.ins.Input_Password.gameObject, EventSystem.current.currentSelectedGameObject);
            s.Run("key Tab");
            Assert.Equal(Login.ins.Input_User.gameObject, EventSystem.current.currentSelectedGameObject);
            s.Run("toggle tgl_NeverShow on");
            s.Start();
            s.Run("wait 1");
            // The never-show choice survives a restart: the instructions stay hidden and the
            // toggle stays on.
            Assert.True(!Active("Login_Instructions") && Login.ins.tgl_NeverShow.isOn);
            s.Run("key Escape");
            // Escape sets the player's quit request.
            Assert.True(Player.QuitRequested);
        }

        // ------------------------------------------------------------------ issue 6

        [Fact]
        public void ChooseStoreLoadsTheStoreAndItsOwnBasket()
        {
            using var s = new Session();
            SignInCustomer(s);
            ChooseStore(s, 1);
            Assert.Equal("City Mart", Text("StoreData.Store_Name_Preview"));
            Assert.Equal("Start Shopping", Text("Login.Btn_Start_Shopping"));
            Assert.NotNull(StoreData.ins.Store_Preview.sprite);
            Assert.True(File.Exists(Local(s, "boards-2.json")) && File.Exists(Local(s, "items-2.json")));
            // The chosen store's items, boards and shelves are indexed into the static
            // dictionaries.
            Assert.True(StoreData.itemsCodeDictionary.Count > 0 && StoreData.BoardIdDictionary.Count > 0 && StoreData.ShelfIdDictionary.Count > 0);
            Assert.Equal(1, BasketManager.ins.GetItemsCount());   // the seed's basket of store 2
            ChooseStore(s, 0);
            // Store index 0 has its own, empty basket, so the count follows the store that is
            // chosen.
            Assert.Equal(0, BasketManager.ins.GetItemsCount());
            ChooseStore(s, 1);   // cached: the basket is read before any yield, with the store just chosen
            Assert.Equal(1, BasketManager.ins.GetItemsCount());
        }

        [Fact]
        public void AvatarsListTheThumbnailsAndDownloadOnDemand()
        {
            using var s = new Session();
            // Both thumbnails and a loaded avatar must be present before the list is checked; one
            // avatar file is already in the cache.
            Assert.True(s.Until(() => AvatarDownloader.ins.char_BtnList.Count == 2 && AvatarDownloader.ins.loadedAvatar != null));
            Assert.Equal(new[] { "Alex", "Brian" }, AvatarDownloader.ins.char_BtnList.Select(b => b.name));
            Assert.True(File.Exists(Local(s, "characters/Brian")));
            SignInCustomer(s);
            s.Run("click Alex");
            // An avatar that is not cached offers a download. After the download its file exists
            // and it becomes the loaded avatar.
            Assert.Equal("Download Avatar", Text("AvatarDownloader.downloadAvatar_Btn"));
            s.Run("click AvatarDownloader.downloadAvatar_Btn");
            Assert.True(s.Until(() => Text("AvatarDownloader.downloadAvatar_Btn") == "Ready to use"));
            Assert.True(File.Exists(Local(s, "characters/Alex")));
            Assert.True(s.Until(() => AvatarDownloader.ins.loadedAvatar.name == "Alex"));
            s.Run("click Brian");
            Assert.Equal("Ready to use", Text("AvatarDownloader.downloadAvatar_Btn"));
            // An avatar already on disk shows Ready to use, and its button is disabled.
            Assert.False(AvatarDownloader.ins.downloadAvatar_Btn.interactable);
        }

        static List<string> Errors()
        {
            var errors = new List<string>();
            Player.Logged += (type, text) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
            return errors;
        }

        [Fact]
        public void StartShoppingLoadsTheSupermarketAsACustomer()
        {
            using var s = new Session();
            SignInCustomer(s);
            s.Start();   // a later start: remembered, and the avatar is on disk but not loaded yet
            Assert.True(s.Until(() => Login.isLoggedIn));
            ChooseStore(s, 0);
            var errors = Errors();
            s.Run("click Btn_Start_Shopping");
            Assert.True(s.Until(() => SceneManager.GetActiveScene().name == "Supermarket"));
            // The avatar that was on disk is loaded by the time the supermarket scene is active.
            Assert.Equal("Brian", AvatarDownloader.ins.loadedAvatar.name);
            Assert.False(Switch_Mode.isAdmin);
            // Store index 0 is the store with id 1, which is selected as Store_1.
            Assert.Equal("Store_1", Login.ins.Selected_Store);
            Assert.Equal("100%", Login.ins.progressTextShopping.text);
            // The progress bar and its text both show completion once the scene has loaded.
            Assert.Equal(1f, Login.ins.progressBarShopping.value);
            s.Run("wait 2");
            Assert.Empty(errors);
        }

        [Fact]
        public void AdminSignsInToTheItemsEditorAndNotInXR()
        {
            using (var s = new Session())
            {
                var errors = Errors();
                SignIn(s, "admin1", "admin");
                // An admin sign-in goes straight to the items editor without a store being chosen.
                Assert.True(s.Until(() => SceneManager.GetActiveScene().name == "ItemsEditor"));
                Assert.Equal("Store_1", Login.ins.Selected_Store);
                // Selected_Store and AdminOwn are set from the admin account during sign-in.
                Assert.Equal(1, Login.ins.AdminOwn);
                s.Run("wait 2");
                Assert.Empty(errors);
            }
            using (var s = new Session(xr: true))
            {
                SignIn(s, "superadmin", "admin");
                // In an XR session an administrator sign-in is refused with this status, and the
                // scene stays on the login menu.
                Assert.True(s.Until(() => Text("Login.txt_Status") == "Administrator mode cannot run in this platform"));
                Assert.Equal("LoginMenu", SceneManager.GetActiveScene().name);
            }
        }

        // ------------------------------------------------------------------ issue 7

        [Fact]
        public void AccountDetailsShowTheSignedInUserWithOrWithoutRememberMe()
        {
            using var s = new Session();
            SignIn(s, "customer", "1234", remember: false);
            // Account details are filled even with remember off; Frame_Cover being hidden marks
            // the fetch as done.
            Assert.True(s.Until(() => Text("txtUsername") == "customer" && !Active("Frame_Cover")));
            Assert.Equal("0790000001", Text("txtPhone"));
            Assert.Equal("customer@example.com", Text("txtEmail"));
            // The password field shows the password that was typed at sign-in.
            Assert.Equal("1234", Text("Input_ShowPassword"));
        }

        [Fact]
        public void AddressesListEditAddAndDelete()
        {
            using var s = new Session();
            SignInCustomer(s);
            s.Run("click myAddressesBtn");
            // The seeded customer has one address, so a count of 1 marks the list as loaded.
            Assert.True(s.Until(() => Login.ins != null && UserAccountManager.instance.addressesDropdown.options.Count == 1));
            Assert.Contains("options=[Amman|Irbid]", s.Show("uCitiesDropdown"));
            Assert.Contains("options=[Abdoun|Sweifieh]", s.Show("uAreasDropdown"));
            // An address option joins city, area, street, building and floor with commas.
            Assert.Contains("options=[Amman, Abdoun, Cairo St, 12, 3]", s.Show("addressesDropdown"));
            Assert.Equal("12", Text("uInput_Building"));   // the first address fills the edit fields
            Assert.Equal("3", Text("uInput_Floor"));

            // Choosing a city refills the area dropdown with that city's areas only.
            Do(s, "click showNewAddressPanelBtn", "wait 1", "choose citiesDropdown Irbid");
            Assert.Contains("options=[University District]", s.Show("areasDropdown"));
            s.Run("click addNewAddressBtn");   // building and floor left empty: posted as "0" and "0"
            Assert.True(s.Until(() => UserAccountManager.instance.addressesDropdown.options.Count == 2));
            Do(s, "click closeNewAddressPanelBtn", "wait 1");
            string added = UserAccountManager.instance.addressesDropdown.options[1].text;
            Assert.StartsWith("Irbid, University District, ", added);
            Assert.EndsWith(", 0, 0", added);
            // Last is the newest stored address, the one just posted.
            var posted = JArray.Parse(ServerFile(s, "addresses.json")).Last;
            Assert.Equal(("0", "0"), ((string)posted["building"], (string)posted["floor"]));

            // Choosing the second option fills the edit fields with that address.
            s.Run("choose addressesDropdown 1");
            Assert.Equal("0", Text("uInput_Building"));
            Do(s, "type uInput_Building 9", "click applyChangesBtn");
            Assert.True(s.Until(() => UserAccountManager.instance.addressesDropdown.options.Any(o => o.text.EndsWith(", 9, 0"))));
            // Applying the change updates both the dropdown text and the building stored on the
            // server.
            Assert.Contains("\"building\": \"9\"", ServerFile(s, "addresses.json"));

            Do(s, "choose addressesDropdown 1", "click deleteAddressBtn");
            Assert.True(s.Until(() => UserAccountManager.instance.addressesDropdown.options.Count == 1));
            // After the delete one option is left, and the local cache no longer holds the edited
            // address.
            Assert.DoesNotContain("\"building\": \"9\"", File.ReadAllText(Local(s, "Addresses.json")));
        }

        [Fact]
        public void EachSignInListsThatUsersOwnAddresses()
        {
            using var s = new Session();
            string users = Path.Combine(s.ServerData, "users.json"), addresses = Path.Combine(s.ServerData, "addresses.json");
            // Replaces every status 1 in the file, so every inactive seeded user becomes active.
            File.WriteAllText(users, File.ReadAllText(users).Replace("\"status\": 1", "\"status\": 0"));   // newcomer active
            var rows = JArray.Parse(File.ReadAllText(addresses));
            // Clones the first address and gives it id 2, user_id 2 and a different building and
            // floor, so the second user has one address of their own.
            var own = (JObject)rows[0].DeepClone();
            own["id"] = 2; own["user_id"] = 2; own["building"] = "5"; own["floor"] = "2";
            rows.Add(own);
            File.WriteAllText(addresses, rows.ToString());
            // The program starts again after the server files have been changed.
            s.Start();
            SignInCustomer(s);
            // The customer sees a single address, id 1, and not the clone.
            Assert.True(s.Until(() => UserAccountManager.instance.addressesDropdown.options.Count == 1 && AddressManager.ins.selectedAddress.id == 1));

            LogOut(s);
            SignIn(s, "newcomer", "1234");
            // After the other user signs in, the selected address switches to id 2 and the
            // dropdown lists only that user's building and floor.
            Assert.True(s.Until(() => AddressManager.ins.selectedAddress.id == 2));
            Assert.Contains("options=[Amman, Abdoun, Cairo St, 5, 2]", s.Show("addressesDropdown"));
        }

        [Fact]
        public void ChangePasswordChecksBothFieldsAndTheNewOneSignsIn()
        {
            using var s = new Session();
            SignInCustomer(s);
            Do(s, "click Btn_ChangePassword", "click uChangePassBtn");
            // Empty fields are rejected before any request is sent.
            Assert.Equal("Fill all password fields", Text("txtPassStatus"));
            Do(s, "type uInput_NewPass abcd", "type uInput_ConfirmPass abce", "click uChangePassBtn");
            Assert.Equal("The entered passwords are not identical", Text("txtPassStatus"));
            Do(s, "type uInput_ConfirmPass abcd", "click uChangePassBtn");
            // On success the new password is saved in PlayerPrefs, copied into the login field and
            // stored on the server.
            Assert.True(s.Until(() => PlayerPrefs.GetString("Pass") == "abcd"));
            Assert.Equal("abcd", Text("Input_Password"));
            Assert.Contains("\"pass\": \"abcd\"", ServerFile(s, "users.json"));

            LogOut(s);
            SignIn(s, "customer", "abcd");
            Assert.True(s.Until(() => Login.isLoggedIn && Active("Store_Frame")));
        }

        [Fact]
        public void MyOrdersListsTheOrdersAndShowsTheDetails()
        {
            using var s = new Session();
            SignInCustomer(s);
            int fetches = 0;
            // Each fetch is counted by its log line, so the polling rate can be measured.
            Player.Logged += (_, text) => { if (text.Contains("Refresh Orders List")) fetches++; };
            s.Run("click myOrdersBtn");
            Assert.True(s.Until(() => UserAccountManager.instance.OrdersContainer.transform.childCount == 1));
            var row = UserAccountManager.instance.OrdersContainer.transform.GetChild(0).GetComponent<OrderUI>();
            Assert.Equal("1", row.orderIdText.text);
            Assert.Equal("2025-01-15 10:00:00", row.createTimeText.text);
            Assert.Equal("Preparing", row.statusText.text);
            // Preparing is shown in this color.
            Assert.Equal(new Color32(145, 80, 0, 255), (Color32)row.statusText.color);
            s.Run("wait 6");
            // Within six seconds at least two fetches happen: the one made on opening and at least
            // one more from polling.
            Assert.True(fetches >= 2);

            // The row is looked up again because a refresh may have rebuilt the list.
            row = UserAccountManager.instance.OrdersContainer.transform.GetChild(0).GetComponent<OrderUI>();
            s.Run("click " + row.gameObject.name);
            Assert.True(Active("Order_Details_Panel"));
            // With no discount, tax or delivery cost the total equals the price: 2 items at 3.35
            // give 6.70 JD.
            Assert.Equal("6.70 JD|0%|0%|0.00 JD|6.70 JD|2025-01-15 10:00:00|Preparing",
                string.Join("|", new[] { "txtPrice", "txtDiscount", "txtTax", "txtDelivCost", "txtTotal", "txtOrderTime", "txtStatus" }.Select(Text)));
            var line = UserAccountManager.instance.OrderItemsContainer.transform.GetChild(0);
            Assert.Equal("Coffee|Qty: 2|Price: 3.35", string.Join("|", new[] { "txt_Name", "txt_Qty", "txt_Price" }.Select(n => line.Find(n).GetComponent<Text>().text)));
            // The thumbnail loads after the row is built, so its texture is polled.
            Assert.True(s.Until(() => line.Find("Thumb").GetComponent<RawImage>().texture != null));

            s.Run("click accountDetailsBtn");   // the polling stops with the tab closed, and starts again with it
            s.Run("wait 6");
            // Counting starts after a first wait so that any fetch already in flight can finish;
            // the next six seconds must then add none.
            int stopped = fetches;
            s.Run("wait 6");
            Assert.Equal(stopped, fetches);
            s.Run("click myOrdersBtn");
            Assert.True(Active("OrdersTab") && fetches > stopped);
        }

        // ------------------------------------------------------------------ issue 11.1

        [Fact]
        public void XRPutsTheCanvasInWorldSpaceAndOpensTheWebGLLink()
        {
            using var s = new Session(xr: true);
            var canvas = Commands.Target("Canvas").GetComponent<Canvas>();
            // In XR the canvas is in world space and uses the XR camera.
            Assert.Equal(RenderMode.WorldSpace, canvas.renderMode);
            Assert.False(Active("Main Camera"));
            Assert.Equal("XR Main Camera", canvas.worldCamera.name);
            // Only the XR input module is left enabled, so pointer input comes from XR.
            Assert.False(EventSystem.current.GetComponent<InputSystemUIInputModule>().enabled);
            Assert.True(EventSystem.current.GetComponent<XRUIInputModule>().enabled);
            Assert.True(Active("Btn_Quit"));
            var logs = new List<string>();
            Player.Logged += (_, text) => logs.Add(text);
            s.Run("click Btn_OpenWebGL");
            // Opening the link is detected through a log line that contains the download address.
            Assert.Contains(logs, l => l.Contains("https://vrshop.example/downloads/VStore(Webgl)"));
        }
    }
}
