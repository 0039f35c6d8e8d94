/*
 * Drives the ItemsEditor scene and the SQL_Test and ServerTest scripts through a Session, using
 * the host's text commands (type, click, choose, toggle, pick, attach) and polling with Until
 * until the scene reaches an expected state. Results are then checked in the files the server
 * writes under ServerData and in the local files under the StoreDirectory paths. SignIn and
 * General bring the editor to a ready state before a test acts. Click clears the status, clicks,
 * waits for one exact message and then two more seconds. Logs collects log lines through
 * Player.Logged, and each test owns a Session in a using block, so its server and folders go away
 * with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using StoreManeger;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The ItemsEditor scene (issue 10) and the two check scripts ServerTest and SQL_Test (issue 12).</summary>
    public class ItemsEditorTests
    {
        // A 1x1 png and a placeholder bundle in the stand-in's format, as a user's files to pick.
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
        const string Bundle = "UNITYSTANDIN-ASSETBUNDLE\nasset: Milk\nmaterials: Milk_Main\n";

        static ItemsEditor Ed => ItemsEditor.ins;
        /// <summary>
        /// Reads a field of the current editor by name through Build.Get, so tests reach fields
        /// that are not public; Ed is looked up on every call, so after a scene reload it gives the
        /// new instance.
        /// </summary>
        static T F<T>(string field) => Build.Get<T>(Ed, field);
        /// <summary>
        /// Option texts in display order; their count also serves as a load signal, e.g. 4 once the
        /// four items have come in.
        /// </summary>
        static string[] Options(string dropdown) => F<TMP_Dropdown>(dropdown).options.Select(o => o.text).ToArray();
        static string Text(string input) => F<TMP_InputField>(input).text;
        /// <summary>
        /// Text of the selected type option, e.g. "11" for Corn Flakes and "0" for Coffee in these
        /// tests.
        /// </summary>
        static string Type => F<TMP_Dropdown>("dropdownType").options[F<TMP_Dropdown>("dropdownType").value].text;

        /// <summary>Signs in through LoginMenu on desktop and waits for the editor to be ready.</summary>
        static Session SignIn(string user, Session s = null)
        {
            // Reuses a session whose server data a test has already changed, otherwise starts a
            // fresh one.
            s ??= new Session();
            s.Run("type Login.Input_User " + user);
            s.Run("type Login.Input_Password admin");
            s.Run("click Login.Btn_Login");
            // The scene name alone is not enough: the editor also needs its instance, an
            // interactable BtnLoginStore and both type options before commands act on it.
            Assert.True(s.Until(() => SceneManager.GetActiveScene().name == "ItemsEditor" && Ed != null && Ed.BtnLoginStore.interactable
                && Options("dropdownType").Length == 2), "the editor did not open");
            return s;
        }

        static Session General(string user = "superadmin")
        {
            var s = SignIn(user);
            s.Run("click BtnGeneralItems");
            // Waits for the four general items and for Frame_Cover to be hidden again before the
            // test goes on.
            Assert.True(s.Until(() => Options("dropdownItems").Length == 4 && !Ed.Frame_Cover.activeSelf));
            return s;
        }

        /// <summary>
        /// Path is relative to the server's data folder, e.g. "store_data/1.json".
        /// </summary>
        static string Server(Session s, string path) => File.ReadAllText(Path.Combine(s.ServerData, path));

        /// <summary>A user's file, in the session's folder (removed with it).</summary>
        static string Temp(Session s, string name, byte[] data)
        {
            // Written next to PlayerData, in the session's root, so Session.Dispose deletes it
            // with the rest.
            string path = Path.Combine(Path.GetDirectoryName(s.PlayerData), name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>Clicks a button and waits for the status it should show (cleared first, as the same text may stand).</summary>
        static void Click(Session s, string button, string status)
        {
            Ed.txt_Status.text = "";
            s.Run("click " + button);
            // The failure message carries the status actually shown, to tell a wrong message from
            // no message.
            Assert.True(s.Until(() => Ed.txt_Status.text == status), button + " did not show " + status + ": " + Ed.txt_Status.text);
            s.Run("wait 2"); // the rest of the job: the lists fetched again, the store items uploaded
        }

        /// <summary>Go to store (Load_Store) opens the Supermarket of that store's type in admin mode.</summary>
        static void GoesToStore(Session s, string button, string store)
        {
            s.Run("click " + button);
            Assert.True(s.Until(() => SceneManager.GetActiveScene().name == "Supermarket"));
            Assert.True(Switch_Mode.isAdmin);
            Assert.Equal(store, Login.ins.Selected_Store);
            // "(Clone)" is the suffix Unity gives instantiated objects, so this waits for the
            // store prefab's instance.
            Assert.True(s.Until(() => Player.Find(store + "(Clone)") != null), "the store was not built");
        }

        [Fact]
        public void StoreAdminOpensTheEditorOnItsStoreAndGoesToTheStore()
        {
            using var s = SignIn("admin1");
            // A store admin gets its store's item list (dropdownItemsSort) at once, with no store
            // to pick.
            Assert.True(s.Until(() => Options("dropdownItemsSort").Length == 4));
            Assert.False(Ed.SelectStoreSection.activeSelf);
            Assert.True(Ed.ButtonsSection.activeSelf && Ed.BtnEditYouritem.activeSelf && Ed.BtnGotoStore.activeSelf);
            Assert.False(Ed.BtnGeneralItems.activeSelf);
            Assert.Equal(new[] { "Coffee", "Milk", "Corn Flakes", "Orange Juice" }, Options("dropdownItems"));
            Assert.Equal(new[] { "Coffee", "Milk", "Corn Flakes", "Orange Juice" }, Options("dropdownItemsSort"));
            // AdminOwn 1 matches Store_1, the store checked below.
            Assert.Equal(1, Login.ins.AdminOwn);

            GoesToStore(s, "BtnGotoStore", "Store_1");
        }

        [Fact]
        public void AnAdminOfAnotherStoreEditsAndGoesToThatStore()
        {
            using var s = new Session();
            // Replace changes every occurrence of the exact text "\"own\": 1," in users.json to
            // own 2; if the file's spacing differed nothing would change and the AdminOwn assert
            // would fail.
            File.WriteAllText(Path.Combine(s.ServerData, "users.json"), Server(s, "users.json").Replace("\"own\": 1,", "\"own\": 2,"));
            s.Start(); // admin1 now owns store 2
            SignIn("admin1", s);
            Assert.Equal(2, Login.ins.AdminOwn);
            Assert.Equal("2", StoreData.ins.theStore.boards[0].type);
            Assert.True(s.Until(() => Options("dropdownItemsSort").Length == 4 && !Ed.Frame_Cover.activeSelf));
            s.Run("choose ItemsEditor.dropdownItemsSort Corn Flakes");
            s.Run("type ItemsEditor.inputPrice 2.75");
            Click(s, "BtnUpdate2", "Item updated successfully");
            // The price lands only in store 2's file, not in store 1's.
            Assert.Contains("2.75", Server(s, "store_data/2.json"));
            Assert.DoesNotContain("2.75", Server(s, "store_data/1.json"));

            GoesToStore(s, "BtnGotoStore", "Store_2");
        }

        [Fact]
        public void AdminOfAllStoresPicksAStoreBeforeGoingToIt()
        {
            using var s = SignIn("superadmin");
            Assert.True(Ed.SelectStoreSection.activeSelf);
            Assert.False(Ed.ButtonsSection.activeSelf);
            Assert.Equal(new[] { "Fresh Market", "City Mart", "Old Corner Shop" }, Options("dropdownStores"));

            s.Run("type ItemsEditor.inputCode C009");
            s.Run("type ItemsEditor.inputCode2 C009");
            s.Run("choose ItemsEditor.dropdownStores City Mart");
            // Choosing City Mart loads that store, which shows as AdminOwn 2 and an interactable
            // BtnLoginStore.
            Assert.True(s.Until(() => Ed.BtnLoginStore.interactable && Login.ins.AdminOwn == 2));
            Assert.Equal("2", StoreData.ins.theStore.boards[0].type);
            Assert.True(File.Exists(StoreDirectory.LocalAssetsPath + "items-2.json"));
            Assert.Equal("", Text("inputCode2"));   // ClearInputs2 clears the store item's code ...
            Assert.Equal("C009", Text("inputCode")); // ... and leaves the general one

            GoesToStore(s, "BtnLoginStore", "Store_2");
        }

        [Fact]
        public void QuitEditorSignsOutToTheLoginMenu()
        {
            using var s = SignIn("admin1");
            s.Run("click BtnQuit");
            Assert.True(s.Until(() => SceneManager.GetActiveScene().name == "LoginMenu" && Login.ins != null));
            Assert.False(Login.isLoggedIn);
            Assert.False(PlayerPrefs.HasKey("User"));
        }

        [Fact]
        public void ChoosingAGeneralItemShowsItsFieldsThumbAndImage()
        {
            using var s = General();
            s.Run("choose ItemsEditor.dropdownItems Corn Flakes");
            // Corn Flakes shows a preview that is neither placeholder icon; Coffee below goes back
            // to BundleIcon, by their types 11 and 0.
            Assert.True(s.Until(() => Ed.BundlePreview.sprite != Ed.BundleIcon.sprite && Ed.BundlePreview.sprite != Ed.ImageIcon.sprite));
            Assert.Equal(new[] { "C003", "Corn Flakes", "Morning", "0.375", "Breakfast cereal" },
                new[] { "inputCode", "inputName", "inputBrand", "inputWeight", "inputDesc" }.Select(Text));
            Assert.Equal("11", Type);
            Assert.NotSame(Ed.ThumbImg.sprite, Ed.ImgPreview.sprite);
            Assert.NotSame(Ed.NoThumbImg.sprite, Ed.ImgPreview.sprite);

            s.Run("choose ItemsEditor.dropdownItems Coffee");
            Assert.True(s.Until(() => Ed.BundlePreview.sprite == Ed.BundleIcon.sprite));
            Assert.Equal("0", Type);
        }

        [Fact]
        public void AddingAGeneralItemNeedsEveryFieldAndAddsItToTheStore()
        {
            using var s = General();
            s.Run("click BtnAdd");
            Assert.True(Ed.AddNewSection.activeSelf);
            s.Run("type ItemsEditor.inputCode C005");
            // With only the code filled in, the add is refused and nothing reaches
            // items_info.json.
            Click(s, "BtnAddNew", "Please fill all fields correctly");
            Assert.DoesNotContain("C005", Server(s, "items_info.json"));

            foreach (var (field, value) in new[] { ("inputName", "Tea"), ("inputBrand", "Leaf"), ("inputWeight", "0.2"), ("inputWidth", "0.1"), ("inputHeight", "0.15"), ("inputDepth", "0.05") })
                s.Run($"type ItemsEditor.{field} {value}");
            s.Run("click BtnAddNew");
            // The new item becomes a fifth option, at index 4, selected, with its code in
            // inputCode.
            Assert.True(s.Until(() => Options("dropdownItems").Length == 5 && F<TMP_Dropdown>("dropdownItems").value == 4 && Text("inputCode") == "C005"));
            Assert.Contains("\"Tea\"", Server(s, "items_info.json"));
            // The store data upload follows the add, so the server file is polled rather than read
            // once.
            Assert.True(s.Until(() => Server(s, "store_data/1.json").Contains("C005")));
            var added = StoreData.ins.storeItems.Single(i => i.code == "C005");
            // The added store item takes price "1.00" and layers "1".
            Assert.Equal(("1.00", "1"), (added.price, added.layers));
            Assert.Contains("C005", File.ReadAllText(StoreDirectory.LocalAssetsPath + "items-1.json"));
        }

        [Fact]
        public void UpdatingAndDeletingAGeneralItemReachTheServer()
        {
            using var s = General();
            s.Run("choose ItemsEditor.dropdownItems Milk");
            s.Run("type ItemsEditor.inputBrand New Farm");
            // The status must match character for character, backquote included.
            Click(s, "BtnUpdate", "Item`s data updated successfully");
            Assert.Contains("New Farm", Server(s, "items_info.json"));


            s.Run("choose ItemsEditor.dropdownItems Milk");
            Click(s, "BtnDelete", "Item`s data updated successfully");
            // Deleting Milk leaves three general items.
            Assert.Equal(3, Options("dropdownItems").Length);
            Assert.DoesNotContain("C002", Server(s, "items_info.json"));
            // The delete also removes Milk's thumb on the server.
            Assert.False(File.Exists(Path.Combine(s.ServerData, "vr_store_res/assetthumpsimg/C002.png")));

            // The store list still shows Milk (the local items info keeps it): it shows Milk's own type.
            s.Run("click BtnEditYouritem");
            s.Run("choose ItemsEditor.dropdownItemsSort Milk");
            // Code, price and type read back as a tuple in one assert.
            Assert.Equal(("C002", "1.20", "0"), (Text("inputCode2"), Text("inputPrice"), Type));

            // Only the server stops; the editor keeps running and gets failed requests from here
            // on.
            s.Server.Dispose(); // the server gone: the error texts show, and the cover goes down
            s.Run("click BtnGeneralItems");
            Assert.True(s.Until(() => Ed.txt_Status.text == "Error loading items, please try later" && !Ed.Frame_Cover.activeSelf));
            Click(s, "BtnUpdate", "Error updating data, please try later");
        }

        /// <summary>Chooses a general item and picks a file in the dialog that the button opens.</summary>
        static void Pick(Session s, string item, string button, string file)
        {
            s.Run("choose ItemsEditor.dropdownItems " + item);
            s.Run("click " + button);
            // The pick command hands the file to the dialog the button opened.
            s.Run("pick " + file);
        }

        [Fact]
        public void UpdateThumbsUploadsTheThumbAndTheBundleOrImageByType()
        {
            using var s = General();
            string png = Temp(s, "thumb.png", Png), bundle = Temp(s, "milk.bundle", System.Text.Encoding.UTF8.GetBytes(Bundle));
            string serverRes = Path.Combine(s.ServerData, "vr_store_res");
            // With tgl_UpdateThumbs on, the update also uploads the picked thumb and bundle or
            // image.
            s.Run("toggle tgl_UpdateThumbs on");
            Pick(s, "Milk", "BtnChangeThumb", png);
            // A width of 1 shows the picked png was loaded into the preview.
            Assert.Equal(1, Ed.ImgPreview.sprite.texture.width);
            Click(s, "BtnUpdate", "Item`s data updated successfully");
            byte[] thumb = File.ReadAllBytes(Path.Combine(serverRes, "assetthumpsimg/C002.png"));
            Assert.Equal(thumb, File.ReadAllBytes(StoreDirectory.LocalAssetItemsThumpPath + "C002.png"));
            // Differs from the seed copy under AppContext.BaseDirectory, so the upload replaced
            // the server file.
            Assert.NotEqual(thumb, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "seed/vr_store_res/assetthumpsimg/C002.png")));
            Assert.StartsWith("UNITYSTANDIN-ASSETBUNDLE", File.ReadAllText(Path.Combine(serverRes, "assetbundles/win/C002.bundle"))); // the thumb went up as no bundle

            // The OS choice sets the server folder, so the next bundle goes to
            // assetbundles/android.
            s.Run("choose ItemsEditor.dropdownBundleOS android");
            Pick(s, "Milk", "BtnChangeBundle", bundle); // Milk again: the update selected the last item
            Click(s, "BtnUpdate", "Item`s data updated successfully");
            // The bundle reaches the server byte for byte as picked.
            Assert.Equal(Bundle, File.ReadAllText(Path.Combine(serverRes, "assetbundles/android/C002.bundle")));

            // Corn Flakes has type 11, so the file picked with BtnChangeBundle is an image, sent
            // to assetbundlesimg rather than assetbundles.
            Pick(s, "Corn Flakes", "BtnChangeBundle", png);
            Assert.Equal(1, Ed.BundlePreview.sprite.texture.width);
            Click(s, "BtnUpdate", "Item`s data updated successfully");
            byte[] image = File.ReadAllBytes(Path.Combine(serverRes, "assetbundlesimg/C003.png"));
            Assert.Equal(image, File.ReadAllBytes(StoreDirectory.LocalAssetBundlesImgPath + "C003.png")); // where the store reads it
            // The item image and the thumb are kept as separate files.
            Assert.NotEqual(image, File.ReadAllBytes(StoreDirectory.LocalAssetItemsThumpPath + "C003.png"));
        }

        [Fact]
        public void UpdatingAStoreItemWritesAndUploadsTheStoreItems()
        {
            using var s = SignIn("admin1");
            Assert.True(s.Until(() => Options("dropdownItemsSort").Length == 4 && !Ed.Frame_Cover.activeSelf));
            s.Run("choose ItemsEditor.dropdownItemsSort Corn Flakes");
            Assert.Equal(("C003", "11"), (Text("inputCode2"), Type));
            s.Run("type ItemsEditor.inputPrice 2.75");
            Click(s, "BtnUpdate2", "Item updated successfully");
            // The local items-1.json holds the price as a JSON string.
            Assert.Contains("\"price\":\"2.75\"", File.ReadAllText(StoreDirectory.LocalAssetsPath + "items-1.json"));
            Assert.Contains("2.75", Server(s, "store_data/1.json"));
        }

        /// <summary>Runs one command on the LoginMenu once it has woken, and gives the log lines that follow.</summary>
        static List<string> Logs(Session s, string command, string expect)
        {
            var logs = new List<string>();
            Action<LogType, string> log = (type, text) => logs.Add(text);
            // Subscribed before the command runs so no line is missed, and removed in finally so
            // handlers don't pile up across tests.
            Player.Logged += log;
            try
            {
                s.Run(command);
                // The result of Until is ignored; if the line never came within 10 seconds, the
                // caller's asserts fail instead.
                s.Until(() => logs.Any(l => l.Contains(expect)), 10);
            }
            finally { Player.Logged -= log; }
            return logs;
        }

        [Fact]
        public void SqlTestSendsItsOrderToTheServer()
        {
            using var s = new Session();
            var logs = Logs(s, "attach SQL_Test", "Order sent successfully!");
            string line = logs.Single(l => l.StartsWith("Order sent successfully! Server response: "));
            // The order id is the last space-separated word of the response line.
            string id = line.Substring(line.LastIndexOf(' ') + 1);
            var order = Newtonsoft.Json.Linq.JArray.Parse(Server(s, "orders.json")).Single(o => (string)o["id"] == id);
            // user_id 8 and the order_items JSON string are what SQL_Test sent.
            Assert.Equal((8, "[{\"ItemName\":\"Coffee -Ex C\",\"quantity\":1,\"price\":3.35}]"), ((int)order["user_id"], (string)order["order_items"]));
        }

        [Fact]
        public void ServerTestUploadsItsStoreFile()
        {
            using var s = new Session();
            string file = Temp(s, "store.json", System.Text.Encoding.UTF8.GetBytes("{\"store\":\"test\"}"));
            // storeJson= passes the file path to the attached script.
            var logs = Logs(s, "attach ServerTest storeJson=" + file, "Form upload complete!");
            Assert.Contains("Form upload complete!", logs);
            // The server stored the uploaded body unchanged at api/store/TestingStoreFile.
            Assert.Equal("{\"store\":\"test\"}", Server(s, "api/store/TestingStoreFile"));
        }
    }
}
