// Stands in for the store-bought Nexus Character System asset: SystemDetection builds a plain character (input device
// with cameras and hand controllers, the avatar with its IK rig) once an avatar is handed to it; CharMovement,
// CharController, IKTargetFollowVRRig, OnButtonPress and InputActionWithEvents keep the members src/ uses.
using System;
using System.Collections.Generic;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

namespace NexusCharacterSystem
{
    /// <summary>
    /// On the CharacterSystem object. When Avatar is set (a prefab or a scene object), its next Update builds, under this
    /// object: the input device (InputDevice: CharController, CharMovement, "Main Camera" with a child "Overlay Camera",
    /// "Left Controller", "Right Controller" with children "Direct Interactor" and "Ray Interactor"; in XR also XROrigin,
    /// CharacterController, snap turn, controllers and ray interactors), the avatar instance (Avatar, with an
    /// IKTargetFollowVRRig) and "Locomotion System" (with an XRInteractionManager in XR when the scene has none).
    /// </summary>
    public class SystemDetection : MonoBehaviour
    {
        public enum PlatformType { Desktop, Android, VR }
        public static SystemDetection Instance;
        public PlatformType platformType;
        public GameObject TeleportationArea;
        public GameObject Avatar { get; set; }
        public GameObject InputDevice { get; set; }
        bool built;

        void Awake()
        {
            Instance = this;
            platformType = XRSettings.enabled ? PlatformType.VR
                : Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ? PlatformType.Android
                : PlatformType.Desktop;
        }

        void Update()
        {
            if (!built && Avatar != null) Build();
        }

        static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        void Build()
        {
            built = true;
            bool xr = XRSettings.enabled;
            var dev = Child(transform, xr ? "XR Origin (XR Rig)" : "Desktop Character Input");
            dev.AddComponent<CharController>();
            dev.AddComponent<CharMovement>();
            var offset = xr ? Child(dev.transform, "Camera Offset").transform : dev.transform;
            offset.localPosition = new Vector3(0, 1.6f, 0);
            var cam = Child(offset, "Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.AddComponent<UniversalAdditionalCameraData>();
            var overlay = Child(cam.transform, "Overlay Camera");
            overlay.AddComponent<Camera>();
            overlay.AddComponent<UniversalAdditionalCameraData>();
            var left = Child(offset, "Left Controller");
            left.transform.localPosition = new Vector3(-0.25f, -0.4f, 0.3f);
            var right = Child(offset, "Right Controller");
            right.transform.localPosition = new Vector3(0.25f, -0.4f, 0.3f);
            Child(right.transform, "Direct Interactor");
            var ray = Child(right.transform, "Ray Interactor");
            var locomotion = Child(transform, "Locomotion System");
            if (xr)
            {
                var origin = dev.AddComponent<XROrigin>();
                origin.Camera = cam.GetComponent<Camera>();
                origin.Origin = dev;
                origin.CameraFloorOffsetObject = offset.gameObject;
                dev.AddComponent<CharacterController>();
                dev.AddComponent<ActionBasedSnapTurnProvider>();
                left.AddComponent<ActionBasedController>();
                left.AddComponent<XRRayInteractor>();
                right.AddComponent<ActionBasedController>();
                ray.AddComponent<XRRayInteractor>();
                if (FindObjectOfType<XRInteractionManager>() == null) locomotion.AddComponent<XRInteractionManager>();
            }
            InputDevice = dev;

            var avatar = Avatar.scene.IsValid() ? Avatar : Instantiate(Avatar);
            avatar.transform.SetParent(transform, false);
            avatar.transform.localPosition = Vector3.zero;
            var ik = avatar.GetComponent<IKTargetFollowVRRig>() ?? avatar.AddComponent<IKTargetFollowVRRig>();
            ik.head.vrTarget = cam.transform;
            ik.leftHand.vrTarget = left.transform;
            ik.rightHand.vrTarget = right.transform;
            Avatar = avatar;
        }
    }

    public class CharMovement : MonoBehaviour
    {
        public enum Key { E, C, X, Z, R, V, B }
        public static Key selectedKey = Key.E;
        public bool Controllers_SetActive = true;
        const float Speed = 2f;

        /// <summary>Moves the input device with the "Horizontal"/"Vertical" axes (no physics).</summary>
        void Update()
        {
            var move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            if (move != Vector3.zero) transform.position += transform.rotation * move * Speed * Time.deltaTime;
        }
    }

    public class CharController : MonoBehaviour
    {
        public float Right_Hand_Weight = 1f;
        public float Left_Hand_Weight = 1f;
    }

    /// <summary>Keeps the avatar's head and hand targets; no IK is solved.</summary>
    public class IKTargetFollowVRRig : MonoBehaviour
    {
        [Serializable]
        public class VRMap
        {
            public Transform vrTarget;
        }
        public VRMap head = new VRMap();
        public VRMap leftHand = new VRMap();
        public VRMap rightHand = new VRMap();
    }

    /// <summary>An input action with what to call when it is pressed and released.</summary>
    [Serializable]
    public class InputActionWithEvents
    {
        public InputActionReference action;
        public UnityEvent OnPress = new UnityEvent();
        public UnityEvent OnRelease = new UnityEvent();
    }

    /// <summary>Calls each entry's OnPress/OnRelease when its action starts/is canceled.</summary>
    public class OnButtonPress : MonoBehaviour
    {
        public List<InputActionWithEvents> actionEvents = new List<InputActionWithEvents>();
        readonly List<(InputAction a, Action<InputAction.CallbackContext> down, Action<InputAction.CallbackContext> up)> hooked = new();

        void OnEnable()
        {
            foreach (var e in actionEvents)
            {
                var a = e.action != null ? e.action.action : null;
                if (a == null) continue;
                var entry = e;
                Action<InputAction.CallbackContext> down = _ => entry.OnPress?.Invoke(), up = _ => entry.OnRelease?.Invoke();
                a.started += down; a.canceled += up; a.Enable();
                hooked.Add((a, down, up));
            }
        }
        void OnDisable()
        {
            foreach (var (a, down, up) in hooked) { a.started -= down; a.canceled -= up; }
            hooked.Clear();
        }
    }
}
