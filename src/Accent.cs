/*
 * Shows a one-time tip overlay on one specific level: shortly after start, if the ShowTip
 * preference is absent and the level Uid matches a fixed value, it gives the bonus hint, saves the
 * preference and blocks field clicks. Otherwise it destroys itself, and OnDestroy re-enables
 * clicking on every cell, so destroying the object releases the lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Accent : MonoBehaviour {
    [SerializeField] private Image mask;
    [SerializeField] private Image dimout;
    [SerializeField] private Animator fingerAnimator;

    [SerializeField] private UiButtonsController uiButtonsController;

    private IEnumerator Start() {
        yield return new WaitForSeconds(0.1f);
        
        if (!PlayerPrefs.HasKey("ShowTip")) {
            if (Utilities.MonoSingleton<LevelLoader>.Instance.CurrentLevel.Uid == "c63d491e-86cb-4bec-b935-a3c9126840cc") {
                Utilities.MonoSingleton<TipManager>.Instance.BonusHint();
                PlayerPrefs.SetInt("ShowTip",1);
                SetActive(true);
                yield break;
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Toggles every child of this object and sets each cell's IsClickable to the opposite, so
    /// showing the overlay freezes the whole field.
    /// </summary>
    public void SetActive(bool active) {
        foreach (Transform child in transform) {
            child.gameObject.SetActive(active);
        }

        GameScreen.Cell[,] field = GameScreen.FieldScript.Instance.Field;
        int width = field.GetLength(0);
        int height = field.GetLength(1);
 
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                GameScreen.Cell cell = field[x, y];
                cell.IsClickable = !active;
            }
        }
    }

    public void UseTip() {
        // Spends a tip through the buttons controller before destroying the overlay, whose
        // OnDestroy then unlocks the field.
        uiButtonsController.OnTipPressed();
        Destroy(gameObject);
    }

    private void OnDestroy() {
        GameScreen.Cell[,] field = GameScreen.FieldScript.Instance.Field;
        int width = field.GetLength(0);
        int height = field.GetLength(1);

        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                GameScreen.Cell cell = field[x, y];
                cell.IsClickable = true;
            }
        }
    }
}
