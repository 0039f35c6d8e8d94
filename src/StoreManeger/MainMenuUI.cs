using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;

namespace StoreManeger
{
    public class MainMenuUI : MonoBehaviour
    {
        public static MainMenuUI ins;

        public GameObject StoreData_Load_UI;
        public Text txt_Loading_Status;
        void Awake()
        {
            ins = this;

            StartCoroutine(Check_Store_Is_Loaded());

        }

        IEnumerator Check_Store_Is_Loaded()
        {
            yield return new WaitUntil(() => StoreData.ins.storeDataIsLoaded);

            if (!string.IsNullOrEmpty(Login.ins.Input_User.text) && !string.IsNullOrEmpty(Login.ins.Input_Password.text) && PlayerPrefs.HasKey("User"))
            {
                yield return StartCoroutine(Login.ins.User_Login(Login.ins.Input_User.text, Login.ins.Input_Password.text));
            }
            StoreData_Load_UI.SetActive(false);

            Login.ins.Get_Tutorial_Info();
        }
        private void Update()
        {
            if (txt_Loading_Status != null)
            {
                if (string.IsNullOrEmpty(StoreData.ins.Status))
                {
                    txt_Loading_Status.text = "Loading ... please wait";
                }
                else
                {
                    txt_Loading_Status.text = ($"{StoreData.ins.Status}");
                }
            }
        }
        public void Refresh()
        {
            StartCoroutine(Refreshing());
        }

        public IEnumerator Refreshing()
        {

            StoreData_Load_UI.SetActive(true);
            StoreData.ins.storeDataIsLoaded = false;

            Login.ins.Btn_Login.interactable = true;
            Login.ins.Img_Load.SetActive(false);

            yield return StartCoroutine(VersionChecker.ins.CheckVersions());

            yield return StartCoroutine(AvatarDownloader.ins.LoadCharThumbs());

            yield return new WaitForSeconds(1);
            StoreData_Load_UI.SetActive(false);

        }
    }
}
