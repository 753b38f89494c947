/*
 * Drives the game through GameHost to check the store screen, purchases, the saved purchase
 * inventory and the ad callbacks. Each test starts a host on a fresh data folder and acts by
 * tapping labels, holding keys, switching the network and waiting. It then reads the screen dump
 * from Show or the log text in Output. Restarting a host on the same folder reloads saved state,
 * which is how persistence is checked. Static objects such as GameState, NGUIManager, IAPManager
 * and Advertisement.viewerAction are shared by the host and the test.
 */
using System.IO;
using System.Linq;
using ProtoBuf;
using ProtobufPurchaseInventory;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

// Issue 5: the store, purchases (declined by the store; paid only by a test), the inventory file, ads.
public class StoreTests
{
    /// <summary>
    /// This is the log line for a declined full version purchase. It is static readonly rather than
    /// const, so it cannot be an attribute argument; the theory below passes null in its place.
    /// </summary>
    static readonly string FullVersionDeclined = "[Store] purchase " + IAPManager.FULLVERSION_PRODUCTID + ": payment declined";

    static GameState Game => GameState.Instance();
    static NGUIManager UI => NGUIManager.Instance();

    /// <summary>
    /// Returns only the output written after a mark taken from Output.Length. For example, a mark
    /// of 120 with a length of 150 gives the last 30 characters, so earlier startup logging cannot
    /// satisfy an assertion.
    /// </summary>
    static string Since(GameHost h, int mark) => h.Output.ToString(mark, h.Output.Length - mark);

    static string Show(GameHost h) => h.Show().Replace("\r", "");

    /// <summary>
    /// The optional folder lets a test restart later on the same saved data.
    /// </summary>
    static GameHost OpenStore(string dir = null)
    {
        GameHost h = GameHost.Start(dir ?? TestData.NewDir());
        Assert.True(h.Tap("STORE"));
        h.Wait(1);
        return h;
    }

    [Fact]
    public void Store_ListsItemsWithPricesAndTheTriCount()
    {
        GameHost h = OpenStore();
        string shown = Show(h);
        Assert.StartsWith("[show] topmost: StoreScreen\n", shown);
        Assert.Contains("  m_TriCount: tri-emoticon 0\n", shown);
        foreach (string item in new[]
        {
            "Full Version\n  item_desc: Unlimited lives and a bonus of 500 tris\n  item_cost: $2.99\n",
            "Tri Pack\n  item_desc: 1,000 tris\n  item_cost: $0.99\n",
            "Tri Doubler\n  item_desc: Doubles the tris of every round\n  item_cost: $2.99\n",
            "Free Tris\n  item_desc: Watch an ad for 50 tris\n  item_cost: Watch Ad\n",
        })
        {
            Assert.Contains("  item_name: " + item, shown);
        }
    }

    [Fact]
    public void Store_BuyIsDeclined_NothingUnlocked_ListStays()
    {
        GameHost h = OpenStore();
        int mark = h.Output.Length;
        Assert.True(h.Tap("Full Version"));
        h.Wait(1);

        Assert.Contains(FullVersionDeclined, Since(h, mark));
        Assert.True(IAPManager.IsLimitedDemo());
        Assert.False(IAPManager.HasProductBeenPurchased(IAPManager.FULLVERSION_PRODUCTID));
        Assert.Equal(0, Game.GetTriCount());
        Assert.Equal(GameState.LIVES, Game.mDemoLives);
        Assert.Contains("  item_name: Full Version\n  item_desc: Unlimited lives and a bonus of 500 tris\n  item_cost: $2.99\n", Show(h));
    }

    [Theory]
    [InlineData(true, null)]
    [InlineData(false, "Internet is not available.")]
    public void GameOverFullVersion_Unpaid_NothingUnlocked(bool online, string said)
    {
        // Null stands for the online case, which expects the store's decline, because the static
        // field could not be given in InlineData.
        said = said ?? FullVersionDeclined;
        GameHost h = GameHost.Start(TestData.NewDir());
        Assert.True(h.Tap("PLAY"));
        // The left arrow is held before the game over screen's fullVersionBtn is tapped.
        h.Hold(KeyCode.LeftArrow, 10);
        h.Net(online);
        int mark = h.Output.Length;

        Assert.True(h.Tap("fullVersionBtn"));
        h.Wait(1);
        h.Show();
        Assert.Contains(said, Since(h, mark));
        Assert.True(IAPManager.IsLimitedDemo());
        Assert.True(UI.screen_GameOver.fullVersionBtn.activeSelf);
    }

