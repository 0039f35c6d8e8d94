using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

public class Selection_Cube : MonoBehaviour
{
    public Transform childObject;
    public float maxRayDistance = 100f;
    public XRRayInteractor rayInteractor;

    private bool isChildVisible = false; // Track the visibility state
    // Start is called before the first frame update
    void Start()
    {
        if (XRSettings.enabled)
        {
            StartCoroutine(Assign_rayInteractor());
        }
    }

    IEnumerator Assign_rayInteractor()
    {
        yield return new WaitUntil(() => StoreManeger.Player_references.ins.is_Char_System_Created == true);
        rayInteractor = StoreManeger.Player_references.ins.xrInteractionManager.GetComponent<XR_References>().rayInteractor_right;
    }

    // Update is called once per frame
    void Update()
    {
        if (StoreManeger.User_Settings.Is_Show_Settings)
            return;
        if (StoreManeger.AdminItemUI.ins.Admin_Panel.activeSelf)
            return;

        if (!Switch_Mode.isAdmin)
            return;

        if (XRSettings.enabled)
        {
            if (rayInteractor != null)
            {
                RaycastHit hitInfo;
                if (rayInteractor.TryGetCurrent3DRaycastHit(out hitInfo))
                {
                    if (hitInfo.transform == this.transform)
                    {
                        if (!isChildVisible)
                        {
                            childObject.gameObject.SetActive(true);
                            isChildVisible = true;
                        }
                    }
                    else
                    {
                        if (isChildVisible)
                        {
                            childObject.gameObject.SetActive(false);
                            isChildVisible = false;
                        }
                    }
                }
                else
                {
                    if (isChildVisible)
                    {
                        childObject.gameObject.SetActive(false);
                        isChildVisible = false;
                    }
                }
            }
        }
        else if (Camera.main != null)
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, maxRayDistance))
            {
                if (hit.transform == this.transform)
                {
                    if (!isChildVisible)
                    {
                        childObject.gameObject.SetActive(true);
                        isChildVisible = true;
                    }
                }
                else
                {
                    if (isChildVisible)
                    {
                        childObject.gameObject.SetActive(false);
                        isChildVisible = false;
                    }
                }
            }
            else
            {
                if (isChildVisible)
                {
                    childObject.gameObject.SetActive(false);
                    isChildVisible = false;
                }
            }
        }
    }
}
