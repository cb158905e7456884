/*
 * Forwards shop button clicks to the IAP and ads singletons; closing the shop hides it through its
 * fade and plays the UI button sound.
 */
using UnityEngine;
using MultisceneManagers.IAP;

public class ShopButtonsManager : MonoBehaviour
{
    public void OnBuySmallTipsPack()
    {
        IAPManager.Instance.BuySmallTipsPack();
    }
    public void OnBuyMediumTipsPack()
    {
        IAPManager.Instance.BuyMediumTipsPack();
    }
    public void OnBuyLargeTipsPack()
    {
        IAPManager.Instance.BuyLargeTipsPack();
    }

    public void OnWatchRewardedeVideo()
    {
        // Shows a rewarded video directly, with no check that one is loaded.
        MultisceneManagers.Ads.AdsManager.Instance.ShowRewarded();
    }

    public void OnShopClose()
    {
        IAPManager.Instance.ChangeVisibility(false);
        SoundManager.Instance.PlaySound(SoundManager.Instance.LevelSelectionUiButtons);
    }
}
