/*
 * Loads key/value UI strings from JSON text assets under Resources/Localization into a dictionary
 * and serves them by key through a persistent singleton. LoadLocalizedText falls back to the
 * English file when the requested one is missing. GetLocalizedValue loads English on first use if
 * nothing was loaded yet.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : MonoBehaviour {

    public static LocalizationManager instance;

    private System.Collections.Generic.Dictionary<string, string> localizedText;
    private bool isReady =false;

    private readonly string missingTextString = "Localized text not found";

    private readonly string defaultFilename = "English";

    void Awake() {
        if (instance == null) {
            instance = this;
        }else if(instance != this) {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
    
    /// <summary>
    /// Replaces the dictionary on each call, so switching languages drops all earlier entries;
    /// isReady is set even after the fallback.
    /// </summary>
    public void LoadLocalizedText(string fileName) {
        localizedText = new Dictionary<string, string>();

        string filePath = "Localization/"+ fileName;
        TextAsset file = Resources.Load<TextAsset>(filePath);

        if (file != null) {
            //Loaded Selected language
            LoadFromFile(file);
        } else {
            // Load default language
            
           
            filePath = "Localization/"+defaultFilename;
            file = Resources.Load<TextAsset>(filePath);
            LoadFromFile(file);

            Debug.LogError("Cannot find file!");
        }

        isReady = true;
    }

    private void LoadFromFile(TextAsset file) {

            string dataAsJson = file.text;
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            // Dictionary.Add throws on a duplicate key, so each key may appear only once per file.
            foreach (LocalizationItem item in loadedData.items) {
                localizedText.Add(item.key, item.value);
            }

            Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");
    }

    public string GetLocalizedValue(string key) {
        if(localizedText == null) {
            LoadLocalizedText(defaultFilename);
        }

        // Unknown keys return the placeholder text rather than null.
        string result = missingTextString;
        if (localizedText.ContainsKey(key)) {
            result = localizedText[key];
        } else {
            Debug.LogError(missingTextString + ". Key: "+key);
        }

        return result;
    }

    public bool GetIsReady() {
        return isReady;
    }
}
