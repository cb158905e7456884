/*
 * Each frame, sets the alpha of both renderers from lerpCurve at the time elapsed since this
 * component began updating; both take the outer renderer's RGB.
 */
using UnityEngine;

namespace Gameplay
{
    public class GlowPulsation : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private SpriteRenderer outterRenderer;
        [SerializeField]
        private SpriteRenderer innerRenderer;

        [Header("Settings")]
        [SerializeField]
        private AnimationCurve lerpCurve;

        private float timePassed;

        // Update is called once per frame
        void Update()
        {
            // timePassed is never reset, so the curve's wrap mode decides whether the glow keeps
            // pulsing.
            timePassed += Time.deltaTime;

            Color color = outterRenderer.color;
            color.a = lerpCurve.Evaluate(timePassed);

            outterRenderer.color = color;
            innerRenderer.color = color;
        }
    }
}
