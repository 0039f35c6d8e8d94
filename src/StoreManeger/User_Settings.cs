/*
 * Runs the in-store settings panel and saves its choices to PlayerPrefs: lighting toggles, quality
 * level, render scale, tutorial image visibility and a movement key. Awake registers the singleton
 * and shows the admin-only texts only on a non-XR, non-Android build. Start wires the UI listeners
 * before GetSettings, so restored values that change a control run through those listeners. Escape
 * or the settings and close buttons toggle the panel, and closing saves. Logout saves, waits on
 * the basket and server coroutines, then loads the LoginMenu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NexusCharacterSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;

namespace StoreManeger
{
    public class User_Settings : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Other scripts reach the panel through this, so one instance is expected
        /// per scene.
        /// </summary>
        public static User_Settings ins;

        [Header("UI Objects")]
        public GameObject Settings_Panel;
        public GameObject _Lighting;
        public GameObject _Lighting_With_RP;
        public GameObject _Lighting_Local;
        public GameObject Tutorial_Frame;

        [Header("UI Buttons")]
        public Button Btn_Logout;
        public Button Btn_Settings;
        public Button Btn_Close;

        [Header("Choices (Toggle)")]
        public Toggle Light_Toggle;
        public Toggle Light_W_RP;
        public Toggle Light_W_Temp;
        public Toggle Light_Local;
        public Toggle Img_Toggle;
        public Toggle togglePerformant;
        public Toggle toggleBalanced;
        public Toggle toggleHighFidelity;

        [Header("Tutorial Images")]
        public Image Tutorial_Img;
        public Image Tutorial_Img_VR;

        [Header("Others")]
        public Slider renderScaleSlider;
        public Text txt_Render_Scale;
        public Text txt_server_update;
        public Text txt_Look_Dropdown;

        /// <summary>
        /// Static panel-open flag, shared by Update's Escape handling and Show_Settings.
        /// </summary>
        public static bool Is_Show_Settings;

        private void Awake()
        {
            ins = this;
            // Treats a build as the browser one when XR is off and the platform isn't Android. On
            // VR or Android both texts are hidden, whatever the admin flag says.
            if (!(XRSettings.enabled) && Application.platform != RuntimePlatform.Android) // Browser Build
            {
                if (Switch_Mode.isAdmin)
                {
                    txt_server_update.gameObject.SetActive(true);
                    txt_Look_Dropdown.gameObject.SetActive(true);
                }
                else
                {
                    txt_server_update.gameObject.SetActive(false);
                    txt_Look_Dropdown.gameObject.SetActive(true);
                }
            }
            else // VR
            {
                txt_server_update.gameObject.SetActive(false);
                txt_Look_Dropdown.gameObject.SetActive(false);
            }
        }

        public Dropdown keyDropdown;
        /// <summary>
        /// The dropdown index saved under "Key" points into this array, so reordering it changes
        /// which letter a saved index stands for.
        /// </summary>
        private string[] keyOptions = { "C", "X", "Z", "R", "V", "B" };

        public CharMovement.Key selectedKey;
        void Start()
        {
            //Rebind Player Settings
            PopulateDropdown();
            keyDropdown.onValueChanged.AddListener(OnKeySelected);
            // Applied directly because setting the value to 0 when it is already 0 raises no
            // change event.
            OnKeySelected(0); // Default to the first option
            keyDropdown.value = 0;

            //Btn_Logout Setup
            Btn_Logout.onClick.AddListener(() => { StartCoroutine(Logout()); });
            Btn_Settings.onClick.AddListener(() => { Show_Settings(); });
            Btn_Close.onClick.AddListener(() => { Show_Settings(); });

            // Only the toggle turned on applies its level (the one turned off also fires, and
            // re-applied its own level: restoring "Performant" ended on "Balanced").
            togglePerformant.onValueChanged.AddListener((a) => { if (a) SetQuality("Performant"); });
            toggleBalanced.onValueChanged.AddListener((a) => { if (a) SetQuality("Balanced"); });
            toggleHighFidelity.onValueChanged.AddListener((a) => { if (a) SetQuality("High Fidelity"); });

            // Requires the active quality level's render pipeline to be a URP asset. The cast
            // throws on another pipeline type, and a null pipeline fails on the next line.
            UniversalRenderPipelineAsset urpAsset = (UniversalRenderPipelineAsset)QualitySettings.renderPipeline;
            renderScaleSlider.value = urpAsset.renderScale;
            renderScaleSlider.onValueChanged.AddListener(SetRenderScale);

            // Runs after every listener is attached, so restored toggle, dropdown and slider
            // values reach SetQuality, OnKeySelected and SetRenderScale whenever they differ from
            // the current ones.
            GetSettings();


            Is_Show_Settings = false;

            Check_Tutorial_Img_State();

        }


        // Update is called once per frame
        private void Update()
        {
            // Escape is ignored while the cart panel shows. Unlike Show_Settings, it does not wait
            // for the admin panel to close; it hides that panel when opening.
            if (Input.GetKeyUp(KeyCode.Escape) && !Basket_Items.ins.Show_Cart_Panel)
            {
                Is_Show_Settings = !Is_Show_Settings;
                if (Is_Show_Settings)
                {
                    Settings_Panel.SetActive(true);
                    AdminItemUI.ins.Admin_Panel.SetActive(false);
                    GetSettings();
                }
                else
                {
                    Settings_Panel.SetActive(false);
                    Is_Show_Settings = false;
                    Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(), Light_Local.isOn.ToString());
                }

            }

        }

        public void Check_Tutorial_Img_State()
        {
            // Admins keep whatever the scene shows, and their Tut_Img value is left untouched.
            if (Switch_Mode.isAdmin) return;

            // "True" comes from bool.ToString in a previous save. A missing key returns an empty
            // string, so a first run shows the tutorial.
            if (PlayerPrefs.GetString("Tut_Img") == "True")
            {
                Tutorial_Frame.SetActive(false);
                if (GetPlatformType.ins.is_VR) Tutorial_Img_VR.gameObject.SetActive(false);
                    else Tutorial_Img.gameObject.SetActive(false);
                Img_Toggle.isOn = true;
            }
            else
            {
                Tutorial_Frame.SetActive(true);
                if (GetPlatformType.ins.is_VR) Tutorial_Img_VR.gameObject.SetActive(true);
                    else Tutorial_Img.gameObject.SetActive(true);
            }
            // Writes back the toggle's current state, so the next run reads what the user left
            // checked.
            PlayerPrefs.SetString("Tut_Img", Img_Toggle.isOn.ToString());

        }

        #region Settings
        public void Show_Settings()
        {
            // The flag flips only when neither the cart panel nor the admin panel is open. If
            // either is open, control falls to the else branch, which hides the settings panel and
            // saves.
            if (!Basket_Items.ins.Show_Cart_Panel && !AdminItemUI.ins.Admin_Panel.activeSelf)
            {
                Is_Show_Settings = !Is_Show_Settings;
            }

            if (Is_Show_Settings && !Basket_Items.ins.Show_Cart_Panel && !AdminItemUI.ins.Admin_Panel.activeSelf)
            {
                Settings_Panel.SetActive(true);
                GetSettings();
            }
            else
            {
                Settings_Panel.SetActive(false);
                Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(), Light_Local.isOn.ToString());
            }

        }

        //On/Off Settings
        public void Change_Settings()
        {
            //Global Illumination Light Options
            if (!Light_Toggle.isOn)
            {
                _Lighting.SetActive(false);
                // The colour temperature option only matters for the global lights, so it is
                // locked while they are off.
                Light_W_Temp.interactable = false;
            }
            else
            {
                _Lighting.SetActive(true);
                Light_W_Temp.interactable = true;
            }

            //Realistic Performance Light Options
            if (!Light_W_RP.isOn)
            {
                _Lighting_With_RP.SetActive(false);
            }
            else
            {
                _Lighting_With_RP.SetActive(true);
            }

            //Special Color temperature for lighting
            if (!Light_W_Temp.isOn)
            {
                // Every child of _Lighting must carry a Light component, because GetComponent
                // would return null and the colour assignment would throw.
                foreach (Transform child in _Lighting.transform)
                {
                    child.GetComponent<Light>().color = Color.white;
                }

            }
            else
            {
                foreach (Transform child in _Lighting.transform)
                {
                    // A warm tint that keeps red and green full and lowers blue.
                    child.GetComponent<Light>().color = new Color32(255, 255, 200, 255);
                }
            }

            //Store Decoration Lightning
            if (!Light_Local.isOn)
            {
                _Lighting_Local.SetActive(false);
            }
            else
            {
                _Lighting_Local.SetActive(true);
            }
            Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(), Light_Local.isOn.ToString());

        }

        private void SetQuality(string qualityName)
        {
            // Finds the level by name in the project's quality list. An unknown name gives -1, and
            // nothing is changed or saved.
            int index = QualitySettings.names.ToList().IndexOf(qualityName);
            if (index >= 0)
            {
                QualitySettings.SetQualityLevel(index);
                Debug.Log("Quality changed to: " + qualityName + ", "+index);
                PlayerPrefs.SetInt("QualityLevel", index);
                Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(), Light_Local.isOn.ToString());

            }
        }

        private void SetRenderScale(float value)
        {
            UniversalRenderPipelineAsset renderPipeline = (UniversalRenderPipelineAsset)QualitySettings.renderPipeline;
            // Clamps the scale to 0.5–2.0 before applying and saving it. For example, 2.4 is
            // stored as 2.0.
            renderPipeline.renderScale = Mathf.Clamp(value, 0.5f, 2.0f);
            txt_Render_Scale.text = value.ToString("F1");
            PlayerPrefs.SetFloat("RenderScale", renderPipeline.renderScale);
        }
        public IEnumerator Logout()
        {
            Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(), Light_Local.isOn.ToString());
            // Both buttons are locked so the logout sequence can't be started twice or interrupted
            // while the coroutines run.
            Btn_Close.interactable = false;
            Btn_Logout.interactable = false;

            // Waits for the basket of the selected store to be written before the server update
            // and the scene change.
            yield return StartCoroutine(Basket_Updates.ins.UpdateOrAddBasket(StoreData.ins.selected_store_id));

            yield return StartCoroutine(Update_Server_Before_Quit());


            print("All Updates .. finished");

            // Destroy the EventSystem GameObject if it exists
            EventSystem eventSystem = FindObjectOfType<EventSystem>();
            // The equality check keeps this component's own object from being destroyed before
            // LoadScene runs.
            if (eventSystem != null && eventSystem.gameObject != gameObject)
            {
                Destroy(eventSystem.gameObject);
            }


            SceneManager.LoadScene("LoginMenu");
        }

        IEnumerator Update_Server_Before_Quit()
        {
            // Unload(true) also unloads every asset loaded from the avatar bundle.
            AvatarDownloader.ins.bundle.Unload(true);
            // Only the admin's store data is uploaded: a customer's log-out posted its cached copy
            // over the store's tables, undoing an admin's changes made meanwhile.
            if (Switch_Mode.isAdmin) StoreDataUploader.ins.UpdateBoards();
      
            // UpdateBoards is not yielded on, so this fixed two-second delay is the only pause
            // before the character system is torn down.
            yield return new WaitForSeconds(2);
       
            Player_references.ins.DestroyCharacterSystem();

            yield return true;

        }

        /// <summary>
        /// Stores the lighting flags as "True"/"False" strings, which GetSettings compares against,
        /// plus the dropdown index. PlayerPrefs.Save then writes them to disk at once.
        /// </summary>
        public void Save_Settings(String L_mode, String LRP_mode, String LT_mode, string LT_local)
        {
            PlayerPrefs.SetString("Light_Toggle", L_mode);
            PlayerPrefs.SetString("Light_W_RP", LRP_mode);
            PlayerPrefs.SetString("Light_W_Temp", LT_mode);
            PlayerPrefs.SetString("Light_Local", LT_local);
            PlayerPrefs.SetInt("Key", keyDropdown.value);
            PlayerPrefs.Save();
            Debug.Log("Settings saved");
        }

        private void GetSettings()
        {
            //Key
            // Restored first: the toggles below fire Change_Settings, whose Save_Settings writes
            // the dropdown's value to "Key" (it wrote the default over the saved key).
            keyDropdown.value = PlayerPrefs.GetInt("Key", 0);

            String L_mode = PlayerPrefs.GetString("Light_Toggle");
            String LRP_mode = PlayerPrefs.GetString("Light_W_RP");
            String LT_mode = PlayerPrefs.GetString("Light_W_Temp");
            String LT_local = PlayerPrefs.GetString("Light_Local");


            // A missing key reads as an empty string, so on first run every lighting toggle starts
            // off.
            if (L_mode == "True")
            {
                Light_Toggle.isOn = true;
                Light_W_Temp.interactable = true;
            }
            else
            {
                Light_Toggle.isOn = false;
                Light_W_Temp.interactable = false;
            }//Light_toggle

            if (LRP_mode == "True") Light_W_RP.isOn = true;
            else Light_W_RP.isOn = false;

            if (LT_mode == "True") Light_W_Temp.isOn = true;
            else Light_W_Temp.isOn = false;


            if (LT_local == "True") Light_Local.isOn = true;
            else Light_Local.isOn = false;

            //Graphics
            int qualityLevel = PlayerPrefs.GetInt("QualityLevel", 1);
            QualitySettings.SetQualityLevel(qualityLevel);
            // Only the toggle whose name matches the restored level turns on, and that turn-on
            // runs SetQuality again and re-saves. If the level's name is none of the three, all
            // three toggles end up off.
            togglePerformant.isOn = qualityLevel == QualitySettings.names.ToList().IndexOf("Performant");
            toggleBalanced.isOn = qualityLevel == QualitySettings.names.ToList().IndexOf("Balanced");
            toggleHighFidelity.isOn = qualityLevel == QualitySettings.names.ToList().IndexOf("High Fidelity");

            //Graphic scale
            float renderScale = PlayerPrefs.GetFloat("RenderScale", 1.0f);
            UniversalRenderPipelineAsset renderPipeline = (UniversalRenderPipelineAsset)QualitySettings.renderPipeline;
            renderPipeline.renderScale = renderScale;
            renderScaleSlider.value = renderScale;
            txt_Render_Scale.text = renderScale.ToString("F1");





        }


        private void PopulateDropdown()
        {
            keyDropdown.ClearOptions();
            // The options are added in keyOptions order, so a dropdown index maps straight to a
            // keyOptions entry.
            keyDropdown.AddOptions(new List<string>(keyOptions));
        }

        private void OnKeySelected(int index)
        {
            // Safely parse the selected key
            if (System.Enum.TryParse(keyOptions[index], out CharMovement.Key key))
            {
                selectedKey = key;
                // Also copied to CharMovement's static field, which is how the movement code
                // learns the chosen key.
                CharMovement.selectedKey = selectedKey;
               
            }
            else
            {
                Debug.LogError("Failed to parse the key: " + keyOptions[index]);
            }

        }

        public CharMovement.Key GetSelectedKey()
        {
            return selectedKey;
        }
        #endregion


    }

}
