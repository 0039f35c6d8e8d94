using System.Collections;
using System.IO;
using StoreManeger;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Brings the local data files that the client reads but nothing else downloads (the items info
/// and the address and category lists), then starts the stores download. Runs once at start;
/// MainMenuUI.Refreshing runs it again after a log-out.
/// </summary>
public class VersionChecker : MonoBehaviour
{
    public static VersionChecker ins;
    public static bool isVersionCheckDone;

    string[] dataFiles = { "cities.json", "areas.json", "streets.json", "category.json", "subcategory.json", "subsubcategory.json" };

    private void Awake()
    {
        ins = this;
    }

    void Start()
    {
        StartCoroutine(CheckVersions());
    }

    public IEnumerator CheckVersions()
    {
        isVersionCheckDone = false;
        StoreData.ins.Status = "Checking data files ...";

        yield return StartCoroutine(Download_File(StoreDirectory.PhpPath + "fetch_items.php", StoreDirectory.itemsInfoJsonFileName + ".json"));
        foreach (string fileName in dataFiles)
        {
            yield return StartCoroutine(Download_File(StoreDirectory.WebAssetsPath + "data/" + fileName, fileName));
        }

        yield return StoreData.ins.StartCoroutine(StoreData.ins.FetchDataFromServer());
        isVersionCheckDone = true;
    }

    IEnumerator Download_File(string url, string fileName)
    {
        StoreData.ins.Status = $"Downloading {fileName} ...";
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.Success)
        {
            File.WriteAllText(StoreDirectory.LocalAssetsPath + fileName, www.downloadHandler.text);
            Debug.Log($"{fileName} has been updated.");
        }
        else
        {
            // The last downloaded copy, if any, stays in place.
            Debug.LogWarning($"Could not download {fileName}: {www.error}");
        }
        www.Dispose();
    }
}
