/*
 * When enabled, fills a UI Dropdown with every language known to I2 Localization and selects the
 * current one. When the user picks another entry, that language becomes current.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
    public class SetLanguageDropdown : MonoBehaviour
    {
        void OnEnable()
        {
            Dropdown uiComponent = this.GetComponent<Dropdown>();
            if (uiComponent == null) return;

            string previousLanguage = LocalizationManager.CurrentLanguage;

            // Sources are loaded first if none are registered, so the language list can be built
            // on first use.
            if (LocalizationManager.Sources.Count == 0)
                LocalizationManager.UpdateSources();

            List<string> allLangs = LocalizationManager.GetAllLanguages();
            uiComponent.ClearOptions();
            uiComponent.AddOptions(allLangs);
            // IndexOf gives -1 when the current language is not in the list.
            uiComponent.value = allLangs.IndexOf(previousLanguage);

            // Removing before adding keeps a single listener across repeated enables.
            uiComponent.onValueChanged.RemoveListener(OnValueChanged);
            uiComponent.onValueChanged.AddListener(OnValueChanged);
        }

        void OnValueChanged(int index)
        {
            Dropdown uiComponent = this.GetComponent<Dropdown>();

            // A negative index falls back to the first option and updates the dropdown to match.
            if (index < 0) {
                index = 0;
                uiComponent.value = index;
            }

            LocalizationManager.CurrentLanguage = uiComponent.options [index].text;
        }
    }
}
