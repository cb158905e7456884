using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the gift button interactable once the wait has passed since the last gift; a click opens
/// the gift and applies the new hint count.
/// </summary>
public class GiftButtonController : MonoBehaviour
{
    [SerializeField] private Button button;

    private void Awake()
    {
        button.onClick.AddListener(OnClick);
        UpdateInteractable();
    }

    private void Update()
    {
        UpdateInteractable();
    }

    private void UpdateInteractable()
    {
        TimeSpan sinceLastGift = TimeSpan.FromTicks(DateTime.Now.Ticks - (long)TipManager.Instance.LastTimeGiftOpen);
        button.interactable = sinceLastGift.TotalMilliseconds >= TipManager.Instance.WaitTime.ToMilliseconds();
    }

    private void OnClick()
    {
        TipManager.Instance.OpenGift();
        TipManager.Instance.UpdateCurrentTipCount();
        SoundManager.Instance.PlaySound(SoundManager.Instance.GiftOpen);
        UpdateInteractable();
    }
}
