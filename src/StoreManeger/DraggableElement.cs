/*
 * Lets a UI tile be dragged to a new place in a grid. When a drag starts, an empty placeholder of
 * the tile's size takes its slot, the tile moves to the canvas root and the grid layout is
 * switched off. During the drag the tile follows the pointer, and the placeholder moves to
 * whichever sibling is under the mouse. On drop the tile takes the placeholder's index and the
 * layout is switched back on. Follower is eased toward the tile each frame and kept at the same
 * sibling index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StoreManeger
{
    public class DraggableElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Transform originalParent;
        private int originalSiblingIndex;
        private GameObject placeholder;
        private CanvasGroup canvasGroup;
        private Canvas canvas;
        public GameObject Container;
        private RectTransform rectTransform;
        public GameObject Follower;
        public float tmr;
        public bool Start_Lerp;

        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            rectTransform = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();
        }

        void Start()
        {
            tmr = 0;
            Start_Lerp = true;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            originalParent = transform.parent;
            originalSiblingIndex = transform.GetSiblingIndex();

            placeholder = new GameObject("Placeholder");
            placeholder.transform.SetParent(originalParent, false);
            placeholder.transform.SetSiblingIndex(originalSiblingIndex);

            LayoutElement le = placeholder.AddComponent<LayoutElement>();
            le.preferredWidth = rectTransform.rect.width;
            le.preferredHeight = rectTransform.rect.height;

            // Lets pointer hits pass through the dragged tile to the tiles under it; this is
            // restored on drop.
            canvasGroup.blocksRaycasts = false;
            transform.SetParent(canvas.transform, true);

            Container.GetComponent<GridLayoutGroup>().enabled = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The delta is in screen pixels, so it is divided by the scale factor: 20 pixels at
            // scale 2 moves the tile 10 canvas units.
            rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;

            for (int i = 0; i < originalParent.childCount; i++)
            {
                if (originalParent.GetChild(i) == placeholder.transform)
                    continue;

                RectTransform child = originalParent.GetChild(i).GetComponent<RectTransform>();
                if (RectTransformUtility.RectangleContainsScreenPoint(child, Input.mousePosition, canvas.worldCamera))
                {
                    int childIndex = child.GetSiblingIndex();

                    // A tile hovered before the placeholder puts it in front of that tile. One
                    // hovered after puts it behind: SetSiblingIndex takes the placeholder out
                    // first, which moves that tile one place down, so its old index is behind it.
                    if (childIndex < placeholder.transform.GetSiblingIndex())
                    {
                        placeholder.transform.SetSiblingIndex(childIndex);
                    }
                    else
                    {
                        placeholder.transform.SetSiblingIndex(childIndex);
                    }
                    break;
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            int newSiblingIndex = placeholder.transform.GetSiblingIndex();
            transform.SetParent(originalParent);
            transform.SetSiblingIndex(newSiblingIndex);

            Destroy(placeholder);

            canvasGroup.blocksRaycasts = true;

            Container.GetComponent<GridLayoutGroup>().enabled = true;
            tmr = 0;
            Start_Lerp = true;
        }

        void Update()
        {
            if (Start_Lerp)
            {
                // The lerp factor grows by 0.5 per second and reaches 1 after 2 seconds. Lerp
                // clamps it at 1, so from then on the follower sits exactly on the tile.
                tmr += 0.5f * Time.deltaTime;
                Follower.transform.position = Vector3.Lerp(Follower.transform.position, transform.position, tmr);
                Follower.transform.SetSiblingIndex(transform.GetSiblingIndex());
            }
        }
    }
}
