/*
 * Runs once at startup to set up logging, the frame rate and a first-run tip balance, and picks
 * the localization language from the system language. It then plays the splash sequence in a
 * coroutine: an alpha animation, a sprite swap chosen by screen aspect, another alpha animation
 * and a configurable wait. Control then passes to LevelLoader, which loads the menu if the
 * tutorial is already passed and the tutorial otherwise.
 */
using System.Collections;
using Utilities;
using Utilities.AlphaAnimation;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;

public class PreloaderInitializator : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Image splashImage;
    [SerializeField] private Sprite splashImage9_16;
    [SerializeField] private Sprite splashImage3_4;
    [Header("Settings")]
    [SerializeField] private float delayDuration;
    [SerializeField] private float horizontalBorderFillRate;

    private void Awake()
    {
        // All four log types keep only script frames in their stack traces.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.ScriptOnly);
        Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.ScriptOnly);
        Application.SetStackTraceLogType(LogType.Error, StackTraceLogType.ScriptOnly);
        Application.SetStackTraceLogType(LogType.Exception, StackTraceLogType.ScriptOnly);

        Application.targetFrameRate = 60;

        // Only a first run seeds the "TipCount" key with 5; TipManager reads this key in its
        // Start.
        if (!PlayerPrefs.HasKey("TipCount"))
        {
            PlayerPrefs.SetInt("TipCount", 5);
            PlayerPrefs.Save();
        }
    }

    private Sprite ChooseSplashScreen()
    {
        // A 3:4 screen has aspect 0.75, and the 0.1 tolerance accepts anything strictly between
        // 0.65 and 0.85; a 9:16 screen at 0.5625 falls outside and gets the 9:16 sprite.
        var isThreeByFour = Math.Abs(Camera.main.aspect - 0.75f) < 0.1f;
        return isThreeByFour ? splashImage3_4 : splashImage9_16;
    }

    private void Start()
    {
        // Only Russian is matched explicitly; every other system language falls back to English.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
                {
                    I2.Loc.LocalizationManager.CurrentLanguage = "Russian";
                    break;
                }

            case SystemLanguage.English:
                {
                    I2.Loc.LocalizationManager.CurrentLanguage = "English";
                    break;
                }

            default:
                {
                    I2.Loc.LocalizationManager.CurrentLanguage = "English";
                    break;
                }
        }

        StartCoroutine(LoadingDelay(delayDuration));
    }

    private IEnumerator LoadingDelay(float duration)
    {
        yield return AlphaAnimation.Animate(splashImage, 0.0f, 0.75f);

        // The sprite is swapped between the two alpha animations.
        splashImage.sprite = ChooseSplashScreen();
        // Width grows by horizontalBorderFillRate on top of its current value, which happens once
        // per run of this coroutine.
        splashImage.rectTransform.sizeDelta = new Vector2(splashImage.rectTransform.sizeDelta.x + horizontalBorderFillRate, splashImage.rectTransform.sizeDelta.y);

        yield return AlphaAnimation.Animate(splashImage, 1.0f, 0.5f);
        yield return new WaitForSeconds(duration);

        // IsTutorialPassed is read only after Initialize has run.
        LevelLoader.Instance.Initialize();

        if (LevelLoader.IsTutorialPassed)
        {
            LevelLoader.Instance.LoadMenu();
        }
        else
        {
            LevelLoader.Instance.LoadTutorial();
        }
    }
}
