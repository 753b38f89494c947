using UnityEngine;

// Chunk geometry: a chunk is SPAWNPATTERN_WIDTH cells square and mGridSize world units long.
public class SpawnPatternUtils
{
    public static float mGridSize = 256f;

    // A cell's centre: rows run along the flight (+x), columns across it, centred on z = 0.
    public static Vector3 GridToWorld(float chunkX, int gridIdx)
    {
        int w = ChunkSpawnPattern.SPAWNPATTERN_WIDTH;
        float cell = mGridSize / w;
        return new Vector3(chunkX + (gridIdx / w + 0.5f) * cell, 0f, (gridIdx % w - w / 2 + 0.5f) * cell);
    }
}
