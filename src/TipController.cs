/*
 * Shows the tip button and its count from TipManager, with an enabled sprite when tips remain and
 * a disabled one otherwise. It stays subscribed to count changes from Start until OnDestroy.
 * GetNextTown picks field cells that match a configured town.
 */
using GameScreen;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TipController : MonoBehaviour {
    [Header("References")]
    [SerializeField]
    [Tooltip("Reference to tip button.")]
    private Button button;

    [SerializeField] private Sprite enabledButton;
    [SerializeField] private Sprite disabledButton;
    
    [SerializeField]
    [Tooltip("Reference to text part of tip.")]
    private TextMeshProUGUI text;
    private bool isEnabled;

    public int TipCount {
        set {
            // The label reads the manager's current count, while the sprite choice uses the
            // assigned value.
            text.text = TipManager.Instance.CurrentTipCount.ToString();
            if (value > 0) {
                button.GetComponent<Image>().sprite = enabledButton;
            }
            else {
                button.GetComponent<Image>().sprite = disabledButton;
            }
        }
    }

    public void OnTipsAmountChanged(int newTipsCount) {
        TipCount = newTipsCount;
    }

    public bool IsEnabled {
        get => isEnabled;
        set {
            isEnabled = value;
            button.gameObject.SetActive(value);
            text.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Returns next town for using tip.
    /// </summary>
    /// <param name="configuredTowns">Multiple towns that has correct chain.</param>
    public List<Cell> GetNextTown(List<List<JsonClasses.Cell>> configuredTowns) {
        List<Cell> result = new List<Cell>();

        foreach(var configuredTown in configuredTowns) {
            // Each field cell is kept when IsEqual finds a match for it in the configured town.
            result.AddRange(FieldScript.Instance.Field.Cast<Cell>().Where(cell => configuredTown.Find(cell.IsEqual) != null));
            // The break means only the first configured town is used; an empty list gives an empty
            // result.
            break;
        }

        return result;
    }

    private void Start() {
        TipCount = TipManager.Instance.CurrentTipCount;

        // Unsubscribed in OnDestroy, so the manager keeps no handler to a destroyed object.
        TipManager.Instance.TipsCountChanged += OnTipsAmountChanged;
    }

    private void OnDestroy() {
        TipManager.Instance.TipsCountChanged -= OnTipsAmountChanged;
    }
}
