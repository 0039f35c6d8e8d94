/*
 * Sets up the player once the character system has spawned. Awake makes sure an EventSystem
 * exists, then Controller_Check waits for the character objects, collects their components and
 * camera, and configures them for desktop or XR and for admin or shopper mode. In XR it copies
 * button-action templates onto the hand controllers and passes the right ray interactor to
 * Admin_Control. Disable_Movement and Enable_Movement pause and resume walking, and
 * is_Char_System_Created turns true only when setup is finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NexusCharacterSystem;
using Unity.VisualScripting;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

namespace StoreManeger {
///
///// This Script in Player
///
    public class Player_references : MonoBehaviour
    {
        public static Player_references ins;
        //This Characters System Object is the parent object of all the characters related objects.
        //The rest of the variables have been assigned automatically by using this game object
        [Header("Main Objects")]
        public GameObject CharacterSystem;
        /// <summary>
        /// Moved next to the avatar and parented to it during setup.
        /// </summary>
        public GameObject Player_Tools;
        /// <summary>
        /// Together with Left_Basket_Handle, the IK hand targets for shoppers when XR is off.
        /// </summary>
        public GameObject Right_Basket_Handle;
        public GameObject Left_Basket_Handle;
        public GameObject Btn_Basket;
        public GameObject Mirror;
        /// <summary>
        /// Shown in Awake only when XR is off; Admin_Control.Start hides it again in admin mode.
        /// </summary>
        public GameObject Shopping_Cart;
        public GameObject PriceTags_Container;
        public GameObject PriceTag;
        public GameObject Cloud_Basket;
        public GameObject Cloud_Delete;


        //Common UI
        [Header("Canvas - Panels & Menus")]
        public Canvas uiCanvas;

        //This following scripts references are inside the Character System Object
        [Header("Character System Scripts")]
        public SystemDetection systemDetection;
        /// <summary>
        /// Filled in by Controller_Check from the character system, so any Inspector value here is
        /// overwritten.
        /// </summary>
        public CharMovement charMovement;
        public CharController characterController;
        public IKTargetFollowVRRig IKRig;
        public Camera mainCamera;

        //Action button for the objects on right and left hands for XR
        [Header("Buttons Action")]
        public GameObject Right_Actions;
        /// <summary>
        /// Together with Right_Actions and XROrigin_Actions, templates whose OnButtonPress entries
        /// are copied onto the XR controllers and origin.
        /// </summary>
        public GameObject Left_Actions;
        public GameObject XROrigin_Actions;
        //Sound Effects
        [Header("Sound Effects")]
        public AudioSource Cash_Reg;                    
        public AudioSource EmptyRecycle;
        //The XR Origin component of the XR Rig unnder the Character System Object
        [Header("XR Objects")]
        public XROrigin xrOrigin;
        public XRInteractionManager xrInteractionManager;

        /// <summary>
        /// Found by the names "Left Controller" and "Right Controller" during setup.
        /// </summary>
        public GameObject leftHandController;
        public GameObject rightHandController;

        /// <summary>
        /// Turns true only as the last step of Controller_Check, after all its waits.
        /// </summary>
        public bool is_Char_System_Created = false;
        void Awake() {
            ins = this;
            Debug.Log("Default avatar hass been added!");

            // A new EventSystem gets an InputSystemUIInputModule and survives scene loads; an
            // existing one is left as it is.
            if (FindObjectOfType<EventSystem>() == null)
            {
                Debug.Log("Creating Event System ...");
                GameObject New_EventSystem = new GameObject("EventSystem");
                New_EventSystem.AddComponent<EventSystem>();
                New_EventSystem.AddComponent<InputSystemUIInputModule>();
                DontDestroyOnLoad(New_EventSystem);
                print("New event system added!");
            }
            else
                Debug.Log("There is an Event system exists");



            if (XRSettings.enabled)
                Shopping_Cart.SetActive(false);
            else
                Shopping_Cart.SetActive(true);
            // Setup continues in a coroutine because it has to wait for the character objects to
            // exist.
            StartCoroutine(Controller_Check());
        }


        IEnumerator Controller_Check()
        {
            // The avatar is handed over before the wait. The wait then holds until CharacterSystem
            // has at least three children, so nothing below runs before that.
            CharacterSystem.GetComponent<SystemDetection>().Avatar = AvatarDownloader.ins.loadedAvatar;
            yield return new WaitUntil(() => CharacterSystem.transform.childCount > 2);

            charMovement = CharacterSystem.GetComponentInChildren<CharMovement>();
            characterController = CharacterSystem.GetComponentInChildren<CharController>();

            systemDetection = CharacterSystem.GetComponent<SystemDetection>();
            mainCamera = systemDetection.InputDevice.GetComponentInChildren<Camera>();

            // Adds the Store and Boards layers to the culling mask without changing its other
            // bits.
            mainCamera.cullingMask |= (1 << LayerMask.NameToLayer("Store"));
            mainCamera.cullingMask |= (1 << LayerMask.NameToLayer("Boards"));


            // On desktop, the basket button shows only outside admin mode, and there is no mirror
            // and no post-processing. On any other platform, the basket button is hidden and the
            // mirror and post-processing are on.
            if (systemDetection.platformType == SystemDetection.PlatformType.Desktop) {
                if (Switch_Mode.isAdmin) //SwitchModeUI Script
                    Btn_Basket.SetActive(false);
                else
                    Btn_Basket.SetActive(true);
                Mirror.SetActive(false);
                mainCamera.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing = false;
            }
            else {
                Btn_Basket.SetActive(false);
                Mirror.SetActive(true);
                mainCamera.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing = true;
            }

            // The two 0.3-second waits space out reading the IK rig and moving the tools.
            yield return new WaitForSeconds(0.3f);
            IKRig = systemDetection.Avatar.GetComponent<IKTargetFollowVRRig>();

            yield return new WaitForSeconds(0.3f);
            Vector3 avatarPos = systemDetection.Avatar.transform.position;
            // Places the tools at height 1 and 0.1 further along z than the avatar, so an avatar
            // at (2, 0, 5) gives (2, 1, 5.1). They are then parented to the avatar so they follow
            // it.
            Player_Tools.transform.position = new Vector3(avatarPos.x, 1f, avatarPos.z + 0.1f);
            Player_Tools.transform.SetParent(systemDetection.Avatar.transform);
            
            // Without XR, admin hands get weight 0.1 and follow the scene's controller objects,
            // while shoppers get weight 1 and hold the basket handles. After a one-second wait,
            // the IK component is switched off.
            if (!XRSettings.enabled)
            {
                if (Switch_Mode.isAdmin) {
                    systemDetection.InputDevice.GetComponent<CharController>().Right_Hand_Weight = 0.1f;
                    systemDetection.InputDevice.GetComponent<CharController>().Left_Hand_Weight = 0.1f;

                    leftHandController = GameObject.Find("Left Controller");
                    rightHandController = GameObject.Find("Right Controller");
                    IKRig.rightHand.vrTarget = rightHandController.transform;
                    IKRig.leftHand.vrTarget = leftHandController.transform;
                }
                else {
                    systemDetection.InputDevice.GetComponent<CharController>().Right_Hand_Weight = 1f;
                    systemDetection.InputDevice.GetComponent<CharController>().Left_Hand_Weight = 1f;
                    IKRig.rightHand.vrTarget = Right_Basket_Handle.transform;
                    IKRig.leftHand.vrTarget = Left_Basket_Handle.transform;
                }

                mainCamera.gameObject.layer = LayerMask.NameToLayer("Default");
                mainCamera.nearClipPlane = 0.5f;
                mainCamera.transform.GetChild(0).GetComponent<Camera>().nearClipPlane = 0.2f;
                mainCamera.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
                systemDetection.TeleportationArea.SetActive(false);

                yield return new WaitForSeconds(1f);
                systemDetection.Avatar.GetComponent<IKTargetFollowVRRig>().enabled = false;//controls the arm movement
            }
            else {
                // The XR_References component is added before XR_References.instance is used
                // below, so this order has to stay.
                xrOrigin = systemDetection.InputDevice.GetComponentInChildren<XROrigin>();
                xrInteractionManager = FindObjectOfType<XRInteractionManager>();
                print("xrInteractionManager has been found ....");
                xrInteractionManager.gameObject.AddComponent<XR_References>();
                systemDetection.InputDevice.GetComponentInChildren<UnityEngine.CharacterController>().radius = 0.25f;

                mainCamera.nearClipPlane = 0.18f;
                mainCamera.transform.GetChild(0).GetComponent<Camera>().nearClipPlane = 0.18f;

                XR_References.instance.XR_Origin = FindObjectOfType<XROrigin>();
                XR_References.instance.controller = FindObjectOfType<ActionBasedController>();

                leftHandController = GameObject.Find("Left Controller");
                rightHandController = GameObject.Find("Right Controller");

                // Each hand and the XR origin get their own OnButtonPress, built from the matching
                // template.
                CopyComponents(Right_Actions, rightHandController);
                CopyComponents(Left_Actions, leftHandController);
                CopyComponents(XROrigin_Actions, xrOrigin.gameObject);
                // The right ray interactor sits on the controller's second child, while the left
                // one sits on the controller itself.
                XR_References.instance.rayInteractor_right =
                    rightHandController.transform.GetChild(1).GetComponent<XRRayInteractor>();
                XR_References.instance.rayInteractor_left = leftHandController.GetComponent<XRRayInteractor>();


                if (Switch_Mode.isAdmin) {
                    
                    systemDetection.InputDevice.GetComponent<CharController>().Right_Hand_Weight = 0.1f;
                    systemDetection.InputDevice.GetComponent<CharController>().Left_Hand_Weight = 0.1f;
                    IKRig.rightHand.vrTarget = rightHandController.transform;
                    IKRig.leftHand.vrTarget = leftHandController.transform;

                    // Admin_Control.VR_Admin_Selection reads this interactor; outside XR admin
                    // mode it stays unset.
                    Admin_Control.ins.rayInteractor = XR_References.instance.rayInteractor_right;
                }
                else {
                    
                    systemDetection.InputDevice.GetComponent<CharController>().Right_Hand_Weight = 1f;
                    systemDetection.InputDevice.GetComponent<CharController>().Left_Hand_Weight = 1f;
                }
            }

            is_Char_System_Created = true;
        }

        /// <summary>
        /// Adds a fresh OnButtonPress to the target and fills it with new entries whose action,
        /// OnPress and OnRelease are assigned from the source's entries. The source must carry an
        /// OnButtonPress.
        /// </summary>
        void CopyComponents(GameObject sourceGameObject, GameObject targetGameObject)
        {
            OnButtonPress original = sourceGameObject.GetComponent<OnButtonPress>();
            OnButtonPress copy = targetGameObject.AddComponent<OnButtonPress>();
            copy.actionEvents = new List<InputActionWithEvents>();
            foreach (var item in original.actionEvents)
            {
                InputActionWithEvents entry = new InputActionWithEvents();
                entry.action = item.action;
                entry.OnPress = item.OnPress;
                entry.OnRelease = item.OnRelease;
                copy.actionEvents.Add(entry);
            }
        }

        /// <summary>
        /// Switches the first CharMovement under CharacterSystem. Admin_Control turns it off when
        /// the shelf panel opens and back on at a right click.
        /// </summary>
        public void Disable_Movement()
        {
            CharacterSystem.GetComponentInChildren<CharMovement>().enabled = false;
        }
        public void Enable_Movement()
        {
            CharacterSystem.GetComponentInChildren<CharMovement>().enabled = true;
        }
        /// <summary>
        /// Clearing the field after Destroy makes a second call do nothing. Disable_Movement and
        /// Enable_Movement still need the field set.
        /// </summary>
        public void DestroyCharacterSystem()
        {
            if (CharacterSystem!=null)
            {
                Destroy(CharacterSystem);
                CharacterSystem = null;
            }
        }
    }
}
