/*
 * Holds the store's item definitions as a fixed list built when the library is created. Each entry
 * pairs an id with display text, an icon name, its IAPType, and the tris and lives it grants.
 */
using System.Collections.Generic;

// The store's items (GameState.mItemLibrary): store products and the watch-ad-for-tris entry.
public class PurchasableItemLibrary
{
    public enum IAPType { FULL_GAME, CONSUMABLE, NON_CONSUMABLE, WATCH_AD }

    /// <summary>
    /// Rewards left unset are 0. Only the full version grants lives (GameState.LIVES), and the tri
    /// doubler grants no tris.
    /// </summary>
    public class IAPDefinition
    {
        public string m_IAPID;
        public string m_DisplayName;
        public string m_Description;
        public string m_Icon;
        public IAPType m_Type;
        public int m_TriReward;
        public int m_livesReward;
    }

    public List<IAPDefinition> m_InAppPurchase = new List<IAPDefinition>
    {
        new IAPDefinition { m_IAPID = IAPManager.FULLVERSION_PRODUCTID, m_DisplayName = "Full Version", m_Description = "Unlimited lives and a bonus of 500 tris",
            m_Icon = "icon_fullgame", m_Type = IAPType.FULL_GAME, m_TriReward = 500, m_livesReward = GameState.LIVES },
        new IAPDefinition { m_IAPID = "tri_pack", m_DisplayName = "Tri Pack", m_Description = "1,000 tris",
            m_Icon = "icon_tripack", m_Type = IAPType.CONSUMABLE, m_TriReward = 1000 },
        new IAPDefinition { m_IAPID = IAPManager.TRIDOUBLER_PRODUCTID, m_DisplayName = "Tri Doubler", m_Description = "Doubles the tris of every round",
            m_Icon = "icon_tridoubler", m_Type = IAPType.NON_CONSUMABLE },
        new IAPDefinition { m_IAPID = "watch_ad_tris", m_DisplayName = "Free Tris", m_Description = "Watch an ad for 50 tris",
            m_Icon = "icon_watchad", m_Type = IAPType.WATCH_AD, m_TriReward = 50 },
    };
}
