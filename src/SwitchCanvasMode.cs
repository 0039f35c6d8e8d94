/*
 * Lays out the player UI canvas for desktop or XR once the character system exists. Start first
 * forces screen-overlay mode, then waits until Player_references reports the system created and
 * swaps in its canvas. Only when XR is enabled does it wire the XR camera and tracked-device
 * raycasting, size the canvas by the admin flag and move it into world space on the player's
 * tools. SetCanvasToWorldSpace saves the canvas transform that SetCanvasToScreenOverlay later
 * restores, so the two methods share those fields.
 */
using System.Collections;
using System.Collections.Generic;
using StoreManeger;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

public class SwitchCanvasMode : MonoBehaviour
{
    public Canvas uiCanvas;
    public GameObject Panel_Cover;
    private Camera mainCamera;

    // SAVED DEFAULTS
    private Vector3 originalPosition;
    private Vector3 originalScale;
    private Quaternion originalRotation;

    public bool isWorldSpace;
    public bool is_Character_Created = false;

    public Button BtnShowSettings;

    void Start()
    {
        SetCanvasToScreenOverlay();
        StartCoroutine(Check_Character_System());
    }

    IEnumerator Check_Character_System(){
        yield return new WaitUntil(() => Player_references.ins.is_Char_System_Created);
        is_Character_Created = true;
        
        uiCanvas = Player_references.ins.uiCanvas;

        if (UnityEngine.XR.XRSettings.enabled)
        {
            mainCamera = Player_references.ins.mainCamera;
            uiCanvas.worldCamera = mainCamera;
            // Added only when absent so repeated runs never stack a second raycaster; it lets XR
            // controllers interact with the UI.
            if ( ! uiCanvas.transform.GetComponent<UnityEngine.XR.Interaction.Toolkit.UI.TrackedDeviceGraphicRaycaster>() ){
                uiCanvas.transform.AddComponent<UnityEngine.XR.Interaction.Toolkit.UI.TrackedDeviceGraphicRaycaster>();
            }
            Panel_Cover.SetActive(false);

            if (!Switch_Mode.isAdmin)
            {
                // This scale sets world units per canvas unit: here a 100-unit element spans 0.12
                // world units, against 0.09 for the admin layout.
                uiCanvas.transform.localScale = new Vector3(0.0012f, 0.0012f, 0.0012f); // small size
                
            }
            else
            {
                // if it's the admin store owner 
                uiCanvas.transform.localScale = new Vector3(0.0009f, 0.0009f, 0.0009f); // small size
                
            }
            
            
            // Ensure the Canvas is at 0,0,0 so it doesn't start inside the player camera center
            uiCanvas.transform.position = Vector3.zero;
            BtnShowSettings.gameObject.SetActive(false);

            // ENABLE 3D MODE AUTOMATICALLY FOR XR
            SetCanvasToWorldSpace();
        }
        else
        {
            SetCanvasToScreenOverlay();
        }
    }

    public void SetCanvasToWorldSpace()
    {
        // Captured before the render mode changes so the overlay switch can put the canvas back.
        originalPosition = uiCanvas.transform.position;
        originalScale = uiCanvas.transform.localScale;
        originalRotation = uiCanvas.transform.rotation;


        uiCanvas.renderMode = RenderMode.WorldSpace;
        RectTransform UI = uiCanvas.GetComponent<RectTransform>();

        UI.sizeDelta = new Vector2(.5f, .5f);

        // World pose is kept on reparenting, but the local offsets below then replace it, placing
        // the canvas beside Player_Tools with a 15° tilt and turned -90° about Y; the admin layout
        // sits slightly higher and further along -z.
        uiCanvas.transform.SetParent(Player_references.ins.Player_Tools.transform, true);
        
        if (!Switch_Mode.isAdmin)
        {
            UI.localPosition = new Vector3(-1f, .5f, 0);
            UI.localEulerAngles = new Vector3(15, -90f, 0);
        }
        else
        {
            UI.localPosition = new Vector3(-0.9f, .7f, -.1f);
            UI.localEulerAngles = new Vector3(15, -90f, 0);
        }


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
        
        isWorldSpace = false;
    }
}
