/*
 * Routes the overridden Color property to the SpriteRenderer on the same GameObject, which
 * RequireComponent ensures is present.
 */
using UnityEngine;

namespace Utilities.AlphaAnimation {
    [RequireComponent(typeof(SpriteRenderer))]
    public class AlphaAnimatedSprite : Renderable {
        private SpriteRenderer spriteRenderer;

        public override Color Color {
            get { return SpriteRenderer.color; }
            set { SpriteRenderer.color = value; }
        }

        private SpriteRenderer SpriteRenderer {
            // Looks the renderer up lazily, so Color still works if it is used before this
            // component's Awake has run.
            get { return spriteRenderer ?? (spriteRenderer = GetComponent<SpriteRenderer>()); }
        }

        private void Awake() {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }
}
