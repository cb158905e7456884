/*
 * Fades the alpha of every Renderable under a target toward a value over a duration, in a
 * coroutine run on this object. Each target has a generation counter: starting or stopping an
 * animation bumps it, and a running coroutine quits once the counter differs from the one it was
 * started with, so a newer animation replaces an older one without any coroutine handle being
 * kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Utilities.AlphaAnimation
{
    /// <summary>
    /// Runs the alpha animations of every Renderable on a target and its children; a new animation
    /// of a target replaces the one running on it. Kept across scene loads.
    /// </summary>
    public class AlphaAnimationHandler : MonoBehaviour
    {
        private readonly Dictionary<Component, int> generations = new Dictionary<Component, int>();

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public Coroutine Animate<T>(T target, float alpha, float duration, bool destroy, float initialDelay, Action<T> after) where T : Component
        {
            // StopAnimations always leaves an entry for the target, so this lookup cannot miss;
            // the first animation of a target runs as generation 1.
            StopAnimations(target);
            return StartCoroutine(Animation(target, generations[target], alpha, duration, destroy, initialDelay, after));
        }

        public void StopAnimations(Component target)
        {
            generations.TryGetValue(target, out int generation);
            generations[target] = generation + 1;
        }

        private IEnumerator Animation<T>(T target, int generation, float alpha, float duration, bool destroy, float initialDelay, Action<T> after) where T : Component
        {
            if (initialDelay > 0)
            {
                yield return new WaitForSeconds(initialDelay);
            }

            // Renderables and their start alphas are taken after the delay, so the fade starts
            // from whatever alpha they have by then.
            List<Renderable> renderables = target == null ? new List<Renderable>() : target.GetComponentsInChildren<Renderable>(true).ToList();
            List<float> startAlphas = renderables.Select(r => r.Color.a).ToList();
            float time = 0;

            while (true)
            {
                // A destroyed or superseded target ends the coroutine without destroying anything
                // or calling the callback.
                if (target == null || generations[target] != generation)
                {
                    yield break;
                }
                // A duration of zero or less jumps straight to the end; with duration 0.5, after
                // 0.25 seconds of frames progress is 0.5.
                float progress = duration > 0 ? Mathf.Clamp01(time / duration) : 1;
                for (int i = 0; i < renderables.Count; i++)
                {
                    if (renderables[i] == null)
                    {
                        continue;
                    }
                    Color color = renderables[i].Color;
                    // The target alpha is capped per Renderable: with alpha 1 and UpperBound 0.6
                    // it moves from its start toward 0.6.
                    color.a = Mathf.Lerp(startAlphas[i], Mathf.Min(alpha, renderables[i].UpperBound), progress);
                    renderables[i].Color = color;
                }
                if (progress >= 1)
                {
                    break;
                }
                yield return null;
                time += Time.deltaTime;
            }

            generations.Remove(target);
            if (destroy)
            {
                Destroy(target.gameObject);
            }
            if (after != null)
            {
                after(target);
            }
        }
    }
}
