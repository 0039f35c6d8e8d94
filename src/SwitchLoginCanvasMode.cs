/*
 * Configures the login canvas, cameras and UI input for XR or desktop one frame after Start. With
 * XR enabled it turns off the desktop camera and background, shows the quit button, enables
 * XRUIInputModule in place of InputSystemUIInputModule and switches the canvas to world space.
 * Otherwise it does the reverse, also hides XRTools and returns the canvas to screen overlay. Each
 * branch leaves exactly one of the two input modules enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit.UI;

public class SwitchLoginCanvasMode : MonoBehaviour
{
    public Canvas uiCanvas;
    public GameObject Login_Background;
    public Camera xrMainCamera;
    public Camera mainCamera;
    public GameObject eventSystem;
    public GameObject XRTools;
    public GameObject Btn_Quit;

        // SAVED DEFAULTS
    private Vector3 originalPosition;
    private Vector3 originalScale;
    private Quaternion originalRotation;

        public bool isWorldSpace;

        void Start(){
            StartCoroutine(Check_Mode());
        }

    IEnumerator Check_Mode()
    {
        yield return null;
        
        if (UnityEngine.XR.XRSettings.enabled)
        {
            mainCamera.gameObject.SetActive(false);

            uiCanvas.worldCamera = xrMainCamera;
            Login_Background.SetActive(false);
            Btn_Quit.SetActive(true);

            // Ensure the Canvas is at 0,0,0 so it doesn't start inside the player camera center
            uiCanvas.transform.position = Vector3.zero;
            eventSystem.GetComponent<InputSystemUIInputModule>().enabled = false;
            eventSystem.GetComponent<XRUIInputModule>().enabled = true;

            // ENABLE 3D MODE AUTOMATICALLY FOR XR
            SetCanvasToWorldSpace();

            
            
        }
        else
        {
            mainCamera.gameObject.SetActive(true);

            uiCanvas.worldCamera = mainCamera;
            Login_Background.SetActive(true);
            Btn_Quit.SetActive(false);
            // XRTools is only deactivated here; the XR branch leaves it as set in the scene.
            XRTools.SetActive(false);
            SetCanvasToScreenOverlay();
            eventSystem.GetComponent<InputSystemUIInputModule>().enabled = true;
            eventSystem.GetComponent<XRUIInputModule>().enabled = false;
        }
    }


    public void SetCanvasToWorldSpace()
    {
        // Saved before the mode change and restored by SetCanvasToScreenOverlay.
        originalPosition = uiCanvas.transform.position;
        originalScale = uiCanvas.transform.localScale;
        originalRotation = uiCanvas.transform.rotation;


        uiCanvas.renderMode = RenderMode.WorldSpace;
        // Places the world-space canvas at (960, 541, 12) in its parent's local space, after the
        // original transform has been saved.
        uiCanvas.GetComponent<RectTransform>().localPosition = new Vector3(960,541,12);

        isWorldSpace = true;
    }

    public void SetCanvasToScreenOverlay()
    {
        // Detach from parent before moving
        uiCanvas.transform.SetParent(null);

        // Restore all original values
        uiCanvas.transform.position = originalPosition;
        uiCanvas.transform.localScale = originalScale;
        uiCanvas.transform.rotation = originalRotation;

        uiCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // The desktop layout scales against a 1400 × 788 reference resolution.
        uiCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1400, 788);
        isWorldSpace = false;
    }
}
