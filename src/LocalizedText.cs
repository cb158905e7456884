/*
 * At Start, fills a Text, TextMeshPro or TextMeshProUGUI component on this object with the
 * localized string for key.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LocalizedText : MonoBehaviour {

    public string key;

    void Start() {
        var text = GetComponent<Text>();
        if (text != null) {
            text.text = LocalizationManager.instance.GetLocalizedValue(key);
        }

        // Checks continue after a match, so every text component present gets the same value.
        var textMeshPro = GetComponent<TextMeshPro>();
        if (textMeshPro != null)
        {
            textMeshPro.text = LocalizationManager.instance.GetLocalizedValue(key);
        }



        var textMeshProUgui = GetComponent<TextMeshProUGUI>();
        if (textMeshProUgui != null)
        {
            textMeshProUgui.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
    }
}
