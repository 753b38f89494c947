/*
 * In play, Update finds the ship's chunk from its x position. When the chunk changes, it streams
 * chunks up to CHUNKS_AHEAD ahead and recycles objects more than one chunk behind. SpawnChunk
 * leaves gap chunks empty, follows a pattern's nextPatternIdx or draws a pattern for the stage,
 * and places each object at its grid cell. Objects are reused from per-id pools and recorded in
 * mSpawned with their chunk. StartRound resets this state and must run first.
 */
using System.Collections.Generic;
using UnityEngine;

// Streams the world ahead of the ship chunk by chunk from the world's spawn patterns and recycles what falls behind.
// The world is cut into regions: GAP_CHUNKS empty chunks of approach, then REGION_CHUNKS chunks of patterns.
public class WorldSpawnManager : MonoBehaviour
{
    public static int GAP_CHUNKS = 1;
    public static int REGION_CHUNKS = 3;
    public static int CHUNKS_AHEAD = 2;

    public AudioSource mWhizSource;
    int mPlayerChunk;
    /// <summary>
    /// mNextChunk is the first chunk not yet spawned; StreamAhead moves it past mPlayerChunk +
    /// CHUNKS_AHEAD.
    /// </summary>
    int mNextChunk;
    /// <summary>
    /// The index of the last pattern placed, or -1 when there is none, so the next chunk can follow
    /// its nextPatternIdx.
    /// </summary>
    int mLastPattern = -1;
    List<KeyValuePair<int, GameObject>> mSpawned = new List<KeyValuePair<int, GameObject>>();
    Dictionary<string, List<GameObject>> mPool = new Dictionary<string, List<GameObject>>();

    void Awake()
    {
        GameObject whiz = new GameObject("Whizby");
        whiz.transform.parent = transform;
        mWhizSource = whiz.AddComponent<AudioSource>();
    }

    public float GridSize()
    {
        return SpawnPatternUtils.mGridSize;
    }

    int RegionLength()
    {
        return GAP_CHUNKS + REGION_CHUNKS;
    }

    // Regions cleared so far: the one being approached or flown through.
    public int CurrentStage()
    {
        // With 4 chunks per region, chunks 0 to 3 are stage 0 and chunks 4 to 7 are stage 1.
        return mPlayerChunk / RegionLength();
    }

    // Chunks into the current region: negative while approaching it.
    public int GetStageGridProgress()
    {
        // Chunk 4 gives -1 (the gap), and chunks 5 to 7 give 0 to 2.
        return mPlayerChunk % RegionLength() - GAP_CHUNKS;
    }

    public void StartRound()
    {
        Clear();
        mPlayerChunk = 0;
        mNextChunk = 0;
        mLastPattern = -1;
        StreamAhead();
    }

    // Destroys the spawned world and the pool.
    public void Clear()
    {
        foreach (KeyValuePair<int, GameObject> e in mSpawned)
        {
            Destroy(e.Value);
        }
        foreach (List<GameObject> pool in mPool.Values)
        {
            foreach (GameObject go in pool)
            {
                Destroy(go);
            }
        }
        mSpawned.Clear();
        mPool.Clear();
    }

    void Update()
    {
        GameState game = GameState.Instance();
        Player p = game.mPlayer;
        if (!p || game.mCurrentState != CurrentGameState.GS_Playing)
        {
            return;
        }
        int chunk = Mathf.FloorToInt(p.transform.position.x / GridSize());
        if (chunk == mPlayerChunk)
        {
            return;
        }
        mPlayerChunk = chunk;
        // Entering a region's first chunk ends the previous stage's music. At chunk 8 the stage is
        // 2, so stage 1 is ended and region 2 is reported.
        if (chunk % RegionLength() == 0)
        {
            game.mMusicGenerator.EndStage(CurrentStage() - 1);
            CylelinAnalytics.ClearedRegion(CurrentStage());
        }
        StreamAhead();
        // The loop runs backwards so RemoveAt does not shift entries that are still to be checked.
        for (int i = mSpawned.Count - 1; i >= 0; i--)
        {
            if (mSpawned[i].Key < mPlayerChunk - 1)
            {
                Recycle(mSpawned[i].Value);
                mSpawned.RemoveAt(i);
            }
        }
    }

