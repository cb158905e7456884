/*
 * Drives the level-complete panel. Awake takes a screenshot and wires the next-level, menu and
 * share buttons. Start starts a stopwatch, runs AlphaAnimation with Show as its callback, and may
 * schedule an ad: after the predicted delay when adaptive ads are on and PlayerPressPredictor is
 * ready, otherwise after a random delay when aggressive ads are on. The next-level press reports
 * the elapsed time to the predictor and to analytics before loading the level. Both navigation
 * buttons hide the VFX and fade the panel out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Utilities;
using Utilities.AlphaAnimation;

using MultisceneManagers.Ads;

using Ads;
using AdsManager = MultisceneManagers.Ads.AdsManager;

namespace GameScreen
{
    public class LevelCompletePanelController : MonoBehaviour
    {
        [SerializeField]
        private VfxController vfxController;
        [SerializeField]
        private Screenshot screenshot;

        [Header("Settings")]
        [SerializeField]
        private float minBlurValue;

        [Header("Buttons")]
        [SerializeField]
        private Button nextLevelButton;
        [SerializeField]
        private Button menuButton;
        [SerializeField]
        private Button shareScreenshotButton;

        /// <summary>
        /// Measures the time from Start to the next-level press; the menu button never stops it.
        /// </summary>
        private Stopwatch delayUntilButtonPressedMeter;

        private void OnPressedNextLevelButton()
        {
            delayUntilButtonPressedMeter.Stop();

            PlayerPressPredictor.Instance.OnPressedNextLevel(delayUntilButtonPressedMeter.ElapsedMilliseconds);
            // The milliseconds are cast to int for the event parameter, and the same value feeds
            // the predictor.
            AnalyticsManager.Instance.SendEvent("delay_until_next_lvl_pressed", new KeyValuePair<string, object>("ms", (int)delayUntilButtonPressedMeter.ElapsedMilliseconds));

            LoadNextLevel();
        }

        private void OnPressedMenuButton()
        {
            vfxController.gameObject.SetActive(false);

            LoadLevelSelectionMenu();
        }

        private void Awake()
        {
            // Frame rate is forced to 60 whenever this panel wakes.
            Application.targetFrameRate = 60;
            screenshot.ScreenShot();

            nextLevelButton.onClick.AddListener(OnPressedNextLevelButton);
            menuButton.onClick.AddListener(OnPressedMenuButton);
            shareScreenshotButton.onClick.AddListener(() => new Share(screenshot).ShareScreenshot());
        }

        private void Start()
        {
            delayUntilButtonPressedMeter = new Stopwatch();
            delayUntilButtonPressedMeter.Start();

            AlphaAnimation.Animate(this, 1f, 0f, false, 0f, t => Show());

            // The adaptive branch takes priority; if neither mode is on, no ad is scheduled.
            if (AdsManager.Instance.IsAggressiveAdAdapting && PlayerPressPredictor.Instance.IsReady())
            {
                StartCoroutine(AdDelay(PlayerPressPredictor.Instance.GetPredictedDelay()));
            }
            else if (AdsManager.Instance.IsAggressiveAd)
            {
                StartCoroutine(AdDelayRange(AdsManager.Instance.MinTimeToAd, AdsManager.Instance.MaxTimeToAd));
            }
        }

        private void LoadNextLevel()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.LevelSelectionUiButtons);

            LevelLoader.Instance.LoadNextLevel();

            vfxController.gameObject.SetActive(false);

            // The load is requested first, then the panel fades and deactivates itself in the
            // animation callback.
            AlphaAnimation.Animate(this, 0f, 0.25f, false, 0f, t => gameObject.SetActive(false));
        }
        private void LoadLevelSelectionMenu()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.ToMenuButtonPressed);

            LevelLoader.Instance.LoadMenu();

            vfxController.gameObject.SetActive(false);

            AlphaAnimation.Animate(this, 0f, 0.25f, false, 0f, t => gameObject.SetActive(false));
        }
        private void Hide()
        {
            gameObject.SetActive(false);
            vfxController.gameObject.SetActive(false);
        }
        private void Show()
        {
            vfxController.gameObject.SetActive(true);
        }
        private IEnumerator AdDelayRange(float minSeconds, float maxSeconds)
        {
            // Random.Range with floats can return either bound. For example, min 2 and max 5 wait
            // between 2 and 5 seconds. Deactivating the panel stops the coroutine, so no ad is
            // shown in that case.
            yield return new WaitForSeconds(UnityEngine.Random.Range(minSeconds, maxSeconds));

            AdsManager.Instance.NextLevelShowAd();
        }
        private IEnumerator AdDelay(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            AdsManager.Instance.NextLevelShowAd();
        }
    }
}
