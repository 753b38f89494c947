/*
 * Decides, each time this pooled spawn object is placed in the world, whether its portal shows and
 * whether it can be entered, and turns the player's trigger contact into entering the portal
 * world. The static lastSpawnDistance is shared by every instance: it holds the player distance at
 * the last shown portal, is zeroed by ResetRound and shifted by PlayerTeleported.
 */
using UnityEngine;

public class UserWorldPortal : SpawnObjectScriptBase
{
    public GameObject portalObject;
    public GameObject portalCore;
    public float spawnChance;
    public float minDistanceBetweenPortals;
    public int mMinStage;
    public Collider portalCollider;
    /// <summary>
    /// Player distance at the most recently shown portal; being static, the spacing applies across
    /// all portal instances.
    /// </summary>
    static double lastSpawnDistance = 0.0;

    public override bool IsDynamic()
    {
        return true;
    }

    public static void ResetRound()
    {
        lastSpawnDistance = 0.0;
    }

    public static void PlayerTeleported(float deltaX)
    {
        // Moves the stored reference by deltaX, so it shifts along with a teleport of the player.
        lastSpawnDistance += deltaX;
    }

    bool ShouldSpawnPortal(GameState game)
    {
        // Without a game, player or spawn manager, or inside the editor, the stage, spacing and
        // chance checks are skipped and the portal always shows.
        if(!game || !game.mPlayer || !game.SpawnManager() || game.editor)
        {            
            Debug.Log("SPawning portal because of special circumstances.");
            return true;
        }

        if(game.inPortalWorld)
        {
            return false;
        }

        if(game.roundStats.enteredPortal)
        {
            return false;
        }

        if(game.SpawnManager().CurrentStage() < mMinStage)
        {
            return false;
        }

        // Example: minDistanceBetweenPortals 500, last portal at 1200, player at 1600 gives 400,
        // so no portal.
        if(game.mPlayer.Distance() - lastSpawnDistance < minDistanceBetweenPortals)
        {
            return false;
        }

        // A spawnChance of 0.25 shows about one in four eligible spawns.
        return GameRandom.Range(0.0f, 1.0f) <= spawnChance;
    }

    public override void OnSpawnedInWorld()
    {
        GameState game = GameState.Instance();

        bool shouldSpawnPortal = ShouldSpawnPortal(game);
        // Without a game, or in the editor, the feature counts as unlocked.
        bool portalUnlocked = !game || game.editor || game.mStatsLogic.IsItemUnlocked(game.mStats, ItemID.Feature_UserWorldPortals);

        // A portal that shows but is locked stays visible with its core hidden and its collider
        // off, so it cannot be entered.
        portalObject.SetActive(shouldSpawnPortal);
        portalCollider.enabled = shouldSpawnPortal && portalUnlocked;
        portalCore.SetActive(shouldSpawnPortal && portalUnlocked);

        if(shouldSpawnPortal && game && game.mPlayer)
        {
            lastSpawnDistance = GameState.Instance().mPlayer.Distance();
        }

        base.OnSpawnedInWorld();
    }

    public override void RecycledIntoPool()
    {
        base.RecycledIntoPool();
        // Hides the portal, so a recycled instance stays hidden until OnSpawnedInWorld decides
        // again.
        portalObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        if(other == GameState.Instance().mPlayer.GetComponent<Collider>())
        {
            GameState.Instance().mPlayer.NotifyEnteringPortal();
            GameState.Instance().EnterPortalWorld();
        }
    }
}
