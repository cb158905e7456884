/*
 * Runs a popup that offers to unlock the next level pack early in exchange for hints. ShowWindow
 * prices the offer from the remaining pack time, fills the texts, places the lamp icon and fades
 * the popup in. GetNextPack either spends the hints and zeroes that pack's timer or, when the
 * player has too few, opens the purchase window, and both paths end in HideWindow. The active
 * state of raycastDisabler doubles as the "popup is open" flag, which the selector timer's Elapsed
 * handler checks before closing the popup.
 */
using Core.Utils.UI;
using I2.Loc;
using MultisceneManagers.IAP;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Utilities;
using Utilities.AlphaAnimation;

public class InfoWindowController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TextMeshProUGUI header;
    [SerializeField] private TextMeshProUGUI packNumberText;
    [SerializeField] private TextMeshProUGUI getPackPriceText;
    [SerializeField] private LocalizationParamsManager priceParam;
    [SerializeField] private Image lamp;
    /// <summary>
    /// Active only while the popup is shown; OnTimerElapsed reads its activeSelf to tell whether
    /// the popup is open.
    /// </summary>
    [SerializeField] private InvisibleRaycastTarget raycastDisabler;

    [Header("Settings")]
    [SerializeField] private Menu.TimePriceSettings settings;

    private int getPackPrice;
    private int packNumber;

    private readonly float lampImageOffset = 50;

    private void Start()
    {
        // Starts fully transparent with every child inactive, so nothing is visible until
        // ShowWindow runs.
        AlphaAnimation.Animate(this, 0, 0);
        raycastDisabler.gameObject.SetActive(false);
        foreach (Transform item in transform)
        {
            item.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        Menu.MenuController.Instance.Selector.Timer.Elapsed += OnTimerElapsed;
    }

    private void OnDisable()
    {
        Menu.MenuController.Instance.Selector.Timer.Elapsed -= OnTimerElapsed;
    }
    /// <summary>
    /// When the pack timer runs out while the popup is shown the offer is moot, so any tutorial
    /// pointer is cleared and the popup closes.
    /// </summary>
    private void OnTimerElapsed()
    {
        // Timer ticks that arrive while the popup is closed are ignored.
        if (!raycastDisabler.gameObject.activeSelf)
        {
            return;
        }
        if (PointerMaker.CurrentActivePointer != null)
        {
            PointerMaker.CurrentActivePointer.Destroy(0);
        }
        HideWindow();
    }

    public void ShowWindow(int number, ulong time)
    {
        // The price comes from settings and depends on how much time the pack still has left;
        // GetNextPack compares it with the hint count.
        getPackPrice = settings.GetPrice(time);

        packNumberText.text = number.ToString();
        priceParam.SetParameterValue("PRICE", getPackPrice.ToString());

        // Resizes the price text's rect to its preferred size after the new PRICE value is set, so
        // the lamp placement below uses the width of the actual string.
        getPackPriceText.rectTransform.sizeDelta = new Vector2(getPackPriceText.preferredWidth, getPackPriceText.preferredHeight);

        // The lamp sits lampImageOffset beyond a point half the text width past the text's
        // anchored x, scaled by the text's x scale; e.g. x 100, width 80 and scale 1 give (100 +
        // 40) * 1 + 50 = 190. Its y is kept.
        lamp.rectTransform.anchoredPosition = new Vector2(
            (getPackPriceText.rectTransform.anchoredPosition.x + 
            getPackPriceText.rectTransform.rect.width / 2) *
            getPackPriceText.transform.localScale.x +
            lampImageOffset, lamp.rectTransform.anchoredPosition.y);

        packNumber = number;

        raycastDisabler.gameObject.SetActive(true);
        // While a tutorial pointer is active, this button is made non-interactable.
        raycastDisabler.GetComponent<Button>().interactable = PointerMaker.CurrentActivePointer == null;

        foreach (Transform item in transform)
        {
            item.gameObject.SetActive(true);
        }
        AlphaAnimation.Animate(this, 1, 0.25f);
    }

    public void GetNextPack()
    {
        // With too few hints nothing is spent, and the purchase window opens instead.
        if (TipManager.Instance.CurrentTipCount < getPackPrice)
        {
            IAPManager.Instance.ChangeVisibility(true);
            HideWindow();
        }
        else
        {
            TipManager.Instance.RemoveHints(getPackPrice);
            // Sets the timer of the pack whose number ShowWindow stored to 0.
            Menu.MenuController.Instance.Selector.SetPackTimer(0, packNumber);
            HideWindow();
        }
    }
    public void HideWindow()
    {
        raycastDisabler.gameObject.SetActive(false);
        // The blocker is switched off at once, while the children are deactivated only in the
        // callback passed to the 0.15 s fade, so they stay visible while they fade.
        AlphaAnimation.Animate(this, 0, 0.15f, false, 0, controller =>
        {
            foreach (Transform item in transform)
            {
                item.gameObject.SetActive(false);
            }
        });
        SoundManager.Instance.PlaySound(SoundManager.Instance.LockedLevelPanelAcceptButton);
    }
}
