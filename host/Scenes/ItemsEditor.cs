// The ItemsEditor scene, as its scene file would hold it: the editor canvas (store picker, menu,
// general-item and store-item frames, previews, the cover with its status), the managers the
// editor reaches through their static ins, and an EventSystem. StoreData, StoreDirectory and the
// other DontDestroyOnLoad objects come alive from LoginMenu.
using System.Collections.Generic;
using System.Reflection;
using StoreManeger;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using B = Host.Build;

namespace Host
{
    public static class ItemsEditorScene
    {
        static readonly string[] GeneralFields = { "inputCode", "inputName", "inputBrand", "inputWeight", "inputWidth", "inputHeight", "inputDepth", "inputDesc", "inputNote" };
        static readonly string[] StoreFields = { "inputCode2", "inputP_D", "inputE_D", "inputPrice", "inputDprt", "inputCate", "inputParent", "inputDesc2", "inputNote2", "inputLayer" };

        public static void Build(Options o)
        {
            B.Obj("EventSystem").AddComponent<EventSystem>();

            // The scripts the editor reaches through their static ins. StoreDataUploader keeps its
            // own object alive (DontDestroyOnLoad), so it sits on a root of its own.
            var managers = B.Obj("Managers");
            managers.AddComponent<BundleThumbsManager>();
            managers.AddComponent<TrackProgress>();
            managers.AddComponent<StoreData_Fetcher>();
            managers.AddComponent<JSONComparer>();
            managers.AddComponent<AssetsDownloader>();
            B.Obj("StoreDataUploader").AddComponent<StoreDataUploader>();

            var canvas = B.UI<Canvas>("Canvas", (Transform)null).gameObject;
            var editor = canvas.AddComponent<ItemsEditor>();
            // The inspector's assignment: the editor's field of the object's name gets it (the object
            // itself for a GameObject field).
            T wire<T>(T c) where T : Component
            {
                if (typeof(ItemsEditor).GetField(c.gameObject.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f)
                    f.SetValue(editor, f.FieldType == typeof(GameObject) ? c.gameObject : c);
                return c;
            }
            GameObject panel(string name, GameObject parent, bool active = true) => wire(B.UI<RectTransform>(name, parent, active)).gameObject;
            Button button(string name, GameObject parent, string label, bool active = true) => wire(B.Button(name, parent, label, active));
            T ui<T>(string name, GameObject parent) where T : Component => wire(B.UI<T>(name, parent));
            void image(string name, GameObject parent, Sprite sprite) => ui<Image>(name, parent).sprite = sprite;
            var inputs = new List<TMP_InputField>();
            void fields(string[] names, GameObject parent)
            {
                foreach (string name in names) inputs.Add(ui<TMP_InputField>(name, parent));
            }

            // The admin of all stores picks a store here first.
            var select = panel("SelectStoreSection", canvas);
            ui<TMP_Dropdown>("dropdownStores", select);
            button("BtnLoginStore", select, "Go to store").onClick.AddListener(editor.Load_Store);

            // The menu: its buttons are shown by the editor as the admin and platform allow.
            var menu = panel("Menu", canvas);
            var editYour = button("BtnEditYouritem", menu, "Edit your items", false);
            var general = button("BtnGeneralItems", menu, "General items", false);
            var gotoStore = button("BtnGotoStore", menu, "Go to store", false);
            gotoStore.onClick.AddListener(editor.Load_Store);
            button("BtnQuit", menu, "Quit editor").onClick.AddListener(editor.QuitEditor);

            // The editor's frames: the general items and the store's items, with the shared previews.
            var sections = panel("ButtonsSection", canvas, false);
            var info = panel("Frame_ItemInfo", sections, false);
            var sort = panel("Frame_ItemSort", sections);
            void show(GameObject on, GameObject off) { editor.Show_Editor_Buttons(); on.SetActive(true); off.SetActive(false); }
            editYour.onClick.AddListener(() => show(sort, info));
            general.onClick.AddListener(() => show(info, sort));

            ui<TMP_Dropdown>("dropdownItems", info);
            fields(GeneralFields, info);
            var main = panel("MainButtonSection", info);
            button("BtnAdd", main, "Add new");
            button("BtnUpdate", main, "Update");
            button("BtnDelete", main, "Delete");
            var addNew = panel("AddNewSection", info, false);
            button("BtnAddNew", addNew, "Save new item");
            button("BtnCancel", addNew, "Cancel");

            ui<TMP_Dropdown>("dropdownItemsSort", sort);
            fields(StoreFields, sort);
            button("BtnAdd2", sort, "Add new");
            button("BtnUpdate2", sort, "Update");
            button("BtnDelete2", sort, "Delete");

            // Sprites the designer assigned: the thumbnail placeholders and the bundle / 2D image icons.
            var icons = panel("Icons", canvas, false);
            Sprite thumb = Icon("Thumb"), noThumb = Icon("NoThumb"), bundle = Icon("BundleIcon"), picture = Icon("ImageIcon");
            image("ThumbImg", icons, thumb);
            image("NoThumbImg", icons, noThumb);
            image("BundleIcon", icons, bundle);
            image("ImageIcon", icons, picture);

            var preview = panel("Preview", sections);
            ui<TMP_Dropdown>("dropdownType", preview);
            ui<Toggle>("tgl_UpdateThumbs", preview);
            var thumbs = panel("ThumbUploadSection", preview);
            image("ImgPreview", thumbs, thumb);
            button("BtnChangeThumb", thumbs, "Change thumb");
            var img = panel("ImgUploadSection", preview);
            image("BundlePreview", img, bundle);
            ui<TMP_Dropdown>("dropdownBundleOS", img);
            button("BtnChangeBundle", img, "Change bundle / image");

            // The cover over the editor while it works, with the load / tick / error images and texts.
            var cover = panel("Frame_Cover", canvas, false);
            panel("ImgLoad", cover);
            panel("ImgTick", cover, false);
            panel("ImgError", cover, false);
            wire(B.Text("txt_Status", cover));
            wire(B.Text("txtProgress", cover));
            editor.inputFields = inputs;
        }

        static Sprite Icon(string name)
        {
            var sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
