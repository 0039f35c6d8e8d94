/*
 * Holds the sizes of one section of a shelf and builds its contents. ChargeShelf fills in the
 * section and item sizes and the per-axis counts, then calls fillItem once the item's asset is
 * available. For item type "0" fillItem places copies of the downloaded model in a grid. For type
 * "11" it places textured transparent quads made from a local image, and any other type builds
 * nothing and leaves ItemsGroup null. Both built types then move the group to its offset on the
 * shelf, add a price tag that ends up in a shared container, and combine the group's meshes.
 */
using NGaze.ProceduralMesh;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using StoreManeger;
using NGaze.ProceduralMesh.Unity.Extension;
using UnityEngine.UI;

namespace StoreManeger
{
    [System.Serializable]
    public class ShelfSection
    {
        /// <summary>
        /// Parent of every copy in the section; ChargeShelf destroys it when the shelf is rebuilt.
        /// </summary>
        public GameObject ItemsGroup;
        // The section's price tag, which lives outside ItemsGroup (see below), so that a refill
        // can remove it with the group.
        public GameObject PriceTag;
        public float w;
        public float h;
        public float d;
        public float itemWidth;
        public float itemHeight;
        public float itemDepth;
        /// <summary>
        /// How many items fit along each axis, set by ChargeShelf; fillItem overwrites the depth or
        /// height count with 1 according to layers.
        /// </summary>
        public int widthNum;
        public int heightNum;
        public int depthNum;
        public ItemInfo iteminfo;
        /// <summary>
        /// Added only outside admin mode.
        /// </summary>
        public BoxCollider ItemsGroupBoxCollider;
        private Vector3 ColliderSize;
        /// <summary>
        /// "0" stacks items upward one row deep; any other value lays them one high, filling the
        /// depth.
        /// </summary>
        public string layers;
        /// <summary>
        /// LastSectionPos is the section's local offset on the shelf; Shelf_Wide is the section
        /// width passed by ChargeShelf and places the price tag.
        /// </summary>
        public void fillItem(Transform parentShelf, Vector3 LastSectionPos, string Item_Price, float Shelf_Wide)
        {
            switch (iteminfo.type)
            {
                case "0":


                    ItemsGroup = new GameObject(iteminfo.code + "-Group");
                    ItemsGroup.tag = "Item";

                    // Add BoxCollider to player to make him able to detect items
                    if (Switch_Mode.isAdmin == false)
                    {
                        ItemsGroupBoxCollider = ItemsGroup.AddComponent<BoxCollider>();
                        // Sized from the counts before layers reduces one of them, so the collider
                        // spans the whole fitted volume. Its center is half its size because items
                        // grow from the group's origin toward positive axes, e.g. 2 x 3 x 4 items
                        // of 0.1 give size (0.2, 0.3, 0.4) and center (0.1, 0.15, 0.2).
                        ColliderSize = new Vector3(widthNum * itemWidth, heightNum * itemHeight, depthNum * itemDepth);
                        ItemsGroupBoxCollider.size = ColliderSize;
                        ItemsGroupBoxCollider.center = ColliderSize / 2;
                    }
                    // The model is cached on iteminfo; the first call takes it from the
                    // downloader's loaded assets by item code.
                    if (!iteminfo.GetModel())
                    {
                        iteminfo.SetModel(AssetsDownloader.ins.loadedAssets[iteminfo.code.ToString()]);
                    }

                    if (layers == "0")
                    {
                        depthNum = 1;
                    }
                    else
                    {
                        heightNum = 1;
                    }
                    for (int i = 0; i < widthNum; i++)
                    {
                        for (int j = 0; j < heightNum; j++)
                        {
                            for (int k = 0; k < depthNum; k++)
                            {
                                // The group was created at the world origin without rotation, so
                                // these world positions become local ones after parenting. Each
                                // copy is centered in its slot on x and z and rests on its row on
                                // y: with itemWidth 0.1, i = 2 gives x = 0.25.
                                GameObject temp = GameObject.Instantiate(iteminfo.GetModel(), new Vector3(itemWidth * (float)(i + 0.5), itemHeight * j, itemDepth * (float)(k + 0.5)), Quaternion.identity);
                                // Shrinking each copy to 98% leaves a small gap between neighbours
                                // placed exactly one item size apart.
                                temp.transform.localScale = temp.transform.localScale * 0.98f;
                                temp.transform.parent = ItemsGroup.transform;
                                // Random.Range with ints excludes the upper bound, so copies turn
                                // between 177 and 182 degrees.
                                temp.transform.localEulerAngles = new Vector3(0, 180 + Random.Range(-3, 3), 0);
                            }
                        }

                    }

                    // The group is moved only after filling, taking every copy along to the
                    // section's offset.
                    ItemsGroup.transform.parent = parentShelf;
                    ItemsGroup.transform.localEulerAngles = Vector3.zero;
                    ItemsGroup.transform.localPosition = LastSectionPos;

                    // Price Tag
                    GameObject priceTag = GameObject.Instantiate(Player_references.ins.PriceTag,
                        new Vector3(itemWidth, itemHeight, itemDepth), Quaternion.identity);
                    // The tag is positioned while under ItemsGroup, half a section width along x,
                    // then moved to the shared container; assigning transform.parent keeps its
                    // world pose.
                    priceTag.transform.localEulerAngles = parentShelf.transform.localEulerAngles;
                    priceTag.transform.parent = ItemsGroup.transform;
                    priceTag.name = "PriceTag-" + iteminfo.code;
                    priceTag.transform.localPosition = new Vector3(((Shelf_Wide) / 2) - 0.01f, -0.04f, -0.058f);
                    priceTag.transform.GetChild(0).GetComponent<Canvas>().worldCamera = Camera.main;
                    priceTag.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = Item_Price;
                    priceTag.transform.parent = Player_references.ins.PriceTags_Container.transform;
                    // Kept so ChargeShelf can destroy the tag together with its group.
                    PriceTag = priceTag;


                    //Add MeshCombiner Script to Optimize the Performance
                    MeshCombiner GO_combineMeshes = ItemsGroup.AddComponent<MeshCombiner>();
                    GO_combineMeshes.CreateMultiMaterialMesh = true;
                    GO_combineMeshes.DestroyCombinedChildren = true;
                    GO_combineMeshes.CombineMeshes(false);
                    break;
                // Image items: each copy is a quad textured with the item's image.
                case "11":

                    Debug.Log("Creating item`s image here");

                    ItemsGroup = new GameObject(iteminfo.code + "-Group");
                    ItemsGroup.tag = "Item";

                    // Add BoxCollider to player to make him able to detect items
                    if (Switch_Mode.isAdmin == false)
                    {
                        ItemsGroupBoxCollider = ItemsGroup.AddComponent<BoxCollider>();
                        ColliderSize = new Vector3(widthNum * itemWidth, heightNum * itemHeight, depthNum * itemDepth);
                        ItemsGroupBoxCollider.size = ColliderSize;
                        ItemsGroupBoxCollider.center = ColliderSize / 2;
                    }


                    if (layers == "0")
                    {
                        depthNum = 1;
                    }
                    else
                    {
                        heightNum = 1;
                    }
                        // One material is shared by every quad of the section and set up for alpha
                        // blending through the URP Lit properties below.
                        Material newMat = new Material(Shader.Find("Universal Render Pipeline/Lit"));
                        // The image is read from the local image folder under the item code with a
                        // .png extension.
                        Sprite sprite = AssetsDownloader.ins.LoadSprite(
                            StoreDirectory.LocalAssetBundlesImgPath + iteminfo.code + ".png");
                        newMat.mainTexture = sprite.texture;

                    newMat.SetFloat("_Surface", 1); // 0 for Opaque, 1 for Transparent
                    // 3000 is the start of Unity's transparent render queue.
                    newMat.renderQueue = 3000;

                    // Alpha clipping is off, so edges are blended rather than cut.
                    newMat.SetFloat("_AlphaClip", 0);

                    // Set Alpha mode (Blending mode)
                    // For Alpha:
                    newMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    newMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    newMat.SetInt("_ZWrite", 0);// default is 1, for transparent it sets to 0

                    for (int i = 0; i < widthNum; i++)
                        {
                            for (int j = 0; j < heightNum; j++)
                            {
                                for (int k = 0; k < depthNum; k++)
                                {

                                GameObject temp = GameObject.CreatePrimitive(PrimitiveType.Quad);
                                

                                // Set position, rotation, and scale
                                temp.transform.position = new Vector3(itemWidth * (i + 0.5f), itemHeight * (j + 0.5f), itemDepth * (k + 0.5f));
                                temp.transform.rotation = Quaternion.identity;
                                temp.transform.localScale = new Vector3(itemWidth, itemHeight, itemDepth);
                                temp.transform.parent = ItemsGroup.transform;
                                // Unlike the models, quads get no 180-degree turn, only the small
                                // random yaw.
                                temp.transform.localEulerAngles = new Vector3(0, Random.Range(-3, 3), 0);

                                Renderer renderer = temp.GetComponent<Renderer>();
                                // Each step back in k lowers the queue by 10: k = 0, 1, 2 give
                                // 3000, 2990, 2980, so rows with higher k draw before those with
                                // lower k.
                                renderer.material = newMat;

                                // Adjust the render queue based on z-axis depth
                                renderer.material.renderQueue = newMat.renderQueue + k * -10;

                                newMat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                                newMat.DisableKeyword("_SURFACE_TYPE_OPAQUE");
                                }
                            }
                        }

                    // Placement, price tag and mesh combining follow the same steps as for type
                    // "0".
                    ItemsGroup.transform.parent = parentShelf;
                    ItemsGroup.transform.localEulerAngles = Vector3.zero;
                    ItemsGroup.transform.localPosition = LastSectionPos;

                    // Price Tag
                    GameObject priceTag2 = GameObject.Instantiate(Player_references.ins.PriceTag,
                        new Vector3(itemWidth, itemHeight, itemDepth), Quaternion.identity);
                    priceTag2.transform.localEulerAngles = parentShelf.transform.localEulerAngles;
                    priceTag2.transform.parent = ItemsGroup.transform;
                    priceTag2.name = "PriceTag-" + iteminfo.code;
                    priceTag2.transform.localPosition = new Vector3(((Shelf_Wide) / 2) - 0.01f, -0.04f, -0.058f);
                    priceTag2.transform.GetChild(0).GetComponent<Canvas>().worldCamera = Camera.main;
                    priceTag2.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = Item_Price;
                    priceTag2.transform.parent = Player_references.ins.PriceTags_Container.transform;
                    PriceTag = priceTag2;


                    //Add MeshCombiner Script to Optimize the Performance
                    MeshCombiner GO_combineMeshes2 = ItemsGroup.AddComponent<MeshCombiner>();
                    GO_combineMeshes2.CreateMultiMaterialMesh = true;
                    GO_combineMeshes2.DestroyCombinedChildren = true;
                    GO_combineMeshes2.CombineMeshes(false);
                    break;
            }



        }
    }
}
