/*
 * Makes an XR-grabbable store item that is either added to the cart or destroyed, depending on
 * where it is released. While it is held, snap turning and the player's controller movement are
 * off and its collider is a trigger. Touching a "Basket" or "Cancel" tagged collider sets
 * is_in_cart and tints the first material. On release, is_in_cart picks the branch, the clouds are
 * hidden, and turning and movement come back on.
 */
using TMPro;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using static StoreManeger.Player_references;

namespace StoreManeger
{
    public class GrabReleaseCheck : XRGrabInteractable
    {
        public XROrigin XR_Origin;
        /// <summary>
        /// Only OnTriggerEnter on "Basket" sets this true; "Cancel" or leaving either zone clears
        /// it.
        /// </summary>
        bool is_in_cart = false;
        protected override void OnSelectEntered(SelectEnterEventArgs args)
        {
            base.OnSelectEntered(args);

            XR_References.instance.XR_Origin.GetComponent<SnapTurnProviderBase>().enabled = false;
            // As a trigger, the held item passes into the zones and raises OnTriggerEnter/Exit
            // instead of being blocked by them.
            GetComponent<BoxCollider>().isTrigger = true;
            ins.charMovement.Controllers_SetActive = false;
        }

        protected override void OnSelectExited(SelectExitEventArgs args)
        {
            base.OnSelectExited(args);

            XR_References.instance.XR_Origin.GetComponent<SnapTurnProviderBase>().enabled = true;
            // Released over Cancel or outside any zone, the item plays the recycle sound, the cart
            // and info panel state is cleared, and the object is destroyed.
            if (!is_in_cart)
            {
                ins.EmptyRecycle.Play();
                Basket_Items.ins.Item_Info_Panel.SetActive(false);
                Basket_Items.ins.Show_Items_Panel = false;
                Basket_Items.ins.Show_Cart_Panel = false;
                Basket_Items.ins._Cart_Item_Name = "";
                Destroy(gameObject);
            }
            else
            {
                Basket_Items.ins.Add_To_Cart();
                GetComponent<BoxCollider>().isTrigger = false;
                GetComponent<MeshRenderer>().materials[0].color = Color.white;
            }
            ins.Cloud_Basket.SetActive(false);
            ins.Cloud_Delete.SetActive(false);

            Player_references.ins.charMovement.Controllers_SetActive = true;


        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Basket")
            {
                is_in_cart = true;
                GetComponent<MeshRenderer>().materials[0].color = Color.green;
            }
            if (other.tag == "Cancel")
            {
                is_in_cart = false;
                GetComponent<MeshRenderer>().materials[0].color = Color.red;
            }

        }
        private void OnTriggerExit(Collider other)
        {
            // Moving from Basket straight to outside resets to white and not-in-cart, so a later
            // release discards the item.
            if (other.tag == "Basket" || other.tag == "Cancel")
            {
                is_in_cart = false;
                GetComponent<MeshRenderer>().materials[0].color = Color.white;

            }

        }




    }
}
