/*
 * Lists the in-app purchase items the store reports as available and handles buying them or
 * watching an ad for a reward. OnEnable starts the async store load and draws the list at once;
 * OnStoreLoaded redraws it, or closes the screen with an error dialog if loading failed. Selecting
 * a row either shows an ad or starts a purchase. m_currentItem carries the chosen definition to
 * AdFinished, and both completion callbacks apply rewards and redraw the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NGUIScreen_IAPStore : NGUIScreen_Base
{
    public NGUI_ListPopulator m_StoreItems;
    

    public UILabel m_TriCount;

    PurchasableItemLibrary.IAPDefinition m_currentItem;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The list is drawn here before the load finishes and redrawn from OnStoreLoaded once the
        // store answers.
        IAPManager.LoadAppStore(OnStoreLoaded);

        UpdateStoreItems();
        CylelinAnalytics.SendEvent("enter_IAP_store");
    }

    void OnStoreLoaded(bool success, string error)
    {
        if (!success)
        {
            this.gameObject.SetActive(false);
            NGUIManager.Instance().Dialog("Error", "Store can not be loaded. Please check that you are connected to the internet.",
            DialogType.OK, null, null, null);
        }
        UpdateStoreItems();
    }

    private void UpdateStoreItems()
    {
        // "n0" adds group separators and no decimals, so 12345 shows as 12,345 under an English
        // culture.
        m_TriCount.text = "tri-emoticon " + PurchaseInventorySave.GetInt("TriCount", 0).ToString("n0");

        List<Hashtable> dataList = new List<Hashtable>();
        foreach (PurchasableItemLibrary.IAPDefinition iapDefinition in GameState.Instance().mItemLibrary.m_InAppPurchase)
        {
            // Products the store does not report as available get no row.
            if (!IAPManager.IsProductAvailable(iapDefinition.m_IAPID))
            {
                continue;
            }

            Hashtable itemData = new Hashtable();
            itemData["item_name"] = iapDefinition.m_DisplayName;
            itemData["item_desc"] = iapDefinition.m_Description;
            itemData["item_icon"] = iapDefinition.m_Icon;

            // Only FULL_GAME items switch to Owned once bought; other non-ad items keep showing
            // their price.
            if (iapDefinition.m_Type == PurchasableItemLibrary.IAPType.FULL_GAME &&
                IAPManager.HasProductBeenPurchased(iapDefinition.m_IAPID))
            {
                itemData["item_cost"] = "Owned";
            }
            else if (iapDefinition.m_Type == PurchasableItemLibrary.IAPType.WATCH_AD)
            {
                // A positive value is shown with an " hr" suffix in place of the price, and
                // OnSelectItem will not start the ad while it stays positive.
                if (AdManager.CanWatchAdForTris() > 0)
                {
                    itemData["item_cost"] = AdManager.CanWatchAdForTris().ToString() + " hr";
                }
                else
                {
                    itemData["item_cost"] = IAPManager.GetProductPriceString(iapDefinition.m_IAPID);
                }
            }
            else
            {
                string cost = IAPManager.GetProductPriceString(iapDefinition.m_IAPID);
                itemData["item_cost"] = cost;
            }

            dataList.Add(itemData);
        }

        m_StoreItems.SetListData(dataList);
    }

    public void OnSelectItem(GameObject obj)
    {
        // The row's GameObject name is parsed as an index into m_InAppPurchase; a non-numeric name
        // makes int.Parse throw.
        int itemIndex = int.Parse(obj.name);
        m_currentItem = GameState.Instance().mItemLibrary.m_InAppPurchase[itemIndex];
        if (m_currentItem.m_Type == PurchasableItemLibrary.IAPType.WATCH_AD)
        {
            if (AdManager.CanWatchAdForTris() <= 0)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    AdManager.ShowAd(AdManager.unskippable, AdFinished);
                }
                else
                {
                    NGUIManager.Instance().Dialog("Error", "Internet is not available.",
                    DialogType.OK, null, null, null);
                }
            }
            // Ad items return here whatever the outcome, so they never reach the purchase flow.
            return;
        }
            
        
        // Already-bought products start no purchase, so tapping an Owned row does nothing.
        if (!IAPManager.HasProductBeenPurchased(m_currentItem.m_IAPID))
        {
            
            CylelinAnalytics.StartAppPurchase("store_" + m_currentItem.m_IAPID);
            IAPManager.InitiateProductPurchase(m_currentItem.m_IAPID, OnPurchaseComplete);
        }            
    }

    void AdFinished(bool success, string error)
    {
        if (success)
        {
            CylelinAnalytics.WatchedAd("IAP_store", "unskippable");
            // The reward comes from m_currentItem, which OnSelectItem set before the ad started.
            GameState.Instance().AddTris(m_currentItem.m_TriReward, "watched_ad", false);
            AdManager.WatchedAdForTris();
            }
        UpdateStoreItems();
    }

    void OnPurchaseComplete(bool success, string message, string id)
    {
        if (success)
        {
            foreach (PurchasableItemLibrary.IAPDefinition iapDefinition in GameState.Instance().mItemLibrary.m_InAppPurchase)
            {
                // Rewards come from each definition whose ID matches the purchased one, not from
                // m_currentItem.
                if (iapDefinition.m_IAPID == id)
                {
                    GameState.Instance().AddTris(iapDefinition.m_TriReward, "purchase", false);
                    GameState.Instance().AddLives(iapDefinition.m_livesReward);
                    Debug.Log("Purchase applied purchase of " + iapDefinition.m_TriReward + " and " + iapDefinition.m_livesReward);
                    if (id == IAPManager.FULLVERSION_PRODUCTID)
                    {
                        PurchaseInventorySave.SetInt(IAPManager.FULLVERSION_REWARD, 1, true);
                    }
                }
            }
            CylelinAnalytics.AppPurchase(id);
        }
        else
        {
            Debug.Log("Purchase failed for: "+id+" because "+message);
        }
        
        // Redrawing after success and failure alike shows a newly bought full game as Owned.
        UpdateStoreItems();
    }

    public override void OnDisable()
    {
        OnScreenExit();
        base.OnDisable();
    }
}
