using UnityEngine;

public class Open_Doors : MonoBehaviour
{
    public GameObject Left_Door;
    public GameObject Right_Door;
    public bool Is_Entered;

    float time;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Is_Entered)
        {
            time += 1 * Time.deltaTime;
            Left_Door.transform.localEulerAngles = new Vector3(Left_Door.transform.localEulerAngles.x, Mathf.Lerp(90, 0, time), Left_Door.transform.localEulerAngles.z);
            Right_Door.transform.localEulerAngles = new Vector3(Right_Door.transform.localEulerAngles.x, Mathf.Lerp(90, 180, time), Right_Door.transform.localEulerAngles.z);
            // Lerp reaches the open angles at 1 (at 0.9 both doors stayed about 9 degrees short).
            if (time > 1)
            {
                Is_Entered = false;
            }
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "Cart_Base" || other.tag == "Player")
        {
            Is_Entered = true;
        }
    }
}
