using UnityEngine;

public class Rotate_Object : MonoBehaviour
{
    public float speed = 120f;
    public Transform parent;
    bool isRot;

    // Update is called once per frame
    void Update()
    {
        if (!isRot)
            return;
        float mouseX = Input.GetAxis("Mouse X") * speed;
        transform.localEulerAngles -= Vector3.up * mouseX * Time.deltaTime;

        float mouseY = Input.GetAxis("Mouse Y") * speed;
        parent.localEulerAngles -= Vector3.right * mouseY * Time.deltaTime;
    }
    private void OnMouseDown()
    {
        isRot = true;
    }

    private void OnMouseUp()
    {
        isRot = false;
    }
}
