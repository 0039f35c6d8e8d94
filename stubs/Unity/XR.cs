// Stands in for Unity's XR packages as src/ uses them: UnityEngine.XR (XRSettings), the XR Interaction Toolkit
// (interactables, interactors, manager, controllers, snap turn, UI raycaster/input module, grab transformer),
// Unity.XR.CoreUtils (XROrigin), the Input System (InputAction, InputSystemUIInputModule), URP
// (UniversalRenderPipelineAsset, UniversalAdditionalCameraData) and Unity.VisualScripting's AddComponent extension.
// No tracking or rendering: a grab attaches the interactable to its interactor; ray hits come from Player.PointedAt.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.XR
{
    /// <summary>enabled is set by the host (--xr).</summary>
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRSelectInteractor { Transform GetAttachTransform(IXRInteractable interactable); }
    public interface IXRInteractable { Transform transform { get; } }
    public interface IXRSelectInteractable : IXRInteractable { }

    public abstract class BaseInteractionEventArgs
    {
        public IXRSelectInteractor interactorObject { get; set; }
    }
    public class SelectEnterEventArgs : BaseInteractionEventArgs { }
    public class SelectExitEventArgs : BaseInteractionEventArgs { }
    [Serializable] public sealed class SelectEnterEvent : UnityEvent<SelectEnterEventArgs> { }

    /// <summary>Runs select enter/exit between an interactor and an interactable.</summary>
    public class XRInteractionManager : MonoBehaviour
    {
        public virtual void SelectEnter(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
        {
            (interactor as XRBaseInteractor)?.SelectEntering(interactable);
            (interactable as XRBaseInteractable)?.DoSelectEnter(new SelectEnterEventArgs { interactorObject = interactor });
        }
        public virtual void SelectExit(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
        {
            (interactor as XRBaseInteractor)?.SelectExiting(interactable);
            (interactable as XRBaseInteractable)?.DoSelectExit(new SelectExitEventArgs { interactorObject = interactor });
        }
        internal static XRInteractionManager For(Component c) => FindObjectOfType<XRInteractionManager>() ?? new GameObject("XR Interaction Manager").AddComponent<XRInteractionManager>();
    }

    public abstract class XRBaseInteractable : MonoBehaviour, IXRSelectInteractable
    {
        public enum MovementType { VelocityTracking, Kinematic, Instantaneous }
        public SelectEnterEvent selectEntered { get; set; } = new SelectEnterEvent();
        [NonSerialized] readonly List<IXRSelectInteractor> selecting = new List<IXRSelectInteractor>();
        public IXRSelectInteractor firstInteractorSelecting => selecting.FirstOrDefault();
        public bool isSelected => selecting.Count > 0;
        internal void DoSelectEnter(SelectEnterEventArgs a) { OnSelectEntering(a); OnSelectEntered(a); }
        internal void DoSelectExit(SelectExitEventArgs a) { OnSelectExiting(a); OnSelectExited(a); }
        protected virtual void OnSelectEntering(SelectEnterEventArgs args) { if (!selecting.Contains(args.interactorObject)) selecting.Add(args.interactorObject); }
        protected virtual void OnSelectEntered(SelectEnterEventArgs args) => selectEntered.Invoke(args);
        protected virtual void OnSelectExiting(SelectExitEventArgs args) => selecting.Remove(args.interactorObject);
        protected virtual void OnSelectExited(SelectExitEventArgs args) { }
        protected virtual void OnDisable()
        {
            foreach (var i in selecting.ToArray()) XRInteractionManager.For(this).SelectExit(i, this);
        }
    }

    /// <summary>Held objects follow the interactor's attach point; on release they go back to their old parent.</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class XRGrabInteractable : XRBaseInteractable
    {
        public MovementType movementType { get; set; } = MovementType.Instantaneous;
        public bool throwOnDetach { get; set; } = true;
        public float velocityDamping { get; set; } = 1f;
        public Transform attachTransform { get; set; }
        [NonSerialized] Transform oldParent;
        protected virtual void Awake()
        {
            if (GetComponent<Transformers.XRGeneralGrabTransformer>() == null) gameObject.AddComponent<Transformers.XRGeneralGrabTransformer>();
        }
        protected override void OnSelectEntering(SelectEnterEventArgs args)
        {
            base.OnSelectEntering(args);
            oldParent = transform.parent;
            var rb = GetComponent<Rigidbody>(); if (rb != null) rb.isKinematic = true;
        }
        protected override void OnSelectExiting(SelectExitEventArgs args)
        {
            base.OnSelectExiting(args);
            if (oldParent != null && transform.parent != oldParent) transform.SetParent(oldParent, true);
            // Releasing keeps whatever velocity the body had, or zeroes it when throwOnDetach is
            // false; the package instead computes a throw velocity from the tracked motion.
            var rb = GetComponent<Rigidbody>(); if (rb != null) { rb.isKinematic = false; if (!throwOnDetach) rb.velocity = Vector3.zero; }
        }
        /// <summary>
        /// Moves the object straight to the attach point every frame whatever movementType is; in
        /// the package, VelocityTracking and Kinematic move it through the Rigidbody instead.
        /// </summary>
        void Update()
        {
            var i = firstInteractorSelecting;
            if (i == null || !(i is Object o) || !Object.Alive(o)) return;
            var t = i.GetAttachTransform(this);
            transform.position = t.position;
            transform.rotation = t.rotation;
        }
    }

    public abstract class XRBaseInteractor : MonoBehaviour, IXRSelectInteractor
    {
        [NonSerialized] readonly List<IXRSelectInteractable> selected = new List<IXRSelectInteractable>();
        public bool hasSelection => selected.Count > 0;
        public virtual Transform GetAttachTransform(IXRInteractable interactable) => transform;
        XRInteractionManager manager;
        XRInteractionManager Manager => manager != null ? manager : manager = XRInteractionManager.For(this);
        internal void SelectEntering(IXRSelectInteractable i) { if (!selected.Contains(i)) selected.Add(i); }
        internal void SelectExiting(IXRSelectInteractable i) => selected.Remove(i);
        /// <summary>Selects the interactable at once (the package does it on the manager's next update).</summary>
        public virtual void StartManualInteraction(IXRSelectInteractable interactable) => Manager.SelectEnter(this, interactable);
        public virtual void EndManualInteraction()
        {
            foreach (var i in selected.ToArray()) Manager.SelectExit(this, i);
        }
    }
    /// <summary>Its 3D hit is the object the host points at (Player.PointedAt).</summary>
    public class XRRayInteractor : XRBaseInteractor
    {
        public bool TryGetCurrent3DRaycastHit(out RaycastHit raycastHit) => Physics.Hit(out raycastHit);
    }


    public class ActionBasedController : MonoBehaviour { }
    public abstract class SnapTurnProviderBase : MonoBehaviour { }
    public class ActionBasedSnapTurnProvider : SnapTurnProviderBase { }
}

namespace UnityEngine.XR.Interaction.Toolkit.UI
{
    [RequireComponent(typeof(Canvas))]
    public class TrackedDeviceGraphicRaycaster : BaseRaycaster { }
    public class XRUIInputModule : BaseInputModule { }
}

namespace UnityEngine.XR.Interaction.Toolkit.Transformers
{
    public class XRGeneralGrabTransformer : MonoBehaviour { }
}

namespace Unity.XR.CoreUtils
{
    public class XROrigin : MonoBehaviour
    {
        public Camera Camera;
        public GameObject Origin;
        public GameObject CameraFloorOffsetObject;
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    /// <summary>An input action. An enabled action with a keyboard binding ("&lt;Keyboard&gt;/t") starts when the host
    /// presses that key and is canceled when it releases it; other bindings (controllers) never fire here.</summary>
    [Serializable]
    public sealed class InputAction
    {
        [SerializeField] string m_Name, m_Binding;
        static readonly List<InputAction> live = new List<InputAction>();
        public InputAction() { }
        /// <summary>
        /// The type argument is ignored here, while the Input System stores it as the action's
        /// type.
        /// </summary>
        public InputAction(string name = null, InputActionType type = default, string binding = null) { m_Name = name; m_Binding = binding; }
        public string name => m_Name;
        public void Enable() { if (!live.Contains(this)) live.Add(this); }
        internal static void Key(KeyCode key, bool down)
        {
            foreach (var a in live.ToArray())
                if (string.Equals(a.m_Binding, "<Keyboard>/" + key, StringComparison.OrdinalIgnoreCase))
                {
                    if (down) a.started?.Invoke(default); else a.canceled?.Invoke(default);
                }
        }
        internal static void Reset() => live.Clear();
        public event Action<CallbackContext> started, canceled;
        public struct CallbackContext { }
        public override string ToString() => m_Name;
    }
    public sealed class InputActionReference : ScriptableObject
    {
        public InputAction action { get; set; } = new InputAction();
        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action, name = action?.name ?? "" };
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule { }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        /// <summary>
        /// A plain property with no range check, unlike URP, which clamps renderScale to 0.1
        /// through 2.
        /// </summary>
        public float renderScale { get; set; } = 1f;
    }
    public sealed class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing { get; set; }
    }
}

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        /// <summary>Adds the component to the object's GameObject (so it works on a Transform).</summary>
        public static T AddComponent<T>(this UnityEngine.Object uo) where T : Component
            => uo is GameObject go ? go.AddComponent<T>() : ((Component)uo).gameObject.AddComponent<T>();
    }
}
