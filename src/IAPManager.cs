/*
 * Sells three consumable tip packs through Unity IAP and grants hints when a purchase is
 * processed. Awake hides the shop object at once, so Start, and with it InitializePurchasing, runs
 * only when ChangeVisibility first activates it. OnInitialized stores the controller and extension
 * provider in static fields, and each buy or restore request checks them before calling the store.
 * ProcessPurchase maps each product id to a hint count and passes it to TipManager.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Firebase.Analytics;
using UnityEngine.Analytics;
using System;
using Ads;

namespace MultisceneManagers.IAP
{
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so store state outlives this object and is shared by every IAPManager; a later
    /// instance skips initialization in Start.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public static string SMALL_TIPS_PACK = "small_tips_pack";
    public static string MEDIUM_TIPS_PACK = "medium_tips_pack";
    public static string LARGE_TIPS_PACK = "large_tips_pack";

    /// <summary>
    /// Reassigned in each Awake, so the most recently awakened instance wins.
    /// </summary>
    public static IAPManager Instance { get; set; }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this;
        gameObject.SetActive(false);
    }

    void Start()
    {
        if (m_StoreController == null) { InitializePurchasing(); }
    }


    public void ChangeVisibility(bool willBeVisible)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        bool shouldDisableAfterAnim = !willBeVisible;
        // The object is activated first so the animation can play; the callback deactivates it
        // again only when hiding.
        GetComponent<AlphaAnimationObsolete>().StartAnimation(!willBeVisible, () =>
        {
            if (shouldDisableAfterAnim)
            {
                gameObject.SetActive(false);
            }
        });
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // These product ids must match the ids compared in ProcessPurchase.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(SMALL_TIPS_PACK, ProductType.Consumable);
        builder.AddProduct(MEDIUM_TIPS_PACK, ProductType.Consumable);
        builder.AddProduct(LARGE_TIPS_PACK, ProductType.Consumable);

        // Initialization is asynchronous; until OnInitialized fires, IsInitialized stays false and
        // purchases are refused with a log.
        UnityPurchasing.Initialize(this, builder);
    }
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    public void BuySmallTipsPack()
    {
        BuyProductID(SMALL_TIPS_PACK);
    }
    public void BuyMediumTipsPack()
    {
        BuyProductID(MEDIUM_TIPS_PACK);
    }
    public void BuyLargeTipsPack()
    {
        BuyProductID(LARGE_TIPS_PACK);
    }
    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID returns null for an unknown id, which is handled together with the
            // unavailable case below.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is attempted only on iPhone and macOS players, through the Apple store
        // extension.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Returning Complete for every product, including unrecognized ones, tells Unity IAP the
    /// transaction is finished. Example: medium_tips_pack adds 50 hints.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, SMALL_TIPS_PACK, StringComparison.Ordinal))
        {
            Debug.Log("You've just bought 20 tips");
            TipManager.Instance.AddHints(20);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, MEDIUM_TIPS_PACK, StringComparison.Ordinal))
        {
            Debug.Log("You've just bought 50 tips with no ads");
            TipManager.Instance.AddHints(50);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, LARGE_TIPS_PACK, StringComparison.Ordinal))
        {

            Debug.Log("You've just bought 200 tips with no ads");
            TipManager.Instance.AddHints(200);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
}
