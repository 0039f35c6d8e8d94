using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

public class JSONComparer : MonoBehaviour
{
    public static JSONComparer ins;

    private int lastId;

    private void Awake()
    {
        ins = this;
    }

    public string UpdateSubJson(string MainJSON, string SubJSON)
    {
        var json1 = JsonMapper.ToObject(MainJSON);
        var json2 = JsonMapper.ToObject(SubJSON);

        // Get the last ID from json2
        lastId = GetLastId(json2);

        var updatedArray = ReflectChanges(json1, json2);
        string jsonString = JsonMapper.ToJson(updatedArray);

        Debug.Log("Current JSON Updated with new DATA!");
        return jsonString;
    }

    private JsonData ReflectChanges(JsonData json1Data, JsonData json2Data)
    {
        JsonData updatedArray = new JsonData();
        updatedArray.SetJsonType(JsonType.Array);

        var codesInJson1 = new HashSet<string>();

        foreach (JsonData item1 in json1Data)
        {
            string code = item1["code"].ToString();
            codesInJson1.Add(code); // Track the code from json1

            var item2 = FindItemByCode(json2Data, code);

            if (item2 == null) // Item not found in json2
            {
                JsonData newItem = CreateNewItemFromJSON1(item1);
                updatedArray.Add(newItem); // Add new item from json1
            }
            else // Item found in json2
            {
                JsonData updatedItem = UpdateItemFromJSON1(item2, item1);
                updatedArray.Add(updatedItem); // Add updated item
            }
        }

        // Add remaining items in json2 that don't have corresponding codes in json1
        foreach (JsonData item2 in json2Data)
        {
            string code = item2["code"].ToString();
            if (!codesInJson1.Contains(code))
            {
                updatedArray.Add(item2); // Add item from json2 that doesn't exist in json1
            }
        }

        return updatedArray;
    }

    private JsonData FindItemByCode(JsonData jsonArray, string code)
    {
        foreach (JsonData item in jsonArray)
        {
            if (item["code"].ToString() == code)
                return item;
        }
        return null;
    }

    private JsonData CreateNewItemFromJSON1(JsonData item1)
    {
        // Create a new JsonData object
        JsonData newItem = new JsonData();

        newItem["id"] = lastId++; // Increment last ID and assign
        newItem["code"] = item1["code"]?.ToString() ?? ""; // Use the code from item1 or default to an empty string
        newItem["desc"] = item1["desc"]?.ToString() ?? "no"; // Use the description from item1 or default to "no"
        newItem["note"] = item1["note"]?.ToString() ?? "no"; // Use the note from item1 or default to "no"
        newItem["p_d"] = DateTime.Now.ToString("yyyy/MM/dd"); // Set the start date to today
        newItem["e_d"] = DateTime.Now.AddYears(1).ToString("yyyy/MM/dd"); // Set the end date to one year from today
        newItem["price"] = "0.0"; // Set a default price
        newItem["dprt"] = "no"; // Set default department to "no"
        newItem["category"] = "no"; // Set default category to "no"
        newItem["parent"] = "no"; // Set parent to "no" as it doesn't exist
        newItem["layers"] = "1"; // Set default layers to 1
        newItem["qty"] = 0; // Set default quantity to 0
        newItem["status"] = 0; // Set default status to 0
        newItem["dis"] = 0.0; // Set default discount to 0.0

        return newItem;
    }

    private JsonData UpdateItemFromJSON1(JsonData item2, JsonData item1)
    {
        // Update the description and note using null-coalescing to handle default values
        item2["desc"] = item1["desc"]?.ToString() ?? item2["desc"].ToString(); // Use item2's desc if item1's is null
        item2["note"] = item1["note"]?.ToString() ?? item2["note"].ToString(); // Use item2's note if item1's is null

        return item2; // Return the updated item
    }

    private int GetLastId(JsonData jsonData)
    {
        int maxId = 0;

        foreach (JsonData item in jsonData)
        {
            if (item["id"] != null && int.TryParse(item["id"].ToString(), out int itemId))
            {
                if (itemId > maxId)
                {
                    maxId = itemId;
                }
            }
        }
        return maxId + 1;
    }
}
