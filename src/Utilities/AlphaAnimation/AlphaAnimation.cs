using System;
using System.Collections;
using UnityEngine;

namespace Utilities.AlphaAnimation
{
    public class AlphaAnimation : MonoBehaviour
    {
        private static AlphaAnimationHandler alphaAnimationHandler;
        private static AlphaAnimationHandler AlphaAnimationHandler
        {
            get
            {
                // Reuses a handler already in the scene, otherwise creates one on a new
                // GameObject; the result is cached statically for later calls.
                return alphaAnimationHandler ?? (alphaAnimationHandler = FindObjectOfType<AlphaAnimationHandler>() ?? new GameObject().AddComponent<AlphaAnimationHandler>());
            }
        }

        /// <summary>
        /// animate the alpha of a renderable (image, text) to destination alpha, optionally destroy it
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="target">renderable to animate</param>
        /// <param name="destinationAlpha">destination</param>
        /// <param name="duration">in sec</param>
        /// <param name="destroy">destroy after animation</param>
        /// <param name="initialDelay">sleeps at the begining</param>
        /// <param name="postExecuteAction">do something right after the animation ends</param>
        /// <returns></returns>
        public static Coroutine Animate<T>(T target, float destinationAlpha, float duration, bool destroy = false, float initialDelay = 0, Action<T> postExecuteAction = null) where T : Component
        {
            // A null target starts nothing and returns null, so callers must handle a null
            // Coroutine.
            return target != null ? AlphaAnimationHandler.Animate(target, destinationAlpha, duration, destroy, initialDelay, postExecuteAction) : null;
        }

        /// <summary>
        /// Only affects animations run through the shared handler.
        /// </summary>
        public static void StopAnimations(Component component)
        {
            AlphaAnimationHandler.StopAnimations(component);
        }

        /// <summary>
        /// Runs any enumerator on the shared handler, so it keeps running while the calling object
        /// is disabled.
        /// </summary>
        public static Coroutine StartCoroutine(IEnumerator enumerator)
        {
            return AlphaAnimationHandler.StartCoroutine(enumerator);
        }
    }
}
