/*
 * Lets an administrator pick a shelf, either by a left mouse click in Update or by the XR ray
 * through VR_Admin_Selection, and fills the admin panel with that shelf's items, its board and
 * shelf names and its section count. Both paths clear the children of the panel's Container and
 * Follower_Parent, size AdminItemUI.ins.newElement to the shelf's item count, then call
 * Create_Items_In_Admin_Panel once per item code. The public fields keep the values from the last
 * pick. A right mouse click closes the admin, add and change panels and turns movement back on.
 * The component switches itself off outside admin mode.
 */
using StoreManeger;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;
using NexusCharacterSystem;

namespace StoreManeger {
public class Admin_Control : MonoBehaviour
{
    /// <summary>
    /// Set in Awake even when the component then disables itself, so Player_references can still
    /// assign rayInteractor through it in XR admin mode.
    /// </summary>
    public static Admin_Control ins;
    /// <summary>
    /// Right-hand ray used by VR_Admin_Selection. Player_references assigns it only after the XR
    /// rig is set up in admin mode, so it is unset before that.
    /// </summary>
    public XRRayInteractor rayInteractor;
    /// <summary>
    /// After a pick, code and model hold the values of the shelf's last item, because each loop
    /// pass overwrites them.
    /// </summary>
    public string code = "", model = "", shelf_name = "", board_name = "";
    public RawImage No_Thumb_Img;
    public GameObject _Player;
    public GameObject Admin_Start_Pos;
    public Text txt_Board_Name,txt_Shelf_Name,txt_Shelf_Section_Num;

    /// <summary>
    /// Number of item ids on the picked shelf, and also the length given to newElement.
    /// </summary>
    public int count;
    public int shelf_section_length;
    public int shelf_id;
    public int board_id;

    public GameObject currentShelf;
    // --------------------------->
    void Awake()
    {
        ins = this;
        // Awake runs even on a disabled component, so this choice decides whether Update and Start
        // run at all. A disabled component gets no Update, and its Start waits until it is
        // enabled, so the cart is hidden only in admin mode.
        if (Switch_Mode.isAdmin)
            this.enabled = true;
        else
            this.enabled = false;
    }
    private void Start()
    {
        // Start runs after every Awake, so this overrides Player_references.Awake, which turns the
        // cart on when XR is off.
        Player_references.ins.Shopping_Cart.SetActive(false);
    }
    void Update()
    {
        // Guards against the mode changing after Awake left the component enabled.
        if (!Switch_Mode.isAdmin) return;

        // Only a fresh left click counts, and only when the panel is closed, the tutorial image
        // and settings are hidden, and neither the mouse nor the first touch is over UI, so clicks
        // on the open panel never start a new pick.
        if (Input.GetMouseButtonDown(0) && !AdminItemUI.ins.Admin_Panel.activeSelf && !StoreManeger.User_Settings.ins.Tutorial_Img.gameObject.activeSelf &&!StoreManeger.User_Settings.Is_Show_Settings && !IsPointerOverUI() && !IsTouchOverUI())
        {
            RaycastHit raycastHit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out raycastHit))
            {
                // The hit must carry both a ChargeShelf and the Shelf tag; anything else is
                // ignored.
                if (raycastHit.collider.GetComponent<ChargeShelf>()!=null &&raycastHit.collider.tag == "Shelf")
                {
                    AdminItemUI.ins.Admin_Panel.SetActive(true);
                    // Movement stays off until the right-click branch below turns it back on.
                    Player_references.ins.Disable_Movement();
                    count = raycastHit.collider.GetComponent<ChargeShelf>().theShelf.itemsids.Length;
                    code = "";
                    model = "";
                    shelf_section_length = 0;

                    // Destroy is deferred to the end of the frame, so childCount stays fixed
                    // during the loop and every old entry is removed.
                    if (AdminItemUI.ins.Container.transform.childCount > 0)
                        for (int i = 0; i < AdminItemUI.ins.Container.transform.childCount; i++)
                            Destroy(AdminItemUI.ins.Container.transform.GetChild(i).gameObject);

                    if (AdminItemUI.ins.Follower_Parent.transform.childCount > 0)
                        for (int i = 0; i < AdminItemUI.ins.Follower_Parent.transform.childCount; i++)
                            Destroy(AdminItemUI.ins.Follower_Parent.transform.GetChild(i).gameObject);

                    currentShelf = raycastHit.collider.gameObject;
                    // Sized before the loop so Create_Items_In_Admin_Panel has one slot per item.
                    // Items() must hold at least itemsids.Length entries, or the indexing below
                    // throws.
                    AdminItemUI.ins.newElement = new GameObject[count];

                    for (int i = 0; i < count; i++)
                    {
                        code = raycastHit.collider.GetComponent<ChargeShelf>().theShelf.Items()[i].info.code.ToString();
                    
                        string type = StoreData.itemsCodeDictionary[code].info.type;

                        // Type "0" items take their model's name and type "11" items their nam.
                        // Any other type is only logged, but the item is still added to the panel.
                        switch (type)
                        {
                            case "0":
                                model = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.Items()[i].info.GetModel().name;
                                break;
                            
                            case "11":
                                model = (raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.Items()[i].info.nam);
                                break;
                            
                            default:
                                print("Unsupported item type: " + type);
                                break;
                        }

                        AdminItemUI.ins.Create_Items_In_Admin_Panel(code);
                    }

                    shelf_section_length = raycastHit.collider.transform.GetComponent<ChargeShelf>().shelfSections.Length;
                    // The board is read from the shelf collider's grandparent, which must carry a
                    // ChargeBoard.
                    board_id = raycastHit.collider.transform.parent.parent.GetComponent<ChargeBoard>().theBoard.id;
                    board_name = raycastHit.collider.transform.parent.parent.GetComponent<ChargeBoard>().theBoard.nam;
                    shelf_id = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.id;
                    shelf_name = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.nam.ToString();
                    print("shelf id : " + shelf_id.ToString());
                    txt_Board_Name.text = board_name;
                    txt_Shelf_Name.text= shelf_name;
                    txt_Shelf_Section_Num.text = shelf_section_length.ToString();

                }
            }
        }

