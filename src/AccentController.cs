/*
 * Shows or hides a highlight made of a mask and a dimming overlay, using world-space sprite
 * renderers or UI images depending on isUI, and toggles any extra objects along with them.
 * SetAccent turns the whole set on and moves the mask to the given position.
 */
using UnityEngine;
using Utilities;
using UnityEngine.UI;

public class AccentController : MonoSingleton<AccentController>
{
    public bool IsAccentActive { get; private set; }

    [SerializeField] private bool isUI;

    [SerializeField] private SpriteRenderer mask;
    [SerializeField] private SpriteRenderer dimout;

    [SerializeField] private Image uiMask;
    [SerializeField] private Image uiDimout;

    [SerializeField] private Animator fingerAnimator;

    [SerializeField] private GameObject[] others;

    private void Awake()
    {
        IsAccentActive = false;
        // Everything starts hidden, so an accent appears only after SetAccent or SetActive(true).
        SetActive(false);
    }

    public void SetAccent(Vector3 position, Vector2 size)
    {
        SetActive(true);

        (isUI ? uiMask.transform : mask.transform).position = position;
        // Only the sprite mask is resized; the UI mask keeps the size set on its image.
        if (!isUI)
        {
            mask.size = size;
        }
    }

    public void SetFingerPosition(Vector3 position)
    {
    }

    public void SetAnimator(RuntimeAnimatorController animator)
    {
    }

    public void SetActive(bool active)
    {
        IsAccentActive = active;

        if (!isUI)
        {
            mask.gameObject.SetActive(active);
            dimout.gameObject.SetActive(active);
        }
        else
        {
            uiMask.gameObject.SetActive(active);
            uiDimout.gameObject.SetActive(active);
        }

        // A null or empty list of extra objects is skipped.
        if (others != null && others.Length > 0)
        {
            foreach (var item in others)
            {
                item.SetActive(active);
            }
        }
    }
}
