/*
 * Registers a new account by posting a NewUserData record as JSON to the AddUser.php script under
 * StoreDirectory.PhpPath, then stores the outcome in public fields. Awake puts the instance in the
 * static ins. Callers start AddNewUser as a coroutine and read Success, Status and RegisteredUser
 * once it finishes, because the method sets them only after the request completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace StoreManeger
{
    public class AddUser : MonoBehaviour
    {
        public static AddUser ins;
        [SerializeField] public string Status;
        [SerializeField] public bool Success;
        [SerializeField] public string RegisteredUser;

        void Awake()
        {
            ins = this;
        }


        /// <summary>
        /// Status, Success and RegisteredUser keep their previous values while the request is in
        /// flight. Both the success and the failure path overwrite Status and Success only after
        /// the response arrives, but RegisteredUser changes only on success.
        /// </summary>
        public IEnumerator AddNewUser(NewUserData newUser)
        {
            string url = StoreDirectory.PhpPath + "AddUser.php";
            string jsonUserData = JsonUtility.ToJson(newUser);
            Debug.Log("Sending new user data ... " + newUser.name);
            using UnityWebRequest request = new UnityWebRequest(url, "POST");
            byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonUserData);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("User addition success: " + request.downloadHandler.text);
                RegisteredUser = request.downloadHandler.text;
                Status = "Your account has been created, Activate it";
                Success = true;
            }
            else
            {
                Debug.LogError("User addition failed: " + request.error);
                Status = "User sign up failed, try later";
                Success = false;
            }

            yield return true;
        }



        /// <summary>
        /// JsonUtility serializes only the public fields below, so their names become the JSON keys
        /// the script receives.
        /// </summary>
        [System.Serializable]
        public class NewUserData
        {
            public string name;
            public string pass;
            public int phone;
            public string email;
            public string address;
            public string city;
            public string country;
            public string own;
            public int status;
        }
    }
}
