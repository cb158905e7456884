/*
 * A button component that switches the I2 Localization current language to _Language, but only
 * when that language exists.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage Button")]
	public class SetLanguage : MonoBehaviour
	{
		public string _Language;

		void OnClick()
		{
			ApplyLanguage ();
		}

		public void ApplyLanguage()
		{
			if (LocalizationManager.HasLanguage (_Language))
				LocalizationManager.CurrentLanguage = _Language;
		}
	}
}
