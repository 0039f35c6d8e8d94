/*
 * A static admin flag selects canvas layouts; Awake stores this instance in ins.
 */
using Unity.XR.CoreUtils;
using UnityEngine;

public class Switch_Mode : MonoBehaviour
{
    public static bool isAdmin = false;
    public static Switch_Mode ins;
    void Awake()
    {
        ins = this;
    }
}
