/*
 * Builds a cascading city, area and street picker from three local JSON files, and keeps a
 * dropdown of the user's saved addresses in step with a local Addresses.json cache and a PHP
 * backend. LoadData fills Cities, links each city to its active areas and each area to its
 * streets, then selects the first active city. That choice cascades through OnCitySelected,
 * OnAreaSelected and OnStreetSelected to set selectedCityId, selectedAreaId and selectedStreetId.
 * LoadData then calls GetAddresses, which reads the cache if it exists and otherwise posts to the
 * server and writes the reply to the cache. Insert and delete rewrite the cache and rebuild the
 * address dropdown, whose labels are resolved against Cities, so Cities must be loaded before any
 * address list is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArabicSupport;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static StoreManeger.Basket_Items;

/// <summary>
/// Manages the address selection and management UI, including API requests and local storage.
/// </summary>
public class AddressManager : MonoBehaviour {
    /// <summary>Same as singleton class</summary>
    public static AddressManager ins;

    /// <summary>
    /// The first three dropdowns form the city, area and street cascade; addressesDropdown lists
    /// saved addresses, and its option index is resolved through dropdownIndexToAddressMap.
    /// </summary>
    [Header("Dropdown References")]
    public Dropdown citiesDropdown;
    public Dropdown areasDropdown;
    public Dropdown streetsDropdown;
    public Dropdown addressesDropdown;

    /// <summary>
    /// InsertAddress reads these two fields and writes "0" into both when both are empty.
    /// </summary>
    [Header("Input Fields")]
    public TMP_InputField Input_Building;
    public TMP_InputField Input_Floor;
    [Header("TMP References")]
    public Dropdown tmpCitiesDropdown;
    public Dropdown tmpAreasDropdown;
    public Dropdown tmpStreetsDropdown;
    public TMP_InputField tmpInput_Building;
    public TMP_InputField tmpInput_Floor;
    [Header("Address Choices")]
    public Toggle tgl_NewAddress;
    public Toggle tgl_SavedAddress;

    /// <summary>
    /// Cities holds every city from cities.json, inactive ones included, while the dropdowns only
    /// offer cities with status "1", so a dropdown index is not an index into Cities.
    /// </summary>
    [Header("Data")]
    public CityObj[] Cities;
    public StoreManeger.AddressData selectedAddress;
    /// <summary>
    /// Ids are kept as strings because they are compared against id.ToString() results.
    /// </summary>
    public string selectedCityId, selectedAreaId;
    /// <summary>
    /// Changes only when OnStreetSelected finds a street; otherwise it keeps its previous value.
    /// </summary>
    public int selectedStreetId;
    private List<StoreManeger.AddressData> addressList;
    /// <summary>
    /// Areas of the currently selected city, replaced on each city selection; the areasDropdown
    /// listener reads it when the event fires, so its index always refers to the current city.
    /// </summary>
    private AreaObj[] activeAreas;
    /// <summary>
    /// Rebuilt on every PopulateAddressesDropdown call, with keys 0..n-1 matching the order of the
    /// option labels.
    /// </summary>
    public Dictionary<int, StoreManeger.AddressData> dropdownIndexToAddressMap;
    /// <summary>
    /// Stays at -1 until a city has been selected.
    /// </summary>
    private int selectedCityIndex = -1;
    /// <summary>
    /// ins is overwritten on each enable, so it points at the most recently enabled instance; data
    /// loads only in the Supermarket scene, and again on every enable.
    /// </summary>
    private void OnEnable() {
        ins = this;

        if (SceneManager.GetActiveScene().name == "Supermarket")
            StartCoroutine(LoadData());
    }
    [Serializable]
    public class Wrapper<T> {
        /// <summary>
        /// Determines the System.Collections.Generic.List<T>.
        /// </summary>
        public List<T> items;
    }
    /// <summary>
    /// Reads the city, area and street files, links them into one tree under Cities, wires the
    /// dropdown listeners, selects the first active city, and then loads the saved addresses.
    /// </summary>
    public IEnumerator LoadData() {
        string citiesPath = StoreManeger.StoreDirectory.LocalAssetsPath + "cities.json";
        string areasPath = StoreManeger.StoreDirectory.LocalAssetsPath + "areas.json";
        string streetsPath = StoreManeger.StoreDirectory.LocalAssetsPath + "streets.json";

        yield return new WaitForSeconds(0.5f);

        yield return new WaitUntil(() => citiesPath != null);

        string citiesData = File.ReadAllText(citiesPath);
        // JsonUtility cannot parse a top-level array, so the file text is wrapped in an object;
        // "[{...},{...}]" becomes {"cities":[{...},{...}]}, which matches CityWrapper.cities.
        Cities = JsonUtility.FromJson<CityWrapper>("{\"cities\":" + citiesData + "}").cities;

        string areasData = File.ReadAllText(areasPath);
        AreaObj[] Areas = JsonUtility.FromJson<AreaWrapper>("{\"areas\":" + areasData + "}").areas;

        string streetsData = File.ReadAllText(streetsPath);
        StreetObj[] Streets = JsonUtility.FromJson<StreetWrapper>("{\"streets\":" + streetsData + "}").streets;



        // Filter areas and streets based on cities and areas
        foreach (CityObj city in Cities) {
            // Only areas with status "1" are attached, matched as strings, so city id 3 matches
            // city_id "3" but not "03".
            city.area = Areas.Where(a => a.city_id == city.id.ToString() && a.status == "1").ToArray();
        }

        foreach (AreaObj area in Areas) {
            // Streets are attached to every area, inactive ones included, and are not filtered by
            // any status.
            area.streets = Streets.Where(s => s.area_id == area.id.ToString()).ToArray();
        }


        PopulateCitiesDropdown();
        citiesDropdown.onValueChanged.AddListener(index => OnCitySelected(index, Cities.Where(c => c.status == "1").ToList()));
        // The lambda reads activeAreas when the event fires, not when the listener is added.
        areasDropdown.onValueChanged.AddListener(index => OnAreaSelected(index, activeAreas));
        streetsDropdown.onValueChanged.AddListener(index => OnStreetSelected(index));

        // Automatically select the first city
        if (Cities.Length > 0) {
            // The first active city is applied by calling OnCitySelected directly, which in turn
            // selects the first area and first street.
            var activeCities = Cities.Where(c => c.status == "1").ToList();
            if (activeCities.Count > 0) {
                selectedCityIndex = 0;
                OnCitySelected(0, activeCities);
            }
        }





        // 🔹 Get addresses from local file if found, otherwise fetch from the API
        if (StoreManeger.Login.ins != null && StoreManeger.Login.isLoggedIn) {
            // A logged-in user's id is used; otherwise the id stored in PlayerPrefs under "ID" is
            // used, which is 0 when that key is absent. Either id is ignored when Addresses.json
            // already exists.
            yield return StartCoroutine(GetAddresses(StoreManeger.Login.ins.userID));
        }
        else {
            yield return StartCoroutine(GetAddresses(PlayerPrefs.GetInt("ID")));

        }
        yield return true;

    }

    /// <summary>
    /// Option i shows activeCities[i], and the listener is replaced so that it captures this same
    /// filtered list.
    /// </summary>
    private void PopulateCitiesDropdown() {
        List<CityObj> activeCities = Cities.Where(c => c.status == "1").ToList();
        citiesDropdown.ClearOptions();
        citiesDropdown.AddOptions(activeCities.Select(c => c.name).ToList());

        // Subscribe to selection event
        citiesDropdown.onValueChanged.RemoveAllListeners();
        citiesDropdown.onValueChanged.AddListener(index => OnCitySelected(index, activeCities));
    }

    /// <summary>
    /// An out-of-range index, such as -1 from an empty dropdown, does nothing. If the chosen city
    /// has no active areas, selectedAreaId and selectedStreetId keep their previous values.
    /// </summary>
    private void OnCitySelected(int index, List<CityObj> activeCities) {
        if (index < 0 || index >= activeCities.Count) {
            return;
        }


        selectedCityId = activeCities[index].id.ToString();
        activeAreas = activeCities[index].area;

        List<string> areaNames = activeAreas.Select(a => a.area).ToList();

        areasDropdown.ClearOptions();
        areasDropdown.AddOptions(areaNames);
        // Streets are cleared because they belong to the previous area until OnAreaSelected
        // refills them.
        streetsDropdown.ClearOptions();
        selectedCityIndex = index;
        if (activeAreas.Length > 0) {
            OnAreaSelected(0, activeAreas);
        }
    }
    private void OnAreaSelected(int index, AreaObj[] areas) {
        if (index < 0 || index >= areas.Length) {
            return;
        }

        var selectedArea = areas[index];
        selectedAreaId = selectedArea.id.ToString();

        // The filter keeps the order of selectedArea.streets, so street option i is streets[i],
        // which is the index that OnStreetSelected looks up.
        List<StreetObj> validStreets = selectedArea.streets.Where(s => s.area_id.ToString() == selectedAreaId).ToList();


        streetsDropdown.ClearOptions();

        if (validStreets.Count > 0) {

            List<string> streetNames = validStreets.Select(s => s.street).ToList();

            streetsDropdown.AddOptions(streetNames);
            OnStreetSelected(0); // Auto-select first street
        }
        else {
            // With no streets, selectedStreetId keeps the value from the previous area.
            streetsDropdown.ClearOptions();
            Debug.LogWarning("No streets available for the selected area.");
        }
    }
    /// <summary>
    /// Resolves the city and area again from the stored ids rather than from the dropdowns, then
    /// takes the street at the given position in that area's list.
    /// </summary>
    private void OnStreetSelected(int index) {
        var selectedCity = Cities.FirstOrDefault(c => c.id.ToString() == selectedCityId);

        if (selectedCity == null) {
            return;
        }

        // Searched only among the city's active areas, because only those were attached in
        // LoadData.
        var selectedArea = selectedCity.area.FirstOrDefault(a => a.id.ToString() == selectedAreaId);

        if (selectedArea == null) {
            return;
        }

        // ElementAtOrDefault returns null for an index past the end, for example index 5 when
        // there are 3 streets, and that case is logged as an error.
        var selectedStreet = selectedArea.streets.ElementAtOrDefault(index);

        if (selectedStreet == null) {
            Debug.LogError("Selected street is null!");
            return;
        }

        selectedStreetId = selectedStreet.id;
    }

    /// <summary>
    /// Retrieves addresses from a local file or API and calls the onComplete callback.
    /// </summary>
    public IEnumerator GetAddresses(int user_id, Action<List<StoreManeger.AddressData>> onComplete = null) {
        // 🔹 Check if the file exists before fetching from API
        if (File.Exists(StoreManeger.StoreDirectory.LocalAssetsPath + "Addresses.json")) {
            // When the cache file exists it is always used, whatever user_id was passed.
            var localAddresses = JsonConvert.DeserializeObject<List<StoreManeger.AddressData>>(File.ReadAllText(StoreManeger.StoreDirectory.LocalAssetsPath + "Addresses.json"));
            PopulateAddressesDropdown(localAddresses);
            onComplete?.Invoke(localAddresses);
            Debug.Log("Addresses loaded from Device");

            yield break;
        }

        // 🔹 If no local file, fetch from API
        string apiUrl = StoreManeger.StoreDirectory.PhpPath + "get_addresses.php";
        // The user id is sent as a JSON body, not as a form field.
        string jsonPayload = JsonUtility.ToJson(new StoreManeger.AddressRequest { user_id = user_id });

        using (UnityWebRequest request = new UnityWebRequest(apiUrl, "POST")) {
            byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(jsonPayload);
            request.uploadHandler = new UploadHandlerRaw(jsonBytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success) {
                string jsonResponse = request.downloadHandler.text;
                var addresses = JsonConvert.DeserializeObject<List<StoreManeger.AddressData>>(jsonResponse);
                // The raw response is cached, so later calls take the local branch. On failure
                // nothing is cached and onComplete is not called.
                File.WriteAllText(StoreManeger.StoreDirectory.LocalAssetsPath + "Addresses.json", jsonResponse);
                PopulateAddressesDropdown(addresses);
                onComplete?.Invoke(addresses);

                Debug.Log("Addresses Downloaded from Server");
            }
            else {
                Debug.LogError("Request failed: " + request.error);
            }
        }
    }

    /// <summary>
    /// Keeps addresses with status "0" or "1", collapses those whose visible label is identical,
    /// and maps each remaining option index to its address.
    /// </summary>
    private void PopulateAddressesDropdown(List<StoreManeger.AddressData> addresses) {
        addressesDropdown.ClearOptions();
        dropdownIndexToAddressMap = new Dictionary<int, StoreManeger.AddressData>();

        List<StoreManeger.AddressData> uniqueAddresses = addresses
            .Where(a => a.status == "0" || a.status == "1")
            .GroupBy(a =>
            {
                // Two records that both resolve to the same city, area, street, building and floor
                // form one group, and only the first one can be selected.
                string cityName = Cities.FirstOrDefault(c => c.id == a.city_id)?.name ?? "Unknown City";
                // Areas and streets are looked up only through each city's active areas, so a
                // street in an inactive area shows as "Unknown Street".
                string areaName = Cities.SelectMany(c => c.area).FirstOrDefault(ae => ae.id == a.area_id)?.area ?? "Unknown Area";
                string streetName = Cities.SelectMany(c => c.area)
                                          .SelectMany(ae => ae.streets)
                                          .FirstOrDefault(s => s.id == a.street_id)?.street ?? "Unknown Street";




                // Only null gets the placeholder; an empty string stays empty in the label.
                string building = a.building ?? "Unknown Building";
                string floor = a.floor ?? "Unknown Floor";

                return $"{cityName}, {areaName}, {streetName}, {building}, {floor}";
            })
            .Select(g => g.First())
            .ToList();

        List<string> addressLabels = new List<string>();

        for (int i = 0; i < uniqueAddresses.Count; i++) {
            var address = uniqueAddresses[i];

            // The label is built the same way as the grouping key, so each option's text equals
            // its group key.
            string cityName = Cities.FirstOrDefault(c => c.id == address.city_id)?.name ?? "Unknown City";
            string areaName = Cities.SelectMany(c => c.area).FirstOrDefault(ae => ae.id == address.area_id)?.area ?? "Unknown Area";
            string streetName = Cities.SelectMany(c => c.area)
                                      .SelectMany(ae => ae.streets)
                                      .FirstOrDefault(s => s.id == address.street_id)?.street ?? "Unknown Street";

            string building = address.building ?? "Unknown Building";
            string floor = address.floor ?? "Unknown Floor";

            addressLabels.Add($"{cityName}, {areaName}, {streetName}, {building}, {floor}");

            // The map key equals the option index because labels are added in the same loop order.
            dropdownIndexToAddressMap[i] = address;
        }

        addressesDropdown.AddOptions(addressLabels);
        // The earlier listener is removed first, so OnAddressSelected runs once per change.
        addressesDropdown.onValueChanged.RemoveListener(OnAddressSelected);
        addressesDropdown.onValueChanged.AddListener(OnAddressSelected);

        // With an empty list there is no key 0, so a warning is logged and selectedAddress keeps
        // its previous value.
        OnAddressSelected(0); // Auto-select first address

    }

    private void OnAddressSelected(int index) {
        if (dropdownIndexToAddressMap.TryGetValue(index, out StoreManeger.AddressData address)) {
            selectedAddress = address;
            Debug.Log("Selected Address ID: " + selectedAddress.id);
        }
        else {
            Debug.LogWarning("Invalid index or no mapping found!");
        }
    }

    /// <summary>
    /// Posts the address and passes onComplete the new server id, or null on a server-side error or
    /// a failed request.
    /// </summary>
    public IEnumerator InsertAddress(StoreManeger.AddressData newAddress, Action<int?> onComplete) {
        string url = StoreManeger.StoreDirectory.PhpPath + "insert_address.php";

        // The two fields are defaulted to "0" only when both are empty, in the fields and in the
        // posted newAddress.
        if (string.IsNullOrEmpty(Input_Building.text) && string.IsNullOrEmpty(Input_Floor.text)) {
            Input_Building.text = newAddress.building = "0";
            Input_Floor.text = newAddress.floor = "0";
        }

        // Serialised after the defaults are applied, so the posted body carries the "0" values.
        string json = JsonConvert.SerializeObject(newAddress);
        Debug.Log(json);

        using (UnityWebRequest request = new UnityWebRequest(url, "POST")) {
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success) {
                var response = JsonConvert.DeserializeObject<StoreManeger.ResponseData>(request.downloadHandler.text);
                if (response.success) {
                    Debug.Log("Address inserted successfully on server. ID: " + response.id);
                    // The callback runs before the local file and dropdown are updated.
                    onComplete?.Invoke(response.id);
                    InsertAddressToLocalFile(newAddress.user_id, response.id, newAddress); // 🔹 Update local file
                }
                else {
                    Debug.LogError("Error: " + response.error);
                    onComplete?.Invoke(null);
                }
            }
            else {
                Debug.LogError("Request failed: " + request.error);
                onComplete?.Invoke(null);
            }
        }
    }


    // 🔹 Function to update the local JSON file when inserting a new address
    public void InsertAddressToLocalFile(int user_id, int newID, StoreManeger.AddressData newAddress) {
        // Upserts the address into Addresses.json by id, creating the list when the file is
        // missing or deserialises to null, then rebuilds the dropdown.
        string localFilePath = StoreManeger.StoreDirectory.LocalAssetsPath + "Addresses.json";
        var localAddresses = new List<StoreManeger.AddressData>();

        if (File.Exists(localFilePath)) {
            localAddresses = JsonConvert.DeserializeObject<List<StoreManeger.AddressData>>(File.ReadAllText(localFilePath))
                             ?? new List<StoreManeger.AddressData>();
        }

        // Sets the id on the caller's object, and that same object is appended when no match
        // exists.
        newAddress.id = newID; // Assign new ID


        // Check if the ID already exists and update it
        bool updated = false;
        // Only the first record with a matching id is overwritten field by field.
        foreach (var address in localAddresses) {
            if (address.id == newID) {
                address.user_id = newAddress.user_id;
                address.city_id = newAddress.city_id;
                address.area_id = newAddress.area_id;
                address.street_id = newAddress.street_id;
                address.building = newAddress.building;
                address.floor = newAddress.floor;
                address.note = newAddress.note;
                address.location = newAddress.location;
                address.status = newAddress.status;
                updated = true;
                break;
            }
        }

        // If not updated, add it
        if (!updated) {
            localAddresses.Add(newAddress);
        }
        // Rebuilding the dropdown resets the selection to the first option before the file is
        // written.
        PopulateAddressesDropdown(localAddresses);

        // 🔹 Save back to file
        string updatedJson = JsonConvert.SerializeObject(localAddresses, Formatting.Indented);
        File.WriteAllText(localFilePath, updatedJson);

        Debug.Log("Address successfully inserted or updated in local file.");
    }
    /// <summary>
    /// Deletes an address from Device
    /// </summary>
    public void DeleteAddressFromLocalFile(int idToDelete) {
        // Removes only the first record with the given id; any later duplicates stay in the file.
        string localFilePath = StoreManeger.StoreDirectory.LocalAssetsPath + "Addresses.json";
        if (File.Exists(localFilePath)) {
            var localAddresses = JsonConvert.DeserializeObject<List<StoreManeger.AddressData>>(File.ReadAllText(localFilePath))
                                 ?? new List<StoreManeger.AddressData>();
            // Find the address with the specified ID
            var addressToDelete = localAddresses.FirstOrDefault(address => address.id == idToDelete);

            
            if (addressToDelete != null) {
                // Remove the address from the list
                localAddresses.Remove(addressToDelete);
                PopulateAddressesDropdown(localAddresses);


                // Save the updated list back to the file
                string updatedJson = JsonConvert.SerializeObject(localAddresses, Formatting.Indented);
                File.WriteAllText(localFilePath, updatedJson);

                Debug.Log($"Address with ID {idToDelete} successfully deleted from local file.");
            }
            else {
                Debug.LogWarning($"Address with ID {idToDelete} not found in the local file.");
            }
        }
        else {
            Debug.LogWarning("Addresses.json file does not exist.");
        }
    }

}

/// <summary>
/// The area field is not read from cities.json; LoadData fills it with the city's active areas.
/// </summary>
[System.Serializable]
public class CityObj
{
    public int id;
    public string name;
    public string status;
    public AreaObj[] area;
}

[System.Serializable]
public class AreaObj
{
    /// <summary>
    /// city_id is a string and is matched against CityObj.id.ToString().
    /// </summary>
    public int id;
    public string city_id;
    public string area;
    public string status;
    public StreetObj[] streets;
}

[System.Serializable]
public class StreetObj
{
    /// <summary>
    /// area_id is a string and is matched against AreaObj.id.ToString().
    /// </summary>
    public int id;
    public string area_id;
    public string street;
}

/// <summary>
/// Each wrapper's field name must equal the key that LoadData wraps around the file text, or
/// JsonUtility leaves the array unset.
/// </summary>
[System.Serializable]
public class CityWrapper
{
    public CityObj[] cities;
}

[System.Serializable]
public class AreaWrapper
{
    public AreaObj[] areas;
}

[System.Serializable]
public class StreetWrapper
{
    public StreetObj[] streets;
}
