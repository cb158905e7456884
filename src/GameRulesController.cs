/*
 * Fades the rules panel in and out, disabling field touch input while it is visible; Awake makes
 * it transparent at once.
 */
using Utilities.AlphaAnimation;
using UnityEngine;
using GameScreen;

public class GameRulesController : MonoBehaviour {
    [SerializeField] private FieldTouchController touchController;

    private void Awake() {
        AlphaAnimation.Animate(this, 0f, 0f);
    }

    public void Show() {
        SoundManager.Instance.PlaySound(SoundManager.Instance.AnyLevelNumberButton);
        touchController.IsActive = false;
        gameObject.SetActive(true);
        AlphaAnimation.Animate(this, 1f, 0.25f);
    }

    public void Hide() {
        SoundManager.Instance.PlaySound(SoundManager.Instance.AnyLevelNumberButton);
        // The object is deactivated and touch re-enabled only in the fade-out completion callback,
        // after 0.25 seconds.
        AlphaAnimation.Animate(this, 0f, 0.25f, false, 0f, controller => {
            gameObject.SetActive(false);
            touchController.IsActive = true;
        });
    }
}
