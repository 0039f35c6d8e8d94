/*
 * Builds the goods on one shelf. OnEnable picks the shelf data, falling back to the demo shelf of
 * the first board when no width is set, and destroys groups and price tags built before. It then
 * splits the shelf into one ShelfSection per item id, with equal widths and per-axis item counts,
 * and starts FillShelf. FillShelf fetches each section's asset through AssetsDownloader in turn
 * and places the section at a running x offset. It disables the component when done, which is the
 * signal ChargeBoard waits for. ResetShelf rebuilds the shelf from the board chosen in
 * Admin_Control.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace StoreManeger
{
    public class ChargeShelf : MonoBehaviour
    {
        public Store theStore;
        public Item[] storeItems;
        public Vector3 dimensions;
        public Shelf theShelf;
        public ShelfSection[] shelfSections;
        /// <summary>
        /// Index of this shelf within a board's shelves, used whenever shelf data is picked from
        /// StoreData.
        /// </summary>
        public int demoShelfNumber;
        /// <summary>
        /// Hold one section's price and width only while they are passed to fillItem.
        /// </summary>
        private string ItemPrice;
        private float Shelf_Width;

        /// <summary>
        /// The shelf's collider is on only in admin mode.
        /// </summary>
        void Awake()
        {
            if (Switch_Mode.isAdmin == true)
            {
                gameObject.GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                gameObject.GetComponent<BoxCollider>().enabled = false;
            }
        }
        void Start()
        {
        }
        private void OnEnable()
        {
            if (string.IsNullOrWhiteSpace(theShelf.w))
            {
                theShelf = StoreData.ins.theStore.boards[0].shelves[demoShelfNumber];
            }

            if (shelfSections.Length > 0)
            {
                for (int i = 0; i < shelfSections.Length; i++)
                {
                    // Item groups built on an earlier enable are destroyed before the sections are
                    // rebuilt, with their price tags (kept elsewhere, they were left standing).
                    Destroy(shelfSections[i].ItemsGroup);
                    Destroy(shelfSections[i].PriceTag);
                }
            }
            // Section i takes Items()[i], so Items() must return at least as many entries as
            // itemsids.
            shelfSections = new ShelfSection[theShelf.itemsids.Length];

            // Sizes are written with a dot, so they are read in the invariant culture.
            // Every section gets an equal share of the shelf width. For example, w "1.2" with 3
            // items gives 0.4 per section. With zero item ids the width becomes infinity, but no
            // section is built.
            float width = float.Parse(theShelf.w, CultureInfo.InvariantCulture) / theShelf.itemsids.Length;
            float height = float.Parse(theShelf.h, CultureInfo.InvariantCulture);
            float depth = float.Parse(theShelf.d, CultureInfo.InvariantCulture);
            for (int i = 0; i < shelfSections.Length; i++)
            {
                shelfSections[i] = new ShelfSection();
                shelfSections[i].iteminfo = theShelf.Items()[i].info;
                shelfSections[i].layers = theShelf.Items()[i].layers;
                shelfSections[i].w = width;
                shelfSections[i].h = height;
                shelfSections[i].d = depth;
                shelfSections[i].itemWidth = float.Parse(shelfSections[i].iteminfo.w, CultureInfo.InvariantCulture);
                shelfSections[i].itemHeight = float.Parse(shelfSections[i].iteminfo.h, CultureInfo.InvariantCulture);
                shelfSections[i].itemDepth = float.Parse(shelfSections[i].iteminfo.d, CultureInfo.InvariantCulture);

                // Counts are truncated to whole items: a 0.4 section with items 0.15 wide gives
                // 0.4 / 0.15 = 2.67, so 2 across.
                shelfSections[i].widthNum = (int)(shelfSections[i].w / shelfSections[i].itemWidth);
                shelfSections[i].heightNum = (int)(shelfSections[i].h / shelfSections[i].itemHeight);
                shelfSections[i].depthNum = (int)(shelfSections[i].d / shelfSections[i].itemDepth);
            }
            StartCoroutine(FillShelf());
        }
        /// <summary>
        /// Waits one frame first, then handles sections strictly in order, each waiting for its
        /// download callback before going on.
        /// </summary>
        IEnumerator FillShelf()
        {
            yield return true;
            float LastSectionPos = 0;
            for (int i = 0; i < shelfSections.Length; i++)
            {
                
                    bool isDownloaded = false;

                    yield return StartCoroutine(AssetsDownloader.ins.DownloadAsset(shelfSections[i].iteminfo.code.ToString(), result =>
                    {
                        isDownloaded = result;
                    }));

                    if (isDownloaded)
                    {
                        // Price comes from the store's item table, keyed by item code.
                        ItemPrice = StoreData.itemsCodeDictionary[shelfSections[i].iteminfo.code].price;
                        Shelf_Width = shelfSections[i].w;
                        shelfSections[i].fillItem(this.transform, new Vector3(LastSectionPos, 0, 0), ItemPrice, Shelf_Width);
                        // The offset grows only for placed sections, so a failed download leaves
                        // no gap: with sections 0.4 wide and the second failing, the first sits at
                        // 0 and the third at 0.4.
                        LastSectionPos += shelfSections[i].w;
                    }
                else
                {
                    Debug.LogError("Ther is error downloading the asset ("+ shelfSections[i].iteminfo.code+")");
                }
                // The pause follows every section, failed ones included.
                yield return new WaitForSeconds(ChargeStore.delayTime);
                yield return new WaitForEndOfFrame(); 
                
            }
            // Disabling marks the fill as finished for ChargeBoard.
            this.enabled = false;
        }
        public void ResetShelf()
        {
            theShelf = null;
            if (shelfSections != null)
            {
                for (int i = 0; i < shelfSections.Length; i++)
                {
                    // Sections never built, after a failed download or an item type fillItem does
                    // not handle, have nothing to destroy.
                    if (shelfSections[i].ItemsGroup != null)
                    {
                        // The price tag goes with its group, as in OnEnable.
                        Destroy(shelfSections[i].ItemsGroup);
                        Destroy(shelfSections[i].PriceTag);
                    }
                }
            }

            // Left empty so the cleanup in InitializeShelf finds nothing more to destroy.
            shelfSections = new ShelfSection[0];
            // InitializeShelf picks the shelf first: enabling the component triggers OnEnable,
            // which reads it (it threw on the null above), rebuilds the sections and starts FillShelf.
            InitializeShelf();
            this.enabled = true;
        }
        /// <summary>
        /// Picks the shelf from the admin's board, e.g. board_id 2 reads boards[1], with the same
        /// fallback as OnEnable. It builds the sections the same way but does not fill them.
        /// </summary>
        private void InitializeShelf()
        {

            int boardId = Admin_Control.ins.board_id; // boards start counting from 1

            theShelf = StoreData.ins.theStore.boards[boardId - 1].shelves[demoShelfNumber];

            if (string.IsNullOrWhiteSpace(theShelf.w))
            {
                theShelf = StoreData.ins.theStore.boards[0].shelves[demoShelfNumber];
            }

            if (shelfSections != null)
            {
                if (shelfSections.Length > 0)
                {
                    for (int i = 0; i < shelfSections.Length; i++)
                    {
                        if (shelfSections[i].ItemsGroup != null)
                        {
                            Destroy(shelfSections[i].ItemsGroup);
                        }
                    }
                }
            }
            

            // Same sizing as in OnEnable, which runs after this and repeats it.
            shelfSections = new ShelfSection[theShelf.itemsids.Length];

            float width = float.Parse(theShelf.w, CultureInfo.InvariantCulture) / theShelf.itemsids.Length;
            float height = float.Parse(theShelf.h, CultureInfo.InvariantCulture);
            float depth = float.Parse(theShelf.d, CultureInfo.InvariantCulture);
            for (int i = 0; i < shelfSections.Length; i++)
            {
                shelfSections[i] = new ShelfSection();
                shelfSections[i].iteminfo = theShelf.Items()[i].info;
                shelfSections[i].layers = theShelf.Items()[i].layers;
                shelfSections[i].w = width;
                shelfSections[i].h = height;
                shelfSections[i].d = depth;
                shelfSections[i].itemWidth = float.Parse(shelfSections[i].iteminfo.w, CultureInfo.InvariantCulture);
                shelfSections[i].itemHeight = float.Parse(shelfSections[i].iteminfo.h, CultureInfo.InvariantCulture);
                shelfSections[i].itemDepth = float.Parse(shelfSections[i].iteminfo.d, CultureInfo.InvariantCulture);

                shelfSections[i].widthNum = (int)(shelfSections[i].w / shelfSections[i].itemWidth);
                shelfSections[i].heightNum = (int)(shelfSections[i].h / shelfSections[i].itemHeight);
                shelfSections[i].depthNum = (int)(shelfSections[i].d / shelfSections[i].itemDepth);
            }
        }
    }
}
