/*
 * Sets is_VR from the running platform and XR state, but only once external storage read and write
 * permissions have both been granted. Awake checks both permissions and either starts
 * CheckPlatform or requests the missing ones. OnApplicationFocus checks again each time focus is
 * gained and starts CheckPlatform again whenever both are granted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.XR;

public class GetPlatformType : MonoBehaviour
{
    public static GetPlatformType ins;
    public bool is_VR;

    void Awake()
    {
        ins = this;

        // Check if permissions are already granted
        if (Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE") && Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
        {
            Debug.Log("1 permissions granted.");
            // Check platform
            StartCoroutine(CheckPlatform());
        }
        else
        {
            // Request permissions if not granted
            CheckAndRequestPermissions();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Check permissions when the application gains focus
        if (hasFocus)
        {
            CheckPermissionsResult();
        }
    }

    void CheckAndRequestPermissions()
    {
        if (!Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE"))
        {
            // Each missing permission is requested on its own; the outcome is read later in
            // CheckPermissionsResult, not here.
            Permission.RequestUserPermission("android.permission.READ_EXTERNAL_STORAGE");
        }

        if (!Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
        {
            Permission.RequestUserPermission("android.permission.WRITE_EXTERNAL_STORAGE");
        }
    }

    void CheckPermissionsResult()
    {
        // After the permissions are granted, check platform
        if (Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE") && Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
        {
            Debug.Log("2 permissions granted.");
            StartCoroutine(CheckPlatform());
        }
        else
        {
            Debug.LogWarning("permissions denied.");
        }
    }

    IEnumerator CheckPlatform()
    {
        // is_VR keeps its default of false during this one-second wait.
        yield return new WaitForSeconds(1);

        // Android and any platform not listed take is_VR from XRSettings.enabled, while WebGL and
        // the Windows editor are always non-VR.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (XRSettings.enabled)
            {
                is_VR = true;
            }
            else
            {
                is_VR = false;
            }
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            // Check platform
            is_VR = false;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            is_VR = false;
        }
        else
        {
            if (XRSettings.enabled)
            {
                is_VR = true;
            }
            else
            {
                is_VR = false;
            }
        }
    }
}