        // On every platform a right click closes the admin, add and change panels together and
        // turns movement back on.
        if (NexusCharacterSystem.SystemDetection.Instance.platformType == SystemDetection.PlatformType.Desktop) {
            if (Input.GetMouseButtonDown(1))
            {
                AdminItemUI.ins.Admin_Panel.SetActive(false);
                AdminItemUI.ins.Add_Items_Panel.SetActive(false);
                AdminItemUI.ins.Change_Items_Panel.SetActive(false);
                Player_references.ins.Enable_Movement();
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(1))
            {
                AdminItemUI.ins.Admin_Panel.SetActive(false);
                AdminItemUI.ins.Add_Items_Panel.SetActive(false);
                AdminItemUI.ins.Change_Items_Panel.SetActive(false);
                Player_references.ins.Enable_Movement();
            }

        }
    }



    bool IsPointerOverUI()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// Checks only the first touch, and returns false when there are no touches.
    /// </summary>
    bool IsTouchOverUI()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return true;
            }
        }
        return false;
    }
    
    
    
    /// <summary>
    /// Does the same selection as the left-click path in Update, but uses rayInteractor's current
    /// 3D hit instead of a camera ray. Unlike that path, it leaves movement enabled. It needs
    /// rayInteractor set, so it only works after the XR admin setup.
    /// </summary>
    public void VR_Admin_Selection() {
        RaycastHit rayHit;
            if (!AdminItemUI.ins.Admin_Panel.activeSelf && !StoreManeger.User_Settings.ins.Tutorial_Img.gameObject.activeSelf && !StoreManeger.User_Settings.Is_Show_Settings) {
                if (rayInteractor.TryGetCurrent3DRaycastHit(out rayHit)) {
                    if (rayHit.collider.GetComponent<ChargeShelf>() != null && rayHit.collider.tag == "Shelf") {
                        AdminItemUI.ins.Admin_Panel.SetActive(true);
                        count = rayHit.collider.GetComponent<ChargeShelf>().theShelf.itemsids.Length;
                        code = "";
                        model = "";
                        shelf_section_length = 0;

                        if (AdminItemUI.ins.Container.transform.childCount > 0)
                            for (int i = 0; i < AdminItemUI.ins.Container.transform.childCount; i++)
                                Destroy(AdminItemUI.ins.Container.transform.GetChild(i).gameObject);

                        if (AdminItemUI.ins.Follower_Parent.transform.childCount > 0)
                            for (int i = 0; i < AdminItemUI.ins.Follower_Parent.transform.childCount; i++)
                                Destroy(AdminItemUI.ins.Follower_Parent.transform.GetChild(i).gameObject);

                        currentShelf = rayHit.collider.gameObject;
                        AdminItemUI.ins.newElement = new GameObject[count];

                        for (int i = 0; i < count; i++) {
                            code = rayHit.collider.GetComponent<ChargeShelf>().theShelf.Items()[i].info.code.ToString();
                            // An image item (type "11") has no model: its name is used, as in the
                            // desktop pick (GetModel().name threw and left the panel empty).
                            ItemInfo info = rayHit.collider.transform.GetComponent<ChargeShelf>().theShelf.Items()[i].info;
                            model = info.GetModel() != null ? info.GetModel().name : info.nam;

                            AdminItemUI.ins.Create_Items_In_Admin_Panel(code);
                        }

                        shelf_section_length = rayHit.collider.transform.GetComponent<ChargeShelf>().shelfSections.Length;
                        board_id = rayHit.collider.transform.parent.parent.GetComponent<ChargeBoard>().theBoard.id;
                        board_name = rayHit.collider.transform.parent.parent.GetComponent<ChargeBoard>().theBoard.nam;
                        shelf_id = rayHit.collider.transform.GetComponent<ChargeShelf>().theShelf.id;
                        shelf_name = rayHit.collider.transform.GetComponent<ChargeShelf>().theShelf.nam.ToString();

                        txt_Board_Name.text = board_name;
                        txt_Shelf_Name.text = shelf_name;
                        txt_Shelf_Section_Num.text = shelf_section_length.ToString();

                    }
                }
            }
    }
}
}
