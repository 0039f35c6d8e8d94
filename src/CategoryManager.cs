/*
 * Reads category, subcategory and sub-subcategory lists from three local JSON files, links them
 * into a tree and drives three cascading dropdowns from it. LoadData runs on each enable, builds
 * the tree, resets all three dropdowns to a single placeholder and then fills the first one.
 * Choosing a category refills the second dropdown from that category's linked subcategories and
 * picks the first of them, which in turn refills the third. The two handlers share
 * activeSubcategories, so OnSubcategorySelected indexes into whatever list the last category
 * choice stored.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CategoryManager : MonoBehaviour
{
    [Header("Dropdown References")]
    [SerializeField] private Dropdown categoryDropdown;
    [SerializeField] private Dropdown subcategoryDropdown;
    [SerializeField] private Dropdown subSubcategoryDropdown;

    [Header("Data")]
    public CategoryObj[] Categories;
    private string selectedCategoryId;
    private string selectedSubcategoryId;
    private int selectedSubSubcategoryId;
    private SubcategoryObj[] activeSubcategories;

    void OnEnable()
    {
        StartCoroutine(LoadData());
    }

    public IEnumerator LoadData()
    {
        string jsonString = File.ReadAllText(StoreManeger.StoreDirectory.LocalAssetsPath + "category.json");
        // JsonUtility cannot read a bare top-level array, so the file's array is wrapped in an
        // object whose key matches the wrapper's field name; the next two files are read the same
        // way.
        Categories = JsonUtility.FromJson<CategoryWrapper>("{\"categories\":" + jsonString + "}").categories;

        // Load subcategories
        string subcategoryJson = File.ReadAllText(StoreManeger.StoreDirectory.LocalAssetsPath + "subcategory.json");
        SubcategoryObj[] allSubcategories = JsonUtility.FromJson<SubcategoryWrapper>("{\"subcategories\":" + subcategoryJson + "}").subcategories;

        // Load subsubcategories
        string subSubcategoryJson = File.ReadAllText(StoreManeger.StoreDirectory.LocalAssetsPath + "subsubcategory.json");
        SubSubcategoryObj[] allSubSubcategories = JsonUtility.FromJson<SubSubcategoryWrapper>("{\"subSubcategories\":" + subSubcategoryJson + "}").subSubcategories;

        // Organize data
        foreach (var category in Categories)
        {
            // Only subcategories with status "1" are attached, and category_id is text in the
            // data, so the int id is turned into a string to compare: id 7 matches "7".
            category.subcategories = allSubcategories
                .Where(sc => sc.category_id == category.id.ToString() && sc.status == "1")
                .ToArray();
        }

        foreach (var subcategory in allSubcategories)
        {
            // Sub-subcategories are linked with no status check, and to every subcategory, not
            // only the active ones kept above.
            subcategory.subSubcategories = allSubSubcategories
                .Where(ssc => ssc.subcategory_id == subcategory.id.ToString())
                .ToArray();
        }

        ClearDropdown(categoryDropdown);
        ClearDropdown(subcategoryDropdown);
        ClearDropdown(subSubcategoryDropdown);

        PopulateCategoryDropdown();

        categoryDropdown.onValueChanged.AddListener((index) => OnCategorySelected(index));
        subcategoryDropdown.onValueChanged.AddListener((index) => OnSubcategorySelected(index));

        yield return true;
    }

    private void PopulateCategoryDropdown()
    {
        var activeCategories = Categories.Where(c => c.status == "1").ToList();
        categoryDropdown.ClearOptions();
        categoryDropdown.AddOptions(activeCategories.Select(c => c.name).ToList());
        // The first category is shown chosen, and choosing it again changes no value, so its
        // subcategories are listed here.
        OnCategorySelected(categoryDropdown.value);
    }

    private void OnCategorySelected(int index)
    {
        // Filtering Categories the same way here and in PopulateCategoryDropdown keeps dropdown
        // indexes aligned: with statuses 1, 0, 1, index 1 is the third category.
        var activeCategories = Categories.Where(c => c.status == "1").ToArray();
        if (index < 0 || index >= activeCategories.Length) return;

        selectedCategoryId = activeCategories[index].id.ToString();
        activeSubcategories = activeCategories[index].subcategories;

        var subcategoryNames = activeSubcategories.Select(sc => sc.name).ToList();
        subcategoryDropdown.ClearOptions();
        subcategoryDropdown.AddOptions(subcategoryNames);

        // With no subcategories the third dropdown keeps its previous options.
        if (activeSubcategories.Length > 0)
            OnSubcategorySelected(0);
    }

    private void OnSubcategorySelected(int index)
    {
        // The index refers to activeSubcategories as set by the most recent OnCategorySelected
        // call.
        if (index < 0 || index >= activeSubcategories.Length) return;

        var subcategory = activeSubcategories[index];
        selectedSubcategoryId = subcategory.id.ToString();

        var subsubcategoryNames = subcategory.subSubcategories.Select(ssc => ssc.name).ToList();
        subSubcategoryDropdown.ClearOptions();
        subSubcategoryDropdown.AddOptions(subsubcategoryNames);
    }

    private void ClearDropdown(Dropdown dropdown)
    {
        dropdown.ClearOptions();
        // Each dropdown is left with one placeholder option, which the populate and selection
        // methods clear again before adding real names.
        dropdown.AddOptions(new List<string> { "Select an option" });
    }
}

[System.Serializable]
public class CategoryObj
{
    public int id;
    public string name;
    public string status;
    public SubcategoryObj[] subcategories;
}

[System.Serializable]
public class SubcategoryObj
{
    public int id;
    public string category_id;
    public string name;
    public string status;
    public SubSubcategoryObj[] subSubcategories;
}

[System.Serializable]
public class SubSubcategoryObj
{
    public int id;
    public string subcategory_id;
    public string name;
}

[System.Serializable]
public class CategoryWrapper
{
    public CategoryObj[] categories;
}

[System.Serializable]
public class SubcategoryWrapper
{
    public SubcategoryObj[] subcategories;
}

[System.Serializable]
public class SubSubcategoryWrapper
{
    public SubSubcategoryObj[] subSubcategories;
}
