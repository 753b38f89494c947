/*
 * Runs the ship during a round, and only while the game is in GS_Playing and this is GameState's
 * player. Each frame it speeds up, moves forward by its speed and sideways by steering within plus
 * or minus MAX_SIDEWAYS, and advances the sun, whose reaching 90 degrees ends the round. Trigger
 * pickups add tris and multiplier points or mark daily collectibles, and hitting the Buildings
 * layer ends the round. Score is the distance from the start point plus the pickup points.
 */
using UnityEngine;

// The ship: flies forward (+x) by itself, faster and faster, steers across (z) and races the setting sun.
public class Player : MonoBehaviour
{
    public static float START_SPEED = 60f;
    public static float ACCELERATION = 1.5f;
    public static float STEER_SPEED = 30f;
    public static float MAX_SIDEWAYS = 80f;
    public static float SUNSET_TIME = 40f; // seconds of round until the sun is down (angle 90)

    public RoundStats roundStats = new RoundStats();
    public string DeathMethod = "";
    float mSpeed = START_SPEED;
    float mRoundTime;
    int mFrames;
    int mCoins;
    long mExtraPoints;
    int mMultiplier = 1;
    int mMaxMultiplier = 1;

    void Update()
    {
        GameState game = GameState.Instance();
        if (game.mCurrentState != CurrentGameState.GS_Playing || game.mPlayer != this)
        {
            return;
        }
        float dt = Time.deltaTime;
        mRoundTime += dt;
        mFrames++;
        // The average frame rate over the round so far, e.g. 600 frames in 10 s gives 60.
        roundStats.m_MeasuredFramerate = mFrames / mRoundTime;
        mSpeed += ACCELERATION * dt;
        float steer;
        if (!VRControls.GetVRSteering(out steer))
        {
            steer = RTSInput.GetAxis("Horiz");
        }
        // Clamps the target z, then subtracts the current z so Move gets a delta; positive steer
        // moves toward -z. E.g. z 79, steer -1, dt 0.1: the target 82 clamps to 80, so the step is
        // 1.
        float side = Mathf.Clamp(transform.position.z - steer * STEER_SPEED * dt, -MAX_SIDEWAYS, MAX_SIDEWAYS) - transform.position.z;
        GetComponent<CharacterController>().Move(new Vector3(mSpeed * dt, 0f, side));
        // Linear in round time: with SUNSET_TIME 40, 20 s gives 45 degrees and 40 s gives 90,
        // which ends the round.
        float sunAngle = 90f * mRoundTime / SUNSET_TIME;
        MusicGenerator().NotifySunAngle(sunAngle);
        if (sunAngle >= 90f)
        {
            game.PlayerDied("The sun has set");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        string id = other.gameObject.name;
        if (GameState.Instance().mCurrentState != CurrentGameState.GS_Playing || !(id == "tri" || id.StartsWith("collectible_")))
        {
            return;
        }
        other.gameObject.SetActive(false);
        if (id == "tri")
        {
            mCoins++;
            // The multiplier grows by one every fifth tri: tris 1 to 4 give 1, 5 to 9 give 2; each
            // tri adds 10 times the multiplier, so the fifth adds 20.
            mMultiplier = 1 + mCoins / 5;
            mMaxMultiplier = Mathf.Max(mMaxMultiplier, mMultiplier);
            mExtraPoints += 10 * mMultiplier;
            GameState.Instance().AddTris(1, "round", false);
        }
        else
        {
            // The index is the name's last character read as a digit, so collectible_3 gives 3; it
            // must fall within foundCollectibles.
            int i = id[id.Length - 1] - '0';
            roundStats.foundCollectibles[i] = true;
            DailyCollectibles.SetFoundToday(i);
            SetPlayerMessage("Daily item " + (i + 1) + " found!", 2f, 0, false);
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.gameObject.layer == LayerMask.NameToLayer("Buildings"))
        {
            GameState.Instance().PlayerDied("Crashed into a building");
        }
    }

    public long Score()
    {
        // The distance is truncated toward zero before the points are added; e.g. 123.9 units plus
        // 40 points gives 163.
        return (long)Distance() + mExtraPoints;
    }

    public float Distance()
    {
        return transform.position.x - GameState.Instance().mPlayerStartPoint.position.x;
    }

    public int Stage()
    {
        return GameState.Instance().spawnManager.CurrentStage();
    }

    public int LatestRoundTime()
    {
        return (int)mRoundTime;
    }

    public int LastRoundCoinsCollected()
    {
        return mCoins;
    }

    public long ExtraPoints()
    {
        return mExtraPoints;
    }

    public int LastRoundMaxMultiplier()
    {
        return mMaxMultiplier;
    }

    public PlayerCurrentStats Stats()
    {
        return GameState.Instance().mStats;
    }

    public PlayerStats StatsLogic()
    {
        return GameState.Instance().mStatsLogic;
    }

    public MusicGenerator MusicGenerator()
    {
        return GameState.Instance().mMusicGenerator;
    }

    public void BeginStageMessage(float timeToGo)
    {
        SetPlayerMessage("Region " + (Stage() + 1), timeToGo + 2f, 0, false);
    }

    public void SetPlayerMessage(string message, float duration, int priority, bool flash)
    {
        RaceTheSunHUD.Instance().SetMessage(message, duration);
    }

    public void NotifyEnteringPortal()
    {
        roundStats.enteredPortal = true;
        SetPlayerMessage("Entered a portal!", 2f, 0, false);
    }
}
