/*
 * Fades every sprite, UI image and TextMeshPro text under this object, plus any extra components
 * assigned in the inspector, between transparent and opaque. Awake collects the child renderers
 * into four typed lists, zeroes their alpha and then appends the extra components. StartAnimation
 * runs one fade coroutine at a time over those lists, keeping the RGB channels and changing only
 * alpha. When a fade finishes, the optional callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlphaAnimationObsolete : MonoBehaviour
{
    /// <summary>
    /// Handle of the running fade, kept so that a new StartAnimation call can stop it.
    /// </summary>
    Coroutine currentAnimation;

    [SerializeField]
    Component[] nonChildAdditionalComponents;

    List<SpriteRenderer> sprites;
    List<Image> images;
    List<TMPro.TextMeshPro> texts;
    List<TMPro.TextMeshProUGUI> uguiTexts;

    private void Awake()
    {
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
        images = new List<Image>(GetComponentsInChildren<Image>());
        texts = new List<TMPro.TextMeshPro>(GetComponentsInChildren<TMPro.TextMeshPro>());
        uguiTexts = new List<TMPro.TextMeshProUGUI>(GetComponentsInChildren<TMPro.TextMeshProUGUI>());

        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
        }

        foreach (Image image in images)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
        }

        foreach (TMPro.TextMeshPro text in texts)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
        }

        foreach (TMPro.TextMeshProUGUI uguiText in uguiTexts)
        {
            uguiText.color = new Color(uguiText.color.r, uguiText.color.g, uguiText.color.b, 0);
        }

        // Appended after the zeroing loops, so these extra components keep the alpha they had in
        // the scene until the first fade.
        foreach (Component component in nonChildAdditionalComponents)
        {
            if (component is SpriteRenderer)
            {
                sprites.Add(component as SpriteRenderer);
            }
            if (component is Image)
            {
                images.Add(component as Image);
            }
            if (component is TMPro.TextMeshPro)
            {
                texts.Add(component as TMPro.TextMeshPro);
            }
            if (component is TMPro.TextMeshProUGUI)
            {
                uguiTexts.Add(component as TMPro.TextMeshProUGUI);
            }
        }
    }

    public void StartAnimation(bool hide, Action postExecute = null)
    {
        // Stopping the previous fade keeps two coroutines from writing the same colors, and the
        // stopped fade's callback never runs.
        if (currentAnimation != null)
            StopCoroutine(currentAnimation);

        currentAnimation = StartCoroutine(Animation(0.5f, hide, postExecute));
    }

    IEnumerator Animation(float duration, bool hide, Action postExecute)
    {
        float currentTime = 0;
        while (currentTime < duration)
        {
            foreach (SpriteRenderer sprite in sprites)
            {
                // Each frame lerps from the current color, not the starting one, so the fade eases
                // out. With a 0.5 s duration at 0.25 s, t is 0.5, which closes half of the gap
                // left. The first frame has t of 0 and changes nothing.
                sprite.color = Color.Lerp(sprite.color, new Color(sprite.color.r, sprite.color.g, sprite.color.b, hide ? 0 : 1), currentTime / duration);
            }

            foreach (Image image in images)
            {
                image.color = Color.Lerp(image.color, new Color(image.color.r, image.color.g, image.color.b, hide ? 0 : 1), currentTime / duration);
            }

            foreach (TMPro.TextMeshPro text in texts)
            {
                text.color = Color.Lerp(text.color, new Color(text.color.r, text.color.g, text.color.b, hide ? 0 : 1), currentTime / duration);
            }

            foreach (TMPro.TextMeshProUGUI uguiText in uguiTexts)
            {
                uguiText.color = Color.Lerp(uguiText.color, new Color(uguiText.color.r, uguiText.color.g, uguiText.color.b, hide ? 0 : 1), currentTime / duration);
            }
            
            currentTime += Time.deltaTime;
            yield return null;
        }

        // The eased lerp does not land exactly on the target, so alpha is set to exactly 0 or 1
        // here before the callback runs.
        foreach (SpriteRenderer sprite in sprites)
        {
            Color color = sprite.color;
            color.a = hide ? 0 : 1;
            sprite.color = color;
        }

        foreach (Image image in images)
        {
            Color color = image.color;
            color.a = hide ? 0 : 1;
            image.color = color;
        }

        foreach (TMPro.TextMeshPro text in texts)
        {
            Color color = text.color;
            color.a = hide ? 0 : 1;
            text.color = color;
        }

        foreach (TMPro.TextMeshProUGUI uguiText in uguiTexts)
        {
            Color color = uguiText.color;
            color.a = hide ? 0 : 1;
            uguiText.color = color;
        }

        if (postExecute != null)
        {
            postExecute();
        }
    }
}
