/*
 * Fades every sprite, UI image and text under this object, plus the serialized extra components,
 * between transparent and opaque. Awake collects the renderers and starts the child ones at zero
 * alpha. StartAnimation then runs one coroutine that eases their alpha toward the target over half
 * a second. A new call cancels the running fade. The coroutine ends by snapping alpha exactly and
 * invoking the optional callback.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class AlphaAnimation : MonoBehaviour
{
    private Coroutine currentAnimation;
    /// <summary>
    /// Renderers set here are added to the fade lists after the zeroing loops, so they keep
    /// whatever alpha they start with.
    /// </summary>
    [SerializeField] private Component[] nonChildAdditionalComponents;
    private List<SpriteRenderer> sprites;
    private List<Image> images;
    private List<TextMeshPro> texts;
    private List<TextMeshProUGUI> uguiTexts;

    private void Awake()
    {
        // These four lists are shared with the coroutine and fixed after Awake; renderers added as
        // children later are not faded.
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
        images = new List<Image>(GetComponentsInChildren<Image>());
        texts = new List<TextMeshPro>(GetComponentsInChildren<TextMeshPro>());
        uguiTexts = new List<TextMeshProUGUI>(GetComponentsInChildren<TextMeshProUGUI>());
        foreach (var sprite in sprites)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.0f);
        }
        foreach (var image in images)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0.0f);
        }
        foreach (var text in texts)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0.0f);
        }
        foreach (var uguiText in uguiTexts)
        {
            uguiText.color = new Color(uguiText.color.r, uguiText.color.g, uguiText.color.b, 0.0f);
        }
        // Each element can join at most one list, since these four types do not derive from each
        // other.
        foreach (var additionalComponent in nonChildAdditionalComponents)
        {
            if (additionalComponent is SpriteRenderer)
                sprites.Add(additionalComponent as SpriteRenderer);
            if (additionalComponent is Image)
                images.Add(additionalComponent as Image);
            if (additionalComponent is TextMeshPro)
                texts.Add(additionalComponent as TextMeshPro);
            if (additionalComponent is TextMeshProUGUI)
                uguiTexts.Add(additionalComponent as TextMeshProUGUI);
        }
    }
    /// <summary>
    /// Stopping the old coroutine first keeps two fades from fighting over the same colors; the
    /// cancelled fade never calls its callback.
    /// </summary>
    public void StartAnimation(bool hide, Action postExecute = null)
    {
        if (currentAnimation != null)
            StopCoroutine(currentAnimation);
        currentAnimation = StartCoroutine(Animation(1f / 2.0f, hide, postExecute));
    }

    private IEnumerator Animation(float duration, bool hide, Action postExecute)
    {
        float currentTime = 0.0f;
        while (currentTime < duration)
        {
            foreach (var sprite in sprites)
            {
                // The start color is the current color, not the initial one, so each frame moves a
                // growing fraction of the remaining gap. For example, with a 0.5 s duration at
                // 0.25 s, t is 0.5 and alpha covers half of what is left. Only alpha changes
                // because the target keeps the current RGB.
                sprite.color = Color.Lerp(sprite.color,
                    new Color(sprite.color.r, sprite.color.g, sprite.color.b, hide ? 0.0f : 1.0f),
                    currentTime * (1.0f / duration));
            }
            foreach (var image in images)
            {
                image.color = Color.Lerp(image.color,
                    new Color(image.color.r, image.color.g, image.color.b, hide ? 0.0f : 1.0f),
                    currentTime * (1.0f / duration));
            }
            foreach (var text in texts)
            {
                text.color = Color.Lerp(text.color,
                    new Color(text.color.r, text.color.g, text.color.b, hide ? 0.0f : 1.0f),
                    currentTime * (1.0f / duration));
            }
            foreach (var uguiText in uguiTexts)
            {
                uguiText.color = Color.Lerp(uguiText.color,
                    new Color(uguiText.color.r, uguiText.color.g, uguiText.color.b, hide ? 0.0f : 1.0f),
                    currentTime * (1.0f / duration));
            }
            // The loop is driven by frame time, so it usually exits before t reaches 1, leaving
            // alpha short of the target.
            currentTime += Time.deltaTime;
            yield return null;
        }
        // This final pass sets alpha exactly to 0 or 1, whatever the easing reached.
        foreach (var sprite in sprites)
        {
            var color = sprite.color;
            color.a = hide ? 0.0f : 1.0f;
            sprite.color = color;
        }
        foreach (var image in images)
        {
            var color = image.color;
            color.a = hide ? 0.0f : 1.0f;
            image.color = color;
        }
        foreach (var text in texts)
        {
            var color = text.color;
            color.a = hide ? 0.0f : 1.0f;
            text.color = color;
        }
        foreach (var uguiText in uguiTexts)
        {
            var color = uguiText.color;
            color.a = hide ? 0.0f : 1.0f;
            uguiText.color = color;
        }
        if (postExecute != null)
            postExecute();
    }
}
