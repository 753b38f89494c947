/*
 * Serves as the singleton start object. Awake creates in code every persistent object the game
 * uses: camera, platform, libraries, UI managers, a music generator with silent clips of set
 * lengths, the HUD, the spawn manager and the start point. It then starts LoadSequence, which
 * loads saves, store, stats and server info before the menu appears. Rounds cycle between
 * EnterGameMode, which resets the world and builds a new player, and PlayerDied, which pays
 * rewards, records stats and shows the game over screen. NotifyPlayerRestart or
 * GotoLaunchScreen_Async leads out of game over. mCurrentState is shared state: it gates
 * PlayerDied and decides whether AddTris saves at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

// The game's start object: builds what the scene would hold, loads the save, then runs the menu and the rounds.
public class GameState : MonoBehaviour
{
    public static int LIVES = 3;
    public static int LEVEL_UP_TRI_REWARD = 50;
    public static bool loadSequenceDone;
    public static string VersionString = Application.version;
    /// <summary>
    /// A property, so the path is rebuilt from persistentDataPath on each read.
    /// </summary>
    public static string USER_DEFAULT_WORLD_DIR { get { return Application.persistentDataPath + "/Worlds"; } }
    /// <summary>
    /// Set in Awake, so Instance() returns null before that.
    /// </summary>
    static GameState mInstance;

    public Transform persistentObjectRoot;
    public Transform mPlayerStartPoint;
    public Player mPlayer;
    public RoundStats roundStats;
    public WorldSpawnManager spawnManager;
    public MusicGenerator mMusicGenerator;
    public CurrentGameState mCurrentState;
    public PlayerStats mStatsLogic;
    public PlayerCurrentStats mStats;
    public PurchasableItemLibrary mItemLibrary;
    public AssetLibrary mAssetLibrary;
    public List<WorldInfo> mAllGameTypes;
    public WorldInfo currentMasterWorldInfo;
    public WorldDefinition worldDef;
    public WorldEditor editor;
    public CurrentServerInfo serverInfo;
    public DateTime m_GlobalResetTime;
    public GameOptions mOptions;
    public AudioClip mAudio_GameOver;
    public bool inPortalWorld;
    public bool bNewVersionAvailable;
    public int mDemoLives;

    public static GameState Instance()
    {
        return mInstance;
    }

    public WorldSpawnManager SpawnManager()
    {
        return spawnManager;
    }

    public static bool IsVRMode()
    {
        return false;
    }

    public static string GetSkuCode()
    {
        return "android";
    }

    void Awake()
    {
        // Set first, so any later code in this setup can already reach the object through
        // Instance().
        mInstance = this;
        loadSequenceDone = false;
        persistentObjectRoot = new GameObject("PersistentObjects").transform;
        // The root survives scene loads, and so does every object parented under it below.
        DontDestroyOnLoad(persistentObjectRoot.gameObject);
        GameObject cam = Child("Main Camera", persistentObjectRoot);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioSource>();
        Child("GooglePlayPlatform", persistentObjectRoot).AddComponent<GooglePlayPlatform>().Init();
        mItemLibrary = new PurchasableItemLibrary();
        mAssetLibrary = new AssetLibrary(Child("AssetLibrary", persistentObjectRoot).transform);
        // The three built-in worlds are each read from a TextAsset under Resources/Worlds by file
        // name.
        mAllGameTypes = new List<WorldInfo> { BuiltInWorld("Basic"), BuiltInWorld("Apocalypse"), BuiltInWorld("Labyrinth") };
        Child("NGUIManager", persistentObjectRoot).AddComponent<NGUIManager>();
        Child("AdManager", persistentObjectRoot).AddComponent<AdManager>();
        Child("NotificationManager", persistentObjectRoot).AddComponent<NotificationManager>();

        // Every clip given to the music generator is silent, mono and 44.1 kHz, with only its
        // length set; for example, IntroTrack at 8 seconds has 352800 samples.
        MusicGenerator music = mMusicGenerator = Child("MusicGenerator", persistentObjectRoot).AddComponent<MusicGenerator>();
        music.IntroTrack = Clip("IntroTrack", 8f);
        music.menuLoopSound = Clip("MenuLoop", 30f);
        music.PostStageTrack = Clip("PostStageTrack", 2f);
        music.PreRoundTrack = Clip("PreRoundTrack", 3f);
        music.mSundownMusic = Clip("SundownMusic", 12f);
        music.mSunDownMusicSunAngle = 75f;
        music.NoteSequenceLength = 16;
        music.ChunkSubdivisions = 8;
        music.RandomNoteFrequency = 4;
        // Three stage melodies, StageMelody1 to StageMelody3, each 20 seconds long.
        music.allStageMelodyInfo = new StageMelodyInfo[3];
        for (int i = 0; i < music.allStageMelodyInfo.Length; i++)
        {
            music.allStageMelodyInfo[i] = new StageMelodyInfo { mMusicTrack = Clip("StageMelody" + (i + 1), 20f) };
        }
        mAudio_GameOver = Clip("GameOver", 10f);

        GameObject hud = Child("HUD", persistentObjectRoot);
        RaceTheSunHUD hudScript = hud.AddComponent<RaceTheSunHUD>();
        hudScript.mFadeWhite = new Texture2D(1, 1);
        hudScript.mScoreLabel = Child("HudScore", hud.transform).AddComponent<UILabel>();
        hudScript.mMessageLabel = Child("HudMessage", hud.transform).AddComponent<UILabel>();
        // The HUD stays hidden until a round starts: EnterGameMode shows it, and PlayerDied and
        // GotoLaunchScreen_Async hide it.
        hud.SetActive(false);

        spawnManager = Child("WorldSpawnManager", persistentObjectRoot).AddComponent<WorldSpawnManager>();
        mPlayerStartPoint = Child("PlayerStart", persistentObjectRoot).transform;
        mPlayerStartPoint.position = new Vector3(0f, 2f, 0f);
        mPlayerStartPoint.rotation = Quaternion.Euler(0f, 90f, 0f); // forward is +x
        // Loading goes on in the coroutine after Awake returns, and loadSequenceDone marks its
        // end.
        StartCoroutine(LoadSequence());
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // Uses 44100 samples per second on one channel, not streamed, so 2 seconds gives 88200
        // samples.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static WorldInfo BuiltInWorld(string fileName)
    {
        WorldInfo world = new WorldInfo();
        // The as cast yields null when the resource is missing or is not a TextAsset.
        world.localFile = Resources.Load("Worlds/" + fileName) as TextAsset;
        world.displayName = fileName;
        world.showInMainMenu = true;
        world.hasLeaderboards = true;
        world.builtIn = true;
        return world;
    }

    IEnumerator LoadSequence()
    {
        // The local save is awaited first because GameOptions, created below, reads its volumes
        // from SaveGame; PurchaseInventorySave is likewise loaded before SetupDemoLives reads from
        // it.
        yield return StartCoroutine(SaveGame.LoadLocal());
        PurchaseInventorySave.Load();
        // Store loading is not awaited, and its result is only logged.
        IAPManager.LoadAppStore((loaded, error) => Debug.Log("Store loaded: " + loaded + " " + error));
        mOptions = new GameOptions();
        mStats = new PlayerCurrentStats();
        mStatsLogic = new PlayerStats();
        mStatsLogic.Load(mStats);
        SetupDemoLives();
        // Server info is awaited because GetDateSeed reads serverInfo.dateCode; on failure only
        // the reason is logged and serverInfo is left as it was.
        yield return StartCoroutine(FetchServerInfo());
        // When StartVersion reads as an empty string, this logs the first-start event and then
        // writes the save.
        if (SaveGame.GetString("StartVersion") == "")
        {
            CylelinAnalytics.LogFirstStartGame();
            SaveGame.Save();
        }
        CylelinAnalytics.StartSession(GetTriCount());
        NGUIScreen_Launch launch = NGUIManager.Instance().screen_Launch;
        launch.DoStartupInit();
        mMusicGenerator.SetGameState(CurrentGameState.GS_Menu);
        yield return null; // NotificationManager.Start has run
        NotificationManager.RequestNotification(NotificationManager.NotificationID.NEXTDAY_REMINDER, 19,
            StringManager.GetString("notify_nextday_title"), StringManager.GetString("notify_nextday_text"));
        NotificationManager.RequestNotification(NotificationManager.NotificationID.DAILY_CHALLENGE, 12,
            StringManager.GetString("notify_daily_title"), StringManager.GetString("notify_daily_text"));
        // The state becomes GS_Menu only here, after all the loading above has finished.
        mCurrentState = CurrentGameState.GS_Menu;
        launch.FadeOutSplashScreen();
        launch.OnSplashScreenDone();
        loadSequenceDone = true;
        CylelinAnalytics.InitializeFirebase();
        launch.StartCoroutine("PostLoginDialogs");
    }

    IEnumerator FetchServerInfo()
    {
        // Returns the platform's coroutine without starting it, so callers wrap it in
        // StartCoroutine; on success both serverInfo and the separate m_GlobalResetTime are
        // updated.
        return Platform.GetServerInfo(info => { serverInfo = info; m_GlobalResetTime = info.m_GlobalResetTime; },
            reason => Debug.Log("Server info failed: " + reason));
    }

    void Update()
    {
        CylelinAnalytics.UpdatePlaytime();
    }

    public void SetupDemoLives()
    {
        // Demo lives default to LIVES, which is 3, when no value is stored.
        mDemoLives = PurchaseInventorySave.GetInt("DemoLives", LIVES);
    }

    public void AddLives(int n)
    {
        mDemoLives += n;
        // Written with the save flag set, so the count is stored right after every change; n may
        // be negative, and EnterGameMode passes -1.
        PurchaseInventorySave.SetInt("DemoLives", mDemoLives, true);
    }

    public int GetTriCount()
    {
        return PurchaseInventorySave.GetInt("TriCount", 0);
    }

    // Kept in PurchaseInventorySave (saved at once outside a round, with the round's save otherwise).
    public void AddTris(int amount, string source, bool doubled)
    {
        // With doubled set, an amount of 25 becomes 50 for every use below, including the lifetime
        // and round totals.
        int multiplier = doubled ? 2 : 1;
        amount *= multiplier;
        bool playing = mCurrentState == CurrentGameState.GS_Playing;
        // The lifetime total is computed before TriCount changes, and both grow by the same
        // amount.
        int lifetime = PurchaseInventorySave.GetInt("LifetimeTris", 0) + amount;
        PurchaseInventorySave.SetInt("TriCount", GetTriCount() + amount);
        PurchaseInventorySave.SetInt("LifetimeTris", lifetime, !playing);
        if (playing)
        {
            // Only during a round is the amount also added to roundStats, which belongs to the
            // current Player.
            roundStats.trisCollected += amount;
        }
        CylelinAnalytics.AddedTris(amount, GetTriCount(), source, multiplier, lifetime);
    }

    public int GetDateSeed()
    {
        // The same code seeds GameRandom and keys the daily collectibles, so both follow the
        // server's date.
        return serverInfo.dateCode;
    }

    public object GetGameVar(string name)
    {
        // Returns null when there is no player; otherwise distance is returned as Player gives it,
        // while region and score are cast to float.
        if (!mPlayer)
        {
            return null;
        }
        switch (name)
        {
            case "distance": return mPlayer.Distance();
            case "region": return (float)mPlayer.Stage();
            case "score": return (float)mPlayer.Score();
        }
        return null;
    }

    public WorldInfo FindGameModeByFilename(string name)
    {
        // Matches on the TextAsset's name, such as "Basic", and returns null when no world
        // matches.
        return mAllGameTypes.Find(w => w.localFile.name == name);
    }

    // Starts a round in the world; in the limited demo it costs a life (the callers' checks open the upsell when none are left).
    public void EnterGameMode(WorldInfo world, GameEnvironmentOverride overrideParms, Action onSuccess, Action onFail)
    {
        NGUIManager ui = NGUIManager.Instance();
        if (IAPManager.IsLimitedDemo())
        {
            AddLives(-1);
        }
        worldDef = new WorldDefinition();
        // The world file's text is read as XML into a SpawnPatternCollection; malformed text makes
        // Deserialize throw before the round is reset.
        worldDef.patterns = (SpawnPatternCollection)new XmlSerializer(typeof(SpawnPatternCollection)).Deserialize(new StringReader(world.localFile.text));
        currentMasterWorldInfo = world;
        UserWorldPortal.ResetRound();
        inPortalWorld = false;
        // Seeding with the date code before spawning makes each day's world come from the same
        // random sequence.
        GameRandom.Seed(GetDateSeed());
        // The previous player and the spawned objects are removed before a new Player is built.
        ClearRound();
        mCurrentState = CurrentGameState.GS_Playing;
        ui.screen_GameOver.gameObject.SetActive(false);
        ui.screen_Objectives.gameObject.SetActive(false);

        GameObject ship = new GameObject("Player");
        ship.layer = LayerMask.NameToLayer("Player");
        ship.transform.position = mPlayerStartPoint.position;
        ship.transform.rotation = mPlayerStartPoint.rotation;
        ship.AddComponent<CharacterController>();
        mPlayer = ship.AddComponent<Player>();
        ship.AddComponent<WhizTrigger>();
        // roundStats comes from the new player, so AddTris and PlayerDied update this round's
        // figures.
        roundStats = mPlayer.roundStats;

        spawnManager.StartRound();
        RaceTheSunHUD.Instance().gameObject.SetActive(true);
        mMusicGenerator.StartRound();
        mMusicGenerator.EndStage(-1);
        CylelinAnalytics.StartRound();
        if (onSuccess != null)
        {
            onSuccess();
        }
    }

    void ClearRound()
    {
        if (mPlayer)
        {
            Destroy(mPlayer.gameObject);
        }
        mPlayer = null;
        spawnManager.Clear();
    }

    // The end of a round: rewards, stats, highscore, analytics, then the game over screen.
    public void PlayerDied(string deathMethod)
    {
        // The state becomes GS_GameOver further down, so a second call in the same round does
        // nothing.
        if (mCurrentState != CurrentGameState.GS_Playing)
        {
            return;
        }
        Player p = mPlayer;
        p.DeathMethod = deathMethod;
        bool doubled = IAPManager.IsTriDoublerEnabled();
        if (doubled)
        {
            // The doubler pays the round's collected tris once more at face value (doubled is
            // false here), while the rewards below are doubled through the flag instead.
            AddTris(p.LastRoundCoinsCollected(), "doubler", false);
        }
        bool gotCollectible = false;
        for (int i = 0; i < DailyCollectibles.NUM_COLLECTIBLES; i++)
        {
            if (roundStats.foundCollectibles[i])
            {
                gotCollectible = true;
                AddTris(DailyCollectibles.GetRewardAmount(i), "daily_collectible", doubled);
            }
        }
        // The completion reward needs both a collectible found this round and all NUM_COLLECTIBLES
        // marked as found today.
        if (gotCollectible && DailyCollectibles.GetCollectibleCountForToday() == DailyCollectibles.NUM_COLLECTIBLES)
        {
            AddTris(DailyCollectibles.COMPLETION_REWARD_AMOUNT, "daily_completion", doubled);
        }
        mStatsLogic.AddToStat(PlayerStatType.RoundsPlayed, 1);
        mStatsLogic.AddToStat(PlayerStatType.SecondsPlayed, p.LatestRoundTime());
        mStatsLogic.AddToStat(PlayerStatType.TrisCollected, p.LastRoundCoinsCollected());
        // XP is a tenth of the score, truncated, so a score of 1234 gives 123 XP; each level
        // gained pays LEVEL_UP_TRI_REWARD, so two levels pay 100 tris.
        int levels = mStatsLogic.AddXP(mStats, (int)(p.Score() / 10));
        if (levels > 0)
        {
            roundStats.levelUpTriRewardTotal = levels * LEVEL_UP_TRI_REWARD;
            AddTris(roundStats.levelUpTriRewardTotal, "level_up", doubled);
            CylelinAnalytics.SendLevelUp(mStats.Level);
        }
        // Highscores are kept per world under the platform's played-save key plus "Highscore", and
        // a tie does not count as new.
        string key = Platform.GetWorldPlayedSaveKey(currentMasterWorldInfo) + "Highscore";
        bool newHighscore = p.Score() > SaveGame.GetLong(key, 0);
        if (newHighscore)
        {
            SaveGame.SetLong(key, p.Score());
        }
        mStatsLogic.SaveToDisk(mStats, false);
        CylelinAnalytics.AddToCumulativeStat(CylelinAnalytics.TRI_COUNT, roundStats.trisCollected);
        CylelinAnalytics.SetRoundTotal(CylelinAnalytics.SCORE, p.Score());
        CylelinAnalytics.SetRoundTotal(CylelinAnalytics.REGIONS, spawnManager.CurrentStage());
        CylelinAnalytics.SetRoundTotal(CylelinAnalytics.LIFETIME_TRIS, PurchaseInventorySave.GetInt("LifetimeTris", 0));
        CylelinAnalytics.EndRound();
        CylelinAnalytics.SendAndClearRoundTotal();
        CylelinAnalytics.StopPlaying();

        mCurrentState = CurrentGameState.GS_GameOver;
        mMusicGenerator.PlayerDied();
        RaceTheSunHUD.Instance().gameObject.SetActive(false);
        NGUIManager ui = NGUIManager.Instance();
        ui.screen_GameOver.NotifyRoundFinished(deathMethod, newHighscore);
        ui.screen_Objectives.gameObject.SetActive(true);
        ui.screen_GameOver.EnableScreen();
    }

    public void EnterPortalWorld()
    {
        inPortalWorld = true;
        roundStats.enteredPortal = true;
        mStatsLogic.AddToStat(PlayerStatType.PortalsEntered, 1);
    }

    public void NotifyPlayerRestart()
    {
        // Replays the same world with no override, passing analytics' StartPlaying as the success
        // callback.
        EnterGameMode(currentMasterWorldInfo, null, CylelinAnalytics.StartPlaying, null);
    }

    public void GotoLaunchScreen_Async(bool a, bool b)
    {
        // Removes the round's player and spawned objects before the menu screen is enabled.
        ClearRound();
        mCurrentState = CurrentGameState.GS_Menu;
        NGUIManager ui = NGUIManager.Instance();
        ui.screen_GameOver.gameObject.SetActive(false);
        ui.screen_Objectives.gameObject.SetActive(false);
        RaceTheSunHUD.Instance().gameObject.SetActive(false);
        ui.screen_Launch.EnableScreen();
        mMusicGenerator.SetGameState(CurrentGameState.GS_Menu);
    }

    public void ActivateLeaderboard(WorldInfo info)
    {
        GooglePlayPlatform.ShowLeaderboardUI(info);
    }

    public bool ShouldSubmitHighscore()
    {
        return currentMasterWorldInfo != null && currentMasterWorldInfo.hasLeaderboards;
    }

    // Between rounds: once the daily reset has passed, the new day's info (date code, reset time) is fetched.
    public void BetweenRoundRelayCheck()
    {
        string countdown;
        // A false result from GetCountdownText is taken to mean the reset time has passed.
        if (!NGUIScreen_Leaderboards.GetCountdownText(out countdown))
        {
            StartCoroutine(FetchServerInfo());
        }
    }

    public void OnClickOKLowQuality()
    {
        SaveGame.SetInt("Quality", 1);
        SaveGame.Save();
    }

    public void OnDeclineLowQuality()
    {
        SaveGame.SetInt("Quality", 0);
        SaveGame.Save();
    }
}
