using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LocalizedText : MonoBehaviour {

    public string key;

    void Start() {
        var status = GetComponent<Text>();
        if (status != null) {
            status.text = LocalizationManager.instance.GetLocalizedValue(key);
        }

        var texter = GetComponent<TextMeshPro>();
        if (texter != null)
        {
            texter.text = LocalizationManager.instance.GetLocalizedValue(key);
        }



        var texte = GetComponent<TextMeshProUGUI>();
        if (texte != null)
        {
            texte.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
    }
}
