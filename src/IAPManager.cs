/*
 * Wraps Unity IAP behind static calls on one listener instance. LoadAppStore registers every
 * non-ad library item with the store and queues callers until OnInitialized or OnInitializeFailed
 * answers them all together. InitiateProductPurchase loads the store first if needed and keeps a
 * single pending callback; ProcessPurchase or OnPurchaseFailed supplies the answer. Ownership of
 * non-consumables is stored in PurchaseInventorySave under a prefix, so the full-version and
 * doubler checks read saved flags, not the store.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;

// The game's in-app purchases over Unity IAP: loads the item library's products, buys them, remembers what was bought.
public class IAPManager : IStoreListener
{
    public static readonly string FULLVERSION_PRODUCTID = GooglePlayPlatform.FULLVERSION_PRODUCTID;
    public const string TRIDOUBLER_PRODUCTID = "tri_doubler";
    public const string FULLVERSION_REWARD = "FullVersionReward";
    private const string PURCHASED_PREFIX = "Purchased_";
    private const string FALLBACK_PRICE = "N/A";

    /// <summary>
    /// The single listener passed to UnityPurchasing; all state below is static and shared with it.
    /// </summary>
    public static readonly IAPManager Instance = new IAPManager();
    private static IStoreController mController;
    private static GameState mLoadedFor;
    /// <summary>
    /// Non-null only while a load is in progress, so later callers join this list instead of
    /// starting a second initialization.
    /// </summary>
    private static List<Action<bool, string>> mLoadCallbacks;
    private static Action<bool, string, string> mPurchaseCallback;

    private static PurchasableItemLibrary.IAPDefinition Find(string id)
    {
        return GameState.Instance().mItemLibrary.m_InAppPurchase.Find(d => d.m_IAPID == id);
    }

    public static void LoadAppStore(Action<bool, string> callback)
    {
        if (IsStoreReady())
        {
            callback(true, "");
            return;
        }
        if (mLoadCallbacks != null)
        {
            mLoadCallbacks.Add(callback);
            return;
        }
        mLoadCallbacks = new List<Action<bool, string>> { callback };
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var item in GameState.Instance().mItemLibrary.m_InAppPurchase)
        {
            // Watch-ad items are not store products and are skipped; every other non-consumable
            // type is registered as NonConsumable.
            if (item.m_Type != PurchasableItemLibrary.IAPType.WATCH_AD)
            {
                builder.AddProduct(item.m_IAPID, item.m_Type == PurchasableItemLibrary.IAPType.CONSUMABLE ? ProductType.Consumable : ProductType.NonConsumable);
            }
        }
        mLoadedFor = GameState.Instance();
        UnityPurchasing.Initialize(Instance, builder);
    }

    private static void AnswerLoad(bool success, string error)
    {
        // The list is cleared before any callback runs, so a callback may start a fresh load.
        var callbacks = mLoadCallbacks;
        mLoadCallbacks = null;
        foreach (var callback in callbacks)
        {
            callback(success, error);
        }
    }

    // A store loaded by an earlier game (a restarted host) does not count.
    public static bool IsStoreReady()
    {
        return mController != null && mLoadedFor == GameState.Instance();
    }

    private static Product StoreProduct(string id)
    {
        // Returns null until the store is ready, or for an id the store does not list.
        return IsStoreReady() ? mController.products.WithID(id) : null;
    }

    public static bool IsProductAvailable(string id)
    {
        var item = Find(id);
        // Watch-ad items count as available here, and are priced as "Watch Ad" below, without
        // asking the store.
        if (item != null && item.m_Type == PurchasableItemLibrary.IAPType.WATCH_AD)
        {
            return true;
        }
        var product = StoreProduct(id);
        return product != null && product.availableToPurchase;
    }

    public static string GetProductPriceString(string id)
    {
        var item = Find(id);
        if (item != null && item.m_Type == PurchasableItemLibrary.IAPType.WATCH_AD)
        {
            return "Watch Ad";
        }
        var product = StoreProduct(id);
        return product != null ? product.metadata.localizedPriceString : FALLBACK_PRICE;
    }

    public static bool HasProductBeenPurchased(string id)
    {
        // The full version also counts as owned when the FullVersionReward flag is set.
        return PurchaseInventorySave.GetInt(PURCHASED_PREFIX + id, 0) != 0
            || (id == FULLVERSION_PRODUCTID && PurchaseInventorySave.GetInt(FULLVERSION_REWARD, 0) != 0);
    }

    public static void InitiateProductPurchase(string id, Action<bool, string, string> callback)
    {
        if (!IsStoreReady())
        {
            // When the store is not ready, the purchase is retried after loading; a load failure
            // goes to the purchase callback together with the id.
            LoadAppStore((ok, error) => { if (ok) InitiateProductPurchase(id, callback); else callback(false, error, id); });
            return;
        }
        // Only one pending callback is kept, so a second purchase started before the first is
        // answered replaces it.
        mPurchaseCallback = callback;
        mController.InitiatePurchase(id);
    }

    public static bool IsLimitedDemo()
    {
        return !HasProductBeenPurchased(FULLVERSION_PRODUCTID);
    }

    public static bool IsTriDoublerEnabled()
    {
        return HasProductBeenPurchased(TRIDOUBLER_PRODUCTID);
    }

    private static void AnswerPurchase(bool success, string message, string id)
    {
        // The callback is cleared before it runs, so it may start another purchase.
        var callback = mPurchaseCallback;
        mPurchaseCallback = null;
        if (callback != null)
        {
            callback(success, message, id);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        mController = controller;
        AnswerLoad(true, "");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        AnswerLoad(false, error.ToString());
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        string id = product.definition.id;
        // A product without a receipt is reported as a failure but is still completed with the
        // store.
        if (!product.hasReceipt)
        {
            AnswerPurchase(false, "No receipt", id);
            return PurchaseProcessingResult.Complete;
        }
        var item = Find(id);
        // Only non-consumables known to the library are recorded, and saved at once; consumables
        // and unknown ids are only reported.
        if (item != null && item.m_Type != PurchasableItemLibrary.IAPType.CONSUMABLE)
        {
            PurchaseInventorySave.SetInt(PURCHASED_PREFIX + id, 1, true);
        }
        AnswerPurchase(true, "", id);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        AnswerPurchase(false, reason.ToString(), product.definition.id);
    }
}