    [Fact]
    public void Store_WatchAd_AddsTheItemsTris_ShowsTheCooldownInHours()
    {
        GameHost h = OpenStore();
        Assert.True(h.Tap("Free Tris"));
        h.Wait(1);

        Assert.Equal(50, Game.GetTriCount());
        string shown = Show(h);
        Assert.Contains("  m_TriCount: tri-emoticon 50\n", shown);
        Assert.Contains("  item_name: Free Tris\n  item_desc: Watch an ad for 50 tris\n  item_cost: 2 hr\n", shown);
        h.Tap("Free Tris"); // cooling down: no ad, no tris
        h.Wait(1);
        Assert.Equal(50, Game.GetTriCount());

        // An ad watched a day ago (at this hour of the day) has cooled down.
        SaveGame.SetLong("lastAdForTri", System.DateTime.Now.AddDays(-1).Ticks);
        // A result of zero or less is taken as no wait left. The earlier tap showed a wait of 2
        // hr, and a timestamp one day back is past it.
        Assert.True(AdManager.CanWatchAdForTris() <= 0);
    }

    // The test pays, by its own code, by handing IAPManager the purchase as the store would (before the
    // stand-in's decline arrives, which then finds no purchase waiting).
    [Theory]
    [InlineData("Full Version", "test-receipt", 500, 3, false, false)]
    [InlineData("Tri Pack", "test-receipt", 1000, 0, true, false)]
    [InlineData("Tri Doubler", "test-receipt", 0, 0, true, true)]
    [InlineData("Full Version", null, 0, 0, true, false)]
    public void PurchaseHandedIn_GrantsTheItem(string item, string receipt, int tris, int lives, bool limited, bool doubler)
    {
        string dir = TestData.NewDir();
        GameHost h = OpenStore(dir);
        PurchasableItemLibrary.IAPDefinition def = Game.mItemLibrary.m_InAppPurchase.Find(d => d.m_DisplayName == item);
        // The row is found by its name label: the UILabel with the item's text that sits under the
        // store screen. Its parent object is the row passed to OnSelectItem, so the handed-in
        // purchase matches the selected item.
        GameObject row = Object.FindObjectsOfType<UILabel>().First(l => l.text == item && l.transform.IsChildOf(UI.screen_Store.transform)).transform.parent.gameObject;
        UI.screen_Store.OnSelectItem(row);
        ProductType type = def.m_Type == PurchasableItemLibrary.IAPType.CONSUMABLE ? ProductType.Consumable : ProductType.NonConsumable;
        // The product is built from the library definition's IAP id and type, with the given
        // receipt. In the last case the receipt is null, and the test expects no tris, no extra
        // lives and the demo still limited.
        IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(def.m_IAPID, type), null, receipt)));
        h.Wait(1);

        // Only the case that ends the limited demo expects some row's cost to read Owned.
        Assert.Equal(!limited, Show(h).Contains("  item_cost: Owned\n"));
        // The checks run twice: first in the current host, then after the loop step restarts on
        // the same folder. This way a grant held only in memory fails the second pass.
        for (int start = 0; start < 2; start++, h = GameHost.Start(dir))
        {
            Assert.Equal(tris, Game.GetTriCount());
            // Only the full version adds lives, 3 on top of GameState.LIVES.
            Assert.Equal(GameState.LIVES + lives, Game.mDemoLives);
            Assert.Equal(limited, IAPManager.IsLimitedDemo());
            Assert.Equal(doubler, IAPManager.IsTriDoublerEnabled());
        }
    }

    [Fact]
    public void Inventory_SurvivesAReload_UnknownFieldsKept()
    {
        string dir = TestData.NewDir();
        PurchaseInventory written = new PurchaseInventory();
        written.intValues["TriCount"] = 7;
        written.intValues["DemoLives"] = 1;
        // A string is stored under field number 99 as an extension value. The test expects it to
        // be read back after the game has rewritten the file.
        Extensible.AppendValue(written, 99, "from a newer version");
        string file = Path.Combine(dir, "purchase_inventory.bin");
        using (Stream s = File.Create(file))
        {
            new PurchaseInventorySerializer().Serialize(s, written);
        }

        GameHost.Start(dir);
        Assert.Equal(7, Game.GetTriCount());
        Assert.Equal(1, Game.mDemoLives);
        Game.AddTris(3, "test", false); // saves the inventory
        GameHost.Start(dir);
        // The 7 tris loaded from the file plus the 3 added give 10 after the restart.
        Assert.Equal(10, Game.GetTriCount());

        PurchaseInventory read;
        using (Stream s = File.OpenRead(file))
        {
            read = (PurchaseInventory)new PurchaseInventorySerializer().Deserialize(s, null, typeof(PurchaseInventory));
        }
        Assert.Equal(10, read.intValues["TriCount"]);
        Assert.Equal("from a newer version", Extensible.GetValue<string>(read, 99));
    }

    [Theory]
    [InlineData(true, ShowResult.Finished, false, "True:")]
    [InlineData(true, ShowResult.Skipped, false, "False:Skipped ad")]
    [InlineData(true, ShowResult.Failed, false, "False:Failed to show")]
    [InlineData(false, ShowResult.Finished, false, "False:Ads not ready")]
    [InlineData(false, ShowResult.Finished, true, "False:Offline")]
    public void AdCallbacks(bool online, ShowResult viewer, bool rewarded, string answer)
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        h.Net(online);
        string got = null;
        AdManager.AdCallback callback = (success, error) => got = success + ":" + error;
        // The static result that the ad call reports is set here and put back to Finished in
        // finally, so later tests get the default even if showing throws.
        Advertisement.viewerAction = viewer;
        try
        {
            if (rewarded)
            {
                AdManager.ShowRewaredAd(callback);
            }
            else
            {
                AdManager.ShowAd(AdManager.unskippable, callback);
            }
            h.Wait(1);
        }
        finally
        {
            Advertisement.viewerAction = ShowResult.Finished;
        }
        // The answer reads success, a colon, then the error. For example, a finished online ad
        // gives "True:" with an empty error.
        Assert.Equal(answer, got);
    }

    // A rewarded ad whose load fails closes its loading dialog; asked again, it answers once.
    [Fact]
    public void RewardedAd_LoadFails_DialogClosesAndEachRequestAnswersOnce()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        int answers = 0;
        for (int request = 1; request <= 2; request++)
        {
            h.Net(true);
            // The callback counts answers and checks the error text. Since answers must equal the
            // request number after each pass, the first request cannot answer again during the
            // second.
            AdManager.ShowRewaredAd((success, error) => { answers++; Assert.Equal("Network Error", error); });
            Assert.True(UI.DialogIsActive());
            // The network is turned off after the request has started, so the load fails while the
            // dialog is open.
            h.Net(false);
            h.Wait(1);
            Assert.Equal(request, answers);
            Assert.False(UI.DialogIsActive());
        }
    }

    // The launch screen's ad restores the lives; offline the code's own 30 second wait does.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LaunchWatchAd_RestoresLives(bool online)
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        // The saved DemoLives is set to 0, and SetupDemoLives then loads it into mDemoLives.
        PurchaseInventorySave.SetInt("DemoLives", 0, true);
        Game.SetupDemoLives();
        h.Net(online);
        Assert.True(h.Tap("WatchAdBtn"));
        if (!online)
        {
            // Offline, lives are still 0 after 29 seconds. The next 2 seconds bring the total to
            // 31, past the 30-second wait, while online the 2 seconds alone suffice.
            h.Wait(29);
            Assert.Equal(0, Game.mDemoLives);
        }
        h.Wait(2);
        Assert.Equal(GameState.LIVES, Game.mDemoLives);
        // Lives are checked both in memory and in the saved inventory, where -1 marks a missing
        // value.
        Assert.Equal(GameState.LIVES, PurchaseInventorySave.GetInt("DemoLives", -1));
    }
}
