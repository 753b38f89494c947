/*
 * Plays rounds through a GameHost and checks the demo-lives gate, what ends a round, the game-over
 * buttons and upsell, portals, whiz-by sounds, music order, round rewards and spawn patterns.
 * Start can seed the saved DemoLives count before anything is played, and purchases are handed to
 * IAPManager as a store would deliver them. Rounds are ended by holding LeftArrow into a building
 * or by waiting past sunset; CrashAndWaitForButtons then waits thirty seconds for the end-of-round
 * sequence before a game-over button is tapped. Game and UI are shorthands for the GameState and
 * NGUIManager singletons, and Since reads only the log written after a saved mark.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Issue 4: the lives gate, a round to game over (sunset, crash), retry, home, the upsell, portals, whiz-bys, music.
public class RoundTests
{
    static GameState Game => GameState.Instance();
    static NGUIManager UI => NGUIManager.Instance();

    /// <summary>
    /// The default of -1 leaves DemoLives unset, which the first test shows means a full LIVES
    /// count; 0 or more is written to the inventory save before any tap.
    /// </summary>
    static GameHost Start(int lives = -1)
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        if (lives >= 0)
        {
            PurchaseInventorySave.SetInt("DemoLives", lives, true);
        }
        return h;
    }

    // The test pays for the full version by handing IAPManager the purchase as the store would.
    static void PayFullVersion()
    {
        IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(
            new ProductDefinition(IAPManager.FULLVERSION_PRODUCTID, ProductType.NonConsumable), null, "test-receipt")));
    }

    /// <summary>
    /// Returns the log from mark to the end, e.g. a mark of 120 with 200 characters logged returns
    /// the last 80.
    /// </summary>
    static string Since(GameHost h, int mark) => h.Output.ToString(mark, h.Output.Length - mark);

    static void CrashAndWaitForButtons(GameHost h)
    {
        // Ten seconds of steering left reaches a building, and the state must already be game over
        // when the hold ends.
        h.Hold(KeyCode.LeftArrow, 10);
        Assert.Equal(CurrentGameState.GS_GameOver, Game.mCurrentState);
        h.Wait(30); // the end-of-round sequence wires the play again, retry and home buttons
    }

    [Fact]
    public void LimitedDemo_EachStartCostsALife_NoneLeftPlayAgainOpensUpsell()
    {
        GameHost h = Start();
        Assert.Equal(GameState.LIVES, Game.mDemoLives); // full when none are saved
        // After confirming the full default, the save is dropped to one life.
        PurchaseInventorySave.SetInt("DemoLives", 1, true);

        // Starting a round spends a life at once, in memory and in the save: 1 becomes 0.
        Assert.True(h.Tap("PLAY"));
        Assert.Equal(CurrentGameState.GS_Playing, Game.mCurrentState);
        Assert.Equal(0, Game.mDemoLives);
        Assert.Equal(0, PurchaseInventorySave.GetInt("DemoLives", -1));

        CrashAndWaitForButtons(h);
        // With 0 lives Play Again does not start a round: the state stays game over and the upsell
        // goes on top.
        Assert.True(h.Tap("PlayAgainBtn"));
        Assert.Equal(CurrentGameState.GS_GameOver, Game.mCurrentState);
        Assert.Same(UI.screen_Upsell, NGUIManager.TopMostScreen());
    }

    [Fact]
    public void Sunset_EndsRound_GameOverShowsScoreStatsEpitaphAndRank()
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        // Forty-five seconds outlasts the round; the round-time range of 39 to 41 places sunset at
        // about 40 seconds.
        h.Wait(45);

        Assert.Equal(CurrentGameState.GS_GameOver, Game.mCurrentState);
        Player p = Game.mPlayer;
        Assert.InRange(p.LatestRoundTime(), 39, 41);
        // Carriage returns are removed so the checks can match on "\n" alone.
        string shown = h.Show().Replace("\r", "");
        Assert.StartsWith("[show] topmost: GameOverScreen\n", shown);
        Assert.Contains("  ScoreLabel: " + p.Score().ToString("n0") + "\n", shown);
        Assert.Contains("  endGameEpitaph: The sun has set\n", shown);
        Assert.Contains("  rankLabel: Daily Rank: 1\n", shown);
        string[] stats =
        {
            "Regions Cleared: " + Game.spawnManager.CurrentStage().ToString("n0"),
            "Tris Collected: " + p.LastRoundCoinsCollected().ToString("n0"),
            "Tri Points:" + p.ExtraPoints().ToString("n0"),
            "Max Multiplier: " + p.LastRoundMaxMultiplier().ToString("n0"),
            "Distance Traveled: " + ((int)p.Distance()).ToString("n0"),
        };
        // The run-stats label shows one of these lines, so any one is accepted; each uses the
        // game's "n0" formatting, which groups thousands, e.g. 1234 shown as "1,234" in an English
        // culture.
        Assert.Contains(UI.screen_GameOver.endGameRunStatsLabel.text, stats);
        // Score, tris and stage must be above zero, so empty rounds cannot pass the formatting
        // checks trivially.
        Assert.True(p.Score() > 0 && p.LastRoundCoinsCollected() > 0 && Game.spawnManager.CurrentStage() > 0);
    }

    [Fact]
    public void HittingABuilding_EndsRound()
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        h.Hold(KeyCode.LeftArrow, 10);

        Assert.Equal(CurrentGameState.GS_GameOver, Game.mCurrentState);
        // A crash ends the round within the ten-second hold, well before sunset.
        Assert.True(Game.mPlayer.LatestRoundTime() < 10);
        Assert.Equal("Crashed into a building", UI.screen_GameOver.endGameEpitaph.text);
    }

    /// <summary>
    /// Unpaid, the first round and Play Again each spend a life (2 in all); in the paid row the
    /// retryBtn round spends none.
    /// </summary>
    [Theory]
    [InlineData(false, "PlayAgainBtn", 2)]
    [InlineData(true, "retryBtn", 0)]
    public void RetryOrPlayAgain_StartsAnotherRoundInTheSameWorld(bool paid, string button, int livesSpent)
    {
        GameHost h = Start();
        if (paid)
        {
            PayFullVersion();
        }
        WorldInfo world = Game.FindGameModeByFilename("Labyrinth");
        // The round is entered directly in the Labyrinth world so the test can check that the very
        // same WorldInfo is reused.
        Game.EnterGameMode(world, null, null, null);
        Player first = Game.mPlayer;
        CrashAndWaitForButtons(h);

        Assert.True(h.Tap(button));
        Assert.Equal(CurrentGameState.GS_Playing, Game.mCurrentState);
        Assert.Same(world, Game.currentMasterWorldInfo);
        // The new round must create a new Player object.
        Assert.NotSame(first, Game.mPlayer);
        Assert.Equal(GameState.LIVES - livesSpent, Game.mDemoLives);
    }

    [Fact]
    public void Home_ReturnsToTheMenu()
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        CrashAndWaitForButtons(h);
        // Marking the log here limits the music check to what Home triggers.
        int mark = h.Output.Length;

        Assert.True(h.Tap("HomeBtn"));
        Assert.Equal(CurrentGameState.GS_Menu, Game.mCurrentState);
        Assert.Same(UI.screen_Launch, NGUIManager.TopMostScreen());
        Assert.Null(Game.mPlayer);
        Assert.False(UI.screen_GameOver.gameObject.activeSelf);
        Assert.Contains("[Audio] MusicGenerator plays MenuLoop (loop)", Since(h, mark));
    }

    /// <summary>
    /// With no lives PLAY opens the upsell instead of a round. Buy fails with a declined payment
    /// and leaves it open, a finished rewarded ad grants 3 lives and closes it, and Close only
    /// closes it; the game stays a limited demo in every row.
    /// </summary>
    [Theory]
    [InlineData("Buy", ": payment declined", 0, true)]
    [InlineData("Watch Ad", "[UnityAds] rewardedVideo: Finished", 3, false)]
    [InlineData("Close", "", 0, false)]
    public void UpsellButtons(string button, string printed, int livesAfter, bool stillOpen)
    {
        GameHost h = Start(0);
        Assert.True(h.Tap("PLAY"));
        Assert.Same(UI.screen_Upsell, NGUIManager.TopMostScreen());
        Assert.Equal(CurrentGameState.GS_Menu, Game.mCurrentState);
        int mark = h.Output.Length;

        Assert.True(h.Tap(button));
        h.Wait(1);
        // An empty string is always contained, so the Close row checks only lives and visibility.
        Assert.Contains(printed, Since(h, mark));
        Assert.Equal(livesAfter, Game.mDemoLives);
        Assert.Equal(stillOpen, UI.screen_Upsell.gameObject.activeSelf);
        Assert.True(IAPManager.IsLimitedDemo());
    }

    [Fact]
    public void PortalEntered_SetsPortalWorld_CountsIt_NoFurtherPortalsSpawn()
    {
        GameHost h = Start();
        // Takes the first spawnable whose prefab has a UserWorldPortal; p as a condition uses
        // Unity's object-to-bool conversion to skip prefabs without one.
        UserWorldPortal prefab = Game.mAssetLibrary.mSpawnables.Select(s => s.prefab.GetComponent<UserWorldPortal>()).First(p => p);
        prefab.spawnChance = 1f; // every portal pattern far enough from the last portal shows one until one is entered
        // Portals need the unlock level, so the player is set exactly to it.
        Game.mStats.Level = PlayerStats.PORTALS_UNLOCK_LEVEL;
        Assert.True(h.Tap("PLAY"));
        h.Wait(45);

        Assert.True(Game.inPortalWorld);
        Assert.True(Game.roundStats.enteredPortal);
        Assert.Equal(1, Game.mStatsLogic.GetStat(Game.mStats, PlayerStatType.PortalsEntered, true));
        // Exactly one portal trigger is logged across the 45 seconds, so no second portal is
        // entered after the first.
        Assert.Single(Regex.Matches(h.Output.ToString(), @"\[Physics\] Player entered trigger portal"));
    }

    /// <summary>
    /// Level 5 outside a portal world with min stage 0 is shown and enterable; level 1 is shown but
    /// not enterable; inside a portal world, or with min stage 1 at the round's start, it is not
    /// shown.
    /// </summary>
    [Theory]
    [InlineData(5, false, 0, true, true)]
    [InlineData(1, false, 0, true, false)]
    [InlineData(5, true, 0, false, false)]
    [InlineData(5, false, 1, false, false)]
    public void PortalSpawn_ShownAndEnterableByItsRules(int level, bool inPortalWorld, int minStage, bool shown, bool enterable)
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        Game.mStats.Level = level;
        Game.inPortalWorld = inPortalWorld;
        GameObject prefab = Game.mAssetLibrary.mSpawnables.First(s => s.prefab.GetComponent<UserWorldPortal>()).prefab;
        UserWorldPortal portal = ((GameObject)Object.Instantiate(prefab)).GetComponent<UserWorldPortal>();
        // Spawn chance 1 and no minimum distance take chance and spacing out, leaving level,
        // portal world and min stage to decide.
        portal.spawnChance = 1f;
        portal.minDistanceBetweenPortals = 0f;
        portal.mMinStage = minStage;

        portal.OnSpawnedInWorld();
        Assert.Equal(shown, portal.portalObject.activeSelf);
        Assert.Equal(enterable, portal.portalCollider.enabled);
        Assert.Equal(enterable, portal.portalCore.activeSelf);
    }

    [Fact]
    public void Whizby_PlaysWhenABuildingPassesBesideTheShip()
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        // Right after PLAY no whiz-by has played, so the later one comes from the round itself.
        Assert.DoesNotContain("whizby", h.Output.ToString());
        h.Wait(5);
        Assert.Contains("[Audio] Whizby plays whizby once", h.Output.ToString());
    }

    [Theory]
    [InlineData("Collectibles", false)]
    public void WhizTrigger_HearsOnlyBuildings(string layer, bool whiz)
    {
        GameHost h = Start();
        GameObject ship = new GameObject("Ship");
        ship.transform.position = new Vector3(0f, 2f, 1000f);
        ship.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        ship.AddComponent<WhizTrigger>();
        GameObject wall = new GameObject("Wall");
        // Only the wall's layer varies by row; a wall on Collectibles must not make the sound.
        wall.layer = LayerMask.NameToLayer(layer);
        // The wall is 20 units along +x and 20 back along -z from the ship; turned 90 degrees
        // about y, the ship faces +x, which puts the wall diagonally off its nose.
        wall.transform.position = new Vector3(20f, 2f, 980f); // 45 degrees off the nose
        wall.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 10f);
        int mark = h.Output.Length;

        h.Wait(0.5f);
        Assert.Equal(whiz, Since(h, mark).Contains("[Audio] Whizby plays whizby once"));
    }

    [Fact]
    public void Music_FollowsMenuRoundRegionSundownAndGameOver()
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        h.Wait(45);
        string output = h.Output.ToString();
        int at = 0;
        foreach (string clip in new[] { "MenuLoop (loop)", "IntroTrack (loop)", "StageMelody1 (loop)", "PostStageTrack once",
            "StageMelody2 (loop)", "SundownMusic (loop)", "GameOver (loop)" })
        {
            // Each clip is searched for from where the previous one was found, so the clips must
            // appear in this order, not merely appear.
            at = output.IndexOf("[Audio] MusicGenerator plays " + clip, at);
            Assert.True(at >= 0, clip + " not played in order");
        }
    }

    // The round's rewards: found daily items, the day's completion, a level-up, all doubled (and the pickups
    // added again) with the tri doubler; the world's highscore is kept only when beaten.
    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 2)]
    public void RoundEnd_AddsRewards_KeepsHighscoreOnlyWhenBeaten(bool doubler, int times)
    {
        GameHost h = Start();
        if (doubler)
        {
            IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(
                new ProductDefinition(IAPManager.TRIDOUBLER_PRODUCTID, ProductType.NonConsumable), null, "test-receipt")));
        }
        string key = "BasicHighscore";
        // A stored highscore of 1,000,000 is out of reach in two seconds of play, so it must stay
        // unchanged.
        SaveGame.SetLong(key, 1000000);
        Assert.True(h.Tap("PLAY"));
        h.Wait(2);
        // Every daily collectible is marked found both in this round's stats and for today.
        for (int i = 0; i < DailyCollectibles.NUM_COLLECTIBLES; i++)
        {
            Game.roundStats.foundCollectibles[i] = true;
            DailyCollectibles.SetFoundToday(i);
        }
        // XP one short of a level, so the round's end levels up.
        Game.mStats.XP = PlayerStats.XP_PER_LEVEL - 1;
        int before = Game.GetTriCount(), pickups = Game.mPlayer.LastRoundCoinsCollected();

        Game.PlayerDied("test");
        // Found items give 25 + 50 + 75, plus the completion and level-up amounts; with the
        // doubler, rewards R and 10 pickups give before + 2R + 10.
        int rewards = 25 + 50 + 75 + DailyCollectibles.COMPLETION_REWARD_AMOUNT + GameState.LEVEL_UP_TRI_REWARD;
        Assert.Equal(before + rewards * times + (doubler ? pickups : 0), Game.GetTriCount());
        Assert.Equal(1000000, SaveGame.GetLong(key));

        // Lowering the highscore to 1 lets any scoring round beat it; the next death must save
        // that round's score.
        SaveGame.SetLong(key, 1);
        Game.NotifyPlayerRestart();
        h.Wait(2);
        Game.PlayerDied("test");
        Assert.Equal(Game.mPlayer.Score(), SaveGame.GetLong(key));
    }

    // Game over counts the round's tris up from zero every round, with the count-up sound at intervals.
    [Fact]
    public void GameOverTriCountUp_FromZeroEachRound_SoundAtIntervals()
    {
        GameHost h = Start();
        NGUIScreen_GameOver screen = UI.screen_GameOver;
        // A 0.1 s generated clip (4410 samples at 44100 Hz) named countup lets the log count its
        // plays.
        screen.m_TriCountUpSound = AudioClip.Create("countup", 4410, 1, 44100, false);
        Assert.True(h.Tap("PLAY"));
        // 500 tris in the first round give a large total that the second count-up must not start
        // from.
        Game.AddTris(500, "test", false);
        CrashAndWaitForButtons(h);
        Assert.True(h.Tap("PlayAgainBtn"));
        Game.AddTris(5, "test", false);
        h.Hold(KeyCode.LeftArrow, 10);
        // The second game over shows a hint first; tapping it clears the way for the count-up.
        Assert.True(h.Tap("HighlightLabel")); // the second round's tasks hint
        int mark = h.Output.Length;

        var counted = new System.Collections.Generic.List<int>();
        for (int frame = 0; frame < 600; frame++)
        {
            EngineHost.Frame();
            string text = screen.m_RoundTrisCounter.text;
            // Recording starts at the first frame showing 0, then keeps every frame's number with
            // non-digits removed.
            if (counted.Count > 0 || text == "tri-emoticon:0")
            {
                counted.Add(int.Parse(Regex.Replace(text, "[^0-9]", "")));
            }
        }
        Assert.Equal(Game.roundStats.trisCollected, counted.Last());
        // The distinct values must be exactly 0 through the final count, so every step from zero
        // appears.
        Assert.Equal(Enumerable.Range(0, counted.Last() + 1), counted.Distinct()); // up from zero, not from the last round's total
        // The count-up is taken as 0.1 s per tri up to 0.75 s; e.g. 5 tris give 0.5 s, so plays
        // may range from 1 to 0.5 / delay + 1.
        float countUpTime = System.Math.Min(counted.Last() * 0.1f, 0.75f);
        Assert.InRange(Regex.Matches(Since(h, mark), "plays countup once").Count, 1, countUpTime / screen.m_TriCountUpSoundDelay + 1);
    }

    // A portal spawned with no player in the game is shown, as the rules say, without reading the missing player.
    [Fact]
    public void PortalSpawn_WithNoPlayer_IsShown()
    {
        // PLAY is not tapped, so no player exists when the portal spawns.
        Start();
        Assert.Null(Game.mPlayer);
        GameObject prefab = Game.mAssetLibrary.mSpawnables.First(s => s.prefab.GetComponent<UserWorldPortal>()).prefab;
        UserWorldPortal portal = ((GameObject)Object.Instantiate(prefab)).GetComponent<UserWorldPortal>();

        portal.OnSpawnedInWorld();
        Assert.True(portal.portalObject.activeSelf);
    }

    // A chunk takes a pattern of its stage's window, unless the last pattern names its next one.
    [Fact]
    public void SpawnPatterns_PickedByStageWindow_ThenChained()
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        // tris fits stage 0's window (max stage 0) and sets mNextPatternUserInput to 2; towers
        // needs stage 5, so in region 0 it can only follow tris through that link.
        var tris = new ChunkSpawnPattern { mMaxStage = 0, mNextPatternUserInput = 2 };
        tris.spawnObjects.Add(new WorldObj(0, 2)); // a tri
        var towers = new ChunkSpawnPattern { mMinStage = 5 };
        towers.spawnObjects.Add(new WorldObj(0, 1)); // a tower, outside stage 0's window
        Game.worldDef.patterns.mPatterns = new System.Collections.Generic.List<ChunkSpawnPattern> { tris, towers };

        Game.spawnManager.StartRound(); // the approach chunk, then chunks 1 and 2 of region 0
        h.Wait(0.02f); // the earlier world is destroyed at the end of the frame
        // Direct children of the spawn manager other than Whizby, ordered by x, are the spawned
        // objects: a tri, then a tower.
        var spawned = Game.spawnManager.GetComponentsInChildren<Transform>()
            .Where(t => t.parent == Game.spawnManager.transform && t.name != "Whizby").OrderBy(t => t.position.x).Select(t => t.name);
        Assert.Equal(new[] { "tri", "tower" }, spawned);
    }

    /// <summary>
    /// On game over, Store and Change Ship open the same screens as the launch menu's STORE and
    /// SHIP.
    /// </summary>
    [Theory]
    [InlineData("Store", "StoreScreen")]
    [InlineData("Change Ship", "PlayerScreen")]
    public void GameOverButtonsOpenTheirScreens(string button, string screen)
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        CrashAndWaitForButtons(h);
        Assert.True(h.Tap(button));
        Assert.Equal(screen, NGUIManager.TopMostScreen().name);
    }

    // A measured framerate under 45 asks once for the optimized mode; the answer is kept as "Quality".
    [Theory]
    [InlineData("YES", 1)]
    [InlineData("NO", 0)]
    public void LowFramerate_AsksForOptimizedMode_KeepsTheAnswer(string answer, int quality)
    {
        GameHost h = Start();
        Assert.True(h.Tap("PLAY"));
        // Steers left a tenth of a second at a time until the round ends, so the measured
        // framerate can be overwritten right after.
        while (Game.mCurrentState == CurrentGameState.GS_Playing)
        {
            h.Hold(KeyCode.LeftArrow, 0.1f);
        }
        // A framerate of 30 is under the 45 threshold, so the game-over sequence asks the
        // question.
        Game.mPlayer.roundStats.m_MeasuredFramerate = 30f;
        h.Wait(30);
        Assert.Contains("title: Low Framerate", h.Show());
        Assert.True(h.Tap(answer));
        // YES saves Quality 1 and NO saves 0; the default of -1 would show that nothing was saved.
        Assert.Equal(quality, SaveGame.GetInt("Quality", -1));
    }
}
