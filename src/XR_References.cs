using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// Holder of the XR rig references. Player_references adds it at run time to the
/// XRInteractionManager's object and fills it right after, so instance is set in Awake.
/// </summary>
public class XR_References : MonoBehaviour
{
    public static XR_References instance;

    public XROrigin XR_Origin;
    public ActionBasedController controller;
    public XRRayInteractor rayInteractor_right;
    public XRRayInteractor rayInteractor_left;

    private void Awake()
    {
        instance = this;
    }
}
