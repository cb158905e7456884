/*
 * Shows a rate-the-app panel and hides it again after either button is pressed. ShowRateGamePanel
 * activates the object, fades it in, plays a sound and stores a callback. OnPressedRateButton and
 * OnPressedRateLater both run that callback, then fade the panel out and deactivate it when the
 * fade ends. Only the rate path also records a PlayerPrefs flag and opens the store page.
 */
using UnityEngine;

namespace GameScreen
{
	public class RateGamePanelController : MonoBehaviour
	{
		[HideInInspector]
		public bool isShowNeeded;
		[SerializeField]
		private int[] onWhichLevelsAskPlayerToRateApp = new int[] { 7, 15, 30, 70, 120, 200 };

		public delegate void ExecutionHandler();
		/// <summary>
		/// ShowRateGamePanel sets this callback, and both button handlers invoke it, so the panel
		/// must be shown through that method before either button is pressed.
		/// </summary>
		private ExecutionHandler postRateGamePanelFunctionToExecute;

		private AlphaAnimationObsolete alphaAnimationObsolete;

		private void Awake()
		{
			alphaAnimationObsolete = GetComponent<AlphaAnimationObsolete>();
		}

        public void OnLevelComplete()
		{
		}

		public void OnPressedRateButton()
		{
            SoundManager.Instance.PlaySound(SoundManager.Instance.RateGamePanelAcceptButton);
			PlayerPrefs.SetInt("AppWasRated", 1);
			// Save writes the flag to disk before the store page opens, instead of leaving it for
			// PlayerPrefs' own save on quit.
			PlayerPrefs.Save();
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.ixbevan.riverspuzzle");
			postRateGamePanelFunctionToExecute();
			alphaAnimationObsolete.StartAnimation(true, () => { gameObject.SetActive(false); });
		}

		public void OnPressedRateLater()
		{
            postRateGamePanelFunctionToExecute();
            alphaAnimationObsolete.StartAnimation(true, () => { gameObject.SetActive(false); });
            SoundManager.Instance.PlaySound(SoundManager.Instance.VoteLaterButton);
        }

		public void ShowRateGamePanel(ExecutionHandler function)
		{
            gameObject.SetActive(true);
            alphaAnimationObsolete.StartAnimation(false);
			postRateGamePanelFunctionToExecute = function;
            SoundManager.Instance.PlaySound(SoundManager.Instance.ShowRateWindow);
        }
	}
}
