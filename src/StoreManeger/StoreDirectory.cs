/*
 * Resolves every local and remote asset path the app uses, once, when this component wakes. It
 * records the running platform, builds the local persistent-data folder tree, creating any missing
 * directories, and derives web paths from the inspector's domain and folder fields. It also
 * chooses the production or development PHP script folder. The results are static fields, so every
 * other component reads them after this Awake has run.
 */
using System.IO;
using UnityEngine;

namespace StoreManeger
{
    public class StoreDirectory : MonoBehaviour
    {

        public static string defaultAvatar = "Brian";

        public enum EnvironmentMode
        {
            Production,
            Development,
        }
        public static Vector2 ScrRes;
        public static string storeName;
        public static string platform;
        /// <summary>
        /// All path statics start null; they are valid only after BuildProjectPaths has run.
        /// </summary>
        public static string LocalAssetsPath, WebAssetsPath , API_Path;

        public static string WebAssetBundlesPath , LocalAssetBundlesPath;
        public static string WebAssetBundlesImgPath , LocalAssetBundlesImgPath;
        public static string WebAssetItemsThumpPath , LocalAssetItemsThumpPath;
        public static string WebAssetStoresLogosPath , LocalAssetStoresLogosPath;
        public static string PhpPath;
        public static string AvatarPath; //for local dir
        public static string webAvatarPath; // For webGL /AvatarPatht/webgl/
        public string store_name = "";
        public string domain = "http://localhost/";
        public string API_domain = "https://data.store.example";
        public string subFolder = "vr_store_res";

        public string assetBundlesFolder = "assetbundles";
        public string assetBundlesImgFolder = "assetbundlesimg";
        public string assetItemsThumpFolder = "assetthumpsimg";
        public string storsLogosFolder   = "stores/logos";
        public string avatarFolder = "characters";
        
        public static string boardsJsonFileName = "boards";
        public static string shelvesJsonFileName = "shelves";
        public static string itemsJsonFileName = "items";
        public static string itemsInfoJsonFileName = "items_info";
        public static string itemsHashFileName = "hash.json";

        public static string XamppServer = "http://localhost/";

        public EnvironmentMode mode;

        private void Awake() {

            // Platforms not listed leave platform unset, which then appears in the asset bundle
            // and avatar web paths.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    platform = "android";
                    break;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    platform = "win";
                    break;
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    platform = "mac";
                    break;
                case RuntimePlatform.WebGLPlayer:
                    platform = "webgl";
                    break;
            }

            // Runs after platform is known, because several web paths include it.
            BuildProjectPaths();
        }

        /// <summary>
        /// Expected to run once per component: it appends trailing slashes to the folder fields, so
        /// a second run would double them.
        /// </summary>
        void BuildProjectPaths() {

            storeName = store_name;
            // After this, subFolder ends with "/", so LocalAssetsPath and WebAssetsPath end with a
            // separator and later names can be appended directly.
            subFolder += "/";
            //Key Paths
            WebAssetsPath = domain + "/" + subFolder;
            API_Path = API_domain;

            //Final Paths
            LocalAssetsPath = Application.persistentDataPath + "/" + subFolder;

            // CreateDirectory builds any missing parent folders, so nested names such as
            // stores/logos are created in one call.
            if(!Directory.Exists(LocalAssetsPath)) {
                Directory.CreateDirectory(LocalAssetsPath);
            }
            if(!Directory.Exists(LocalAssetsPath + assetBundlesFolder)){
                Directory.CreateDirectory(LocalAssetsPath + assetBundlesFolder);
            }
            if(!Directory.Exists(LocalAssetsPath + assetBundlesImgFolder)){
                Directory.CreateDirectory(LocalAssetsPath + assetBundlesImgFolder);
            }

            if(!Directory.Exists(LocalAssetsPath + assetItemsThumpFolder)){
                Directory.CreateDirectory(LocalAssetsPath + assetItemsThumpFolder);
            }

            if(!Directory.Exists(LocalAssetsPath + avatarFolder)){
                Directory.CreateDirectory(LocalAssetsPath + avatarFolder);
            }

            if(!Directory.Exists(LocalAssetsPath + storsLogosFolder)){
                Directory.CreateDirectory(LocalAssetsPath + storsLogosFolder);
            }
            
            // Slashes are added only after the directory checks, which use the bare folder names.
            assetBundlesFolder += "/";
            assetBundlesImgFolder += "/";
            assetItemsThumpFolder += "/";
            

            // Asset bundles and web avatars are split per platform on the server, so these two
            // paths include platform.
            WebAssetBundlesPath = WebAssetsPath + assetBundlesFolder + platform + "/";
            LocalAssetBundlesPath = LocalAssetsPath + assetBundlesFolder;

            WebAssetBundlesImgPath = WebAssetsPath + assetBundlesImgFolder;
            LocalAssetBundlesImgPath = LocalAssetsPath + assetBundlesImgFolder;

            WebAssetItemsThumpPath = WebAssetsPath + assetItemsThumpFolder;
            LocalAssetItemsThumpPath = LocalAssetsPath + assetItemsThumpFolder;

            WebAssetStoresLogosPath = WebAssetsPath + storsLogosFolder + "/";
            LocalAssetStoresLogosPath = LocalAssetsPath + storsLogosFolder + "/";
            
            AvatarPath = LocalAssetsPath + avatarFolder + "/";
            webAvatarPath = WebAssetsPath + avatarFolder + "/" + platform + "/";

            // Update the PhpPath based on the mode

            switch (mode)
                {
                    // PhpPath stays null if mode holds a value other than these two.
                    case EnvironmentMode.Production:
                        PhpPath = WebAssetsPath + "PHPScripts/" ;
                        break;

                    case EnvironmentMode.Development:
                        PhpPath = WebAssetsPath + "PHPScripts_dev/" ;
                        break;
                }

            Debug.Log("PhpPath: " + PhpPath);

        }
    }
}