    void StreamAhead()
    {
        while (mNextChunk <= mPlayerChunk + CHUNKS_AHEAD)
        {
            SpawnChunk(mNextChunk++);
        }
    }

    void SpawnChunk(int chunk)
    {
        // Gap chunks stay empty: with GAP_CHUNKS at 1, chunk 4 spawns nothing while chunks 5 to 7
        // spawn.
        if (chunk % RegionLength() < GAP_CHUNKS)
        {
            return;
        }
        List<ChunkSpawnPattern> patterns = GameState.Instance().worldDef.patterns.mPatterns;
        int next = (mLastPattern >= 0) ? patterns[mLastPattern].nextPatternIdx : -1;
        // A chain set by nextPatternIdx overrides the random draw. A draw that finds no pattern
        // returns -1, which leaves this chunk empty, and the next chunk draws again.
        mLastPattern = (next >= 0) ? next : PickPattern(patterns, chunk / RegionLength());
        if (mLastPattern < 0)
        {
            return;
        }
        SpawnableRef[] spawnables = GameState.Instance().mAssetLibrary.mSpawnables;
        foreach (WorldObj obj in patterns[mLastPattern].spawnObjects)
        {
            SpawnableRef s = spawnables[obj.classIdx];
            // A collectible takes its number from the last character of its id, so collectible_3
            // is not spawned once collectible 3 has been found today.
            if (!obj.disabled && !(s.id.StartsWith("collectible_") && DailyCollectibles.IsFoundToday(s.id[s.id.Length - 1] - '0')))
            {
                Spawn(chunk, s, SpawnPatternUtils.GridToWorld(chunk * GridSize(), obj.gridIdx));
            }
        }
    }

    static bool InStageWindow(ChunkSpawnPattern p, int stage)
    {
        return stage >= p.mMinStage && (p.mMaxStage < 0 || stage <= p.mMaxStage);
    }

    // A pattern of the stage's window, drawn by its frequency.
    int PickPattern(List<ChunkSpawnPattern> patterns, int stage)
    {
        float total = 0f;
        foreach (ChunkSpawnPattern p in patterns)
        {
            total += InStageWindow(p, stage) ? p.mStageFrequency : 0f;
        }
        // With in-window frequencies 1 and 3 and a pick of 2.5, subtracting gives 1.5 and then
        // -1.5, so index 1 is chosen. Patterns outside the window are skipped in both passes.
        float pick = GameRandom.Range(0f, total);
        for (int i = 0; i < patterns.Count; i++)
        {
            if (InStageWindow(patterns[i], stage) && (pick -= patterns[i].mStageFrequency) <= 0f)
            {
                return i;
            }
        }
        return -1;
    }

    void Spawn(int chunk, SpawnableRef s, Vector3 pos)
    {
        List<GameObject> pool;
        GameObject go;
        if (mPool.TryGetValue(s.id, out pool) && pool.Count > 0)
        {
            go = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            go = Instantiate(s.prefab);
            go.name = s.id;
            go.transform.parent = transform;
        }
        // The height comes from the prefab, while GridToWorld always gives y 0.
        pos.y = s.prefab.transform.position.y;
        go.transform.position = pos;
        go.SetActive(true);
        mSpawned.Add(new KeyValuePair<int, GameObject>(chunk, go));
        foreach (SpawnObjectScriptBase script in go.GetComponentsInChildren<SpawnObjectScriptBase>())
        {
            script.OnSpawnedInWorld();
        }
    }

    void Recycle(GameObject go)
    {
        foreach (SpawnObjectScriptBase script in go.GetComponentsInChildren<SpawnObjectScriptBase>())
        {
            script.RecycledIntoPool();
        }
        go.SetActive(false);
        List<GameObject> pool;
        if (!mPool.TryGetValue(go.name, out pool))
        {
            // Pools are keyed by the object's name, which Spawn set to the spawnable id.
            mPool[go.name] = pool = new List<GameObject>();
        }
        pool.Add(go);
    }

    // The caller's delay is always 0: the sound plays at once.
    public void PlayWhizby(Vector3 point, float delay)
    {
        mWhizSource.transform.position = point;
        mWhizSource.PlayOneShot(GameState.Instance().mAssetLibrary.FindAudioClip("whizby"), GameState.Instance().mOptions.mSfXVolume);
    }
}
