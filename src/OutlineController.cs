/*
 * Holds the three stacked sprite renderers of a cell's outline, inner glow and outer glow, and
 * lets callers swap their sprites and tint them. SetColor replaces only the RGB of each renderer
 * and keeps the alpha it already has, so transparency set on the renderers elsewhere survives a
 * recolour.
 */
using UnityEngine;

public class OutlineController : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer outlineRenderer;

    [SerializeField]
    private SpriteRenderer innterGlowEffectRenderer;
    [SerializeField]
    private SpriteRenderer outterGlowEffectRenderer;

    public void SetSprite(Sprite outlineSprite, Sprite innerGlowEffectSprite, Sprite outterGlowEffectSprite)
    {
        outlineRenderer.sprite = outlineSprite;
        outterGlowEffectRenderer.sprite = outterGlowEffectSprite;
        innterGlowEffectRenderer.sprite = innerGlowEffectSprite;
    }
    public void SetColor(Color outlineColor, Color innerGlowColor, Color outterGlowColor)
    {
        outlineColor.a = outlineRenderer.color.a;
        outlineRenderer.color = outlineColor;

        outterGlowColor.a = outterGlowEffectRenderer.color.a;
        outterGlowEffectRenderer.color = outterGlowColor;

        innerGlowColor.a = innterGlowEffectRenderer.color.a;
        innterGlowEffectRenderer.color = innerGlowColor;
    }
}
