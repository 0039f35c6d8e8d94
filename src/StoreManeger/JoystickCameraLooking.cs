using UnityEngine;

namespace StoreManeger
{
    public class JoystickCameraLooking : MonoBehaviour
    {
        private bool looking = false;  // Track if the player is looking with the joystick

        public float freeLookSensitivity = 2f;  // Sensitivity for free look
        public Joystick joystick;  // Reference to the joystick
        public float joystickThreshold = 0.1f;  // Threshold for detecting joystick movement

        void Update()
        {
            if (Mathf.Abs(joystick.Horizontal) > joystickThreshold || Mathf.Abs(joystick.Vertical) > joystickThreshold)
            {
                StartLooking();
                Customer_Control.ins.Is_Player_Moving = true;
                Basket_Items.ins.Show_Items_Panel = false;
            }
            else
            {
                StopLooking();
                Customer_Control.ins.Is_Player_Moving = false;
            }

            if (looking)
            {
                // Apply smooth camera movement using joystick input
                float horizontalRotation = transform.localEulerAngles.y + joystick.Horizontal * freeLookSensitivity;
                float verticalRotation = transform.localEulerAngles.x - joystick.Vertical * freeLookSensitivity;
                // The pitch (read as 0..360) stays short of straight up or down; past it the view turned over.
                verticalRotation = Mathf.Clamp(verticalRotation > 180 ? verticalRotation - 360 : verticalRotation, -89f, 89f);

                // Apply rotation to the camera
                transform.localEulerAngles = new Vector3(verticalRotation, horizontalRotation, 0f);
            }
        }

        private void OnDisable()
        {
            StopLooking();
        }

        // Start looking around with the joystick
        public void StartLooking()
        {
            if (!looking)
            {
                looking = true;
                Cursor.visible = false;  // Hide the cursor
            }
        }

        // Stop looking around with the joystick
        public void StopLooking()
        {
            if (looking)
            {
                looking = false;
                Cursor.visible = true;  // Show the cursor
            }
        }
    }
}
