/*
 * Keeps the hint button in step with the tip manager: Start styles it from the current tip count
 * and subscribes to count changes, and OnDestroy unsubscribes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HintButtonController : MonoBehaviour {
    [SerializeField] private Button button;
    [SerializeField] private Sprite enabledButton;
    [SerializeField] private Sprite disabledButton;
    [SerializeField] private ParticleSystem buttonParticleEffect;
    [SerializeField] private TextMeshProUGUI text;

    private bool isEnabled;

    public int HintsCount {
        set {
            // The label always shows the tip manager's current count, not the assigned value; the
            // value only picks the style.
            text.text = Utilities.MonoSingleton<TipManager>.Instance.CurrentTipCount.ToString();

            // Zero or fewer hints gives the smaller 225 size, the disabled sprite and stopped
            // particles; any positive count gives 289, the enabled sprite and playing particles.
            if (value <= 0) {
                button.GetComponent<RectTransform>().sizeDelta = new Vector2(225f, 225f);
                button.GetComponent<Image>().sprite = disabledButton;
                buttonParticleEffect.Stop();
            } else {
                button.GetComponent<RectTransform>().sizeDelta = new Vector2(289f, 289f);
                button.GetComponent<Image>().sprite = enabledButton;
                buttonParticleEffect.Play();
            }
        }
    }

    private void OnTipsAmountChanged(int newTipsCount) {
        HintsCount = newTipsCount;
    }
    
    public bool IsEnabled {
        get { return isEnabled; }
        set {
            isEnabled = value;
            // Hides or shows the button, label and particle objects together.
            button.gameObject.SetActive(value);
            text.gameObject.SetActive(value);
            buttonParticleEffect.gameObject.SetActive(value);
        }
    }

    private void Start() {
        HintsCount = Utilities.MonoSingleton<TipManager>.Instance.CurrentTipCount;
        Utilities.MonoSingleton<TipManager>.Instance.TipsCountChanged += OnTipsAmountChanged;
    }

    private void OnDestroy() {
        Utilities.MonoSingleton<TipManager>.Instance.TipsCountChanged -= OnTipsAmountChanged;
    }
}
