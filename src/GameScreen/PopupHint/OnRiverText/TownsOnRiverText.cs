/*
 * Shows how many towns a river still needs: the text displays MaxTownCount minus the current
 * count. At exactly the maximum, the text is hidden, the view sprite is shown and a sound plays.
 * Increases play a scale-and-colour animation, while decreases cancel it. MaxTownCount must be set
 * before CurrentTownCount for the display to be right.
 */
using System.Collections;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameScreen.PopupHint.OnRiverText
{
    public class TownsOnRiverText : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private TextMeshPro text;
        [SerializeField]
        private SpriteRenderer view;
        [SerializeField]
        private SpriteRenderer pad;

        [Header("Settings")]
        [SerializeField]
        private Color incomplete;
        [SerializeField]
        private Color overcolplete;
        [SerializeField]
        private Color right;

        [SerializeField]
        private float animationDuration;
        [SerializeField]
        private AnimationCurve animationCurve;
        [SerializeField]
        private AnimationCurve colorCurve;

        private int currentTownCount;
        private Coroutine currentAnimation;

        public int MaxTownCount { get; set; }

        public SpriteRenderer Pad => pad;

        public int CurrentTownCount
        {
            get => currentTownCount;
            set
            {
                // A repeated value is ignored unless it is 0, so setting 0 again still redraws the
                // text; with incremented false, no animation runs.
                if (currentTownCount == value
                    && currentTownCount != 0)
                {
                    return;
                }

                bool incremented = value > currentTownCount;

                currentTownCount = value;

                // For example, Max 3 and value 1 shows "2", and value 4 shows "-1".
                text.text = (MaxTownCount - value).ToString();

                if (value == MaxTownCount)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.RiverRight);
                }

                bool maximum = currentTownCount == MaxTownCount;

                text.gameObject.SetActive(!maximum);
                view.gameObject.SetActive(maximum);
                // The colour is reset on every change; the animation below then moves it away
                // again.
                text.color = incomplete;

                // Only increases animate; a decrease stops a running animation and resets the colour
                // and scale.
                if (!incremented)
                {
                    if (currentAnimation != null)
                    {
                        StopCoroutine(currentAnimation);
                        transform.localScale = Vector3.one;
                    }
                    return;
                }

                if (currentAnimation != null)
                {
                    StopCoroutine(currentAnimation);
                }

                // Below the maximum the colour moves through right and back to incomplete. At the
                // maximum it moves through overcolplete to incomplete, and above it both colours
                // are overcolplete. For example, with Max 3, value 2 uses right then incomplete.
                currentAnimation = StartCoroutine(ScaleAnimation(animationDuration, value < MaxTownCount ? right : overcolplete, value <= MaxTownCount ? incomplete : overcolplete));
            }
        }

        private void Awake()
        {
            text.color = incomplete;
            view.gameObject.SetActive(false);
        }

        /// <summary>
        /// In the first half the current colour is moved toward middleColor by the curve value. In
        /// the second half it is mixed with lastColor, weighted by the same curve. Scale follows
        /// animationCurve every frame and is left at its last sampled value; only the colour is set
        /// at the end.
        /// </summary>
        private IEnumerator ScaleAnimation(float duration, Color middleColor, Color lastColor)
        {
            float currentTime = 0f;

            while (currentTime < duration)
            {
                text.color = currentTime < duration / 2
                    ? Color.Lerp(text.color, middleColor, colorCurve.Evaluate(currentTime / duration))
                    : Color.Lerp(lastColor, text.color, colorCurve.Evaluate(currentTime / duration));

                float t = animationCurve.Evaluate(currentTime / duration);

                transform.localScale = new Vector3(t, t, t);

                currentTime += Time.deltaTime;
                yield return null;
            }

            text.color = lastColor;
        }
    }
}
