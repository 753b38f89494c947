/*
 * Builds the game's asset catalogue at runtime under the given root. Each spawnable is an inactive
 * GameObject with a sized BoxCollider on a named layer. Each sound or music entry is a silent mono
 * AudioClip of a set length. Audio lookups scan their array by id and return the first match, or
 * null.
 */
using UnityEngine;

// The game's spawnables (blank placeholder models: box colliders), sounds and music; a world file's classIdx indexes mSpawnables.
public class AssetLibrary
{
    public SpawnableRef[] mSpawnables;
    public AudioRef[] mAudioClips;
    public AudioRef[] mMusicClips;

    public AssetLibrary(Transform root)
    {
        // The portal is built first so that its prefab can receive the UserWorldPortal component
        // and two child objects before it goes last in mSpawnables, at index 6.
        SpawnableRef portal = Prefab(root, "portal", "Default", new Vector3(4f, 12f, 12f), 6f, true);
        UserWorldPortal p = portal.prefab.AddComponent<UserWorldPortal>();
        p.portalCollider = portal.prefab.GetComponent<BoxCollider>();
        p.portalObject = Child(portal.prefab, "PortalObject");
        p.portalCore = Child(portal.prefab, "PortalCore");
        p.spawnChance = 0.5f;
        p.minDistanceBetweenPortals = 1000f;
        p.mMinStage = 1;
        mSpawnables = new SpawnableRef[]
        {
            Prefab(root, "block", "Buildings", new Vector3(60f, 20f, 60f), 10f, false),
            Prefab(root, "tower", "Buildings", new Vector3(8f, 20f, 8f), 10f, false),
            Prefab(root, "tri", "Collectibles", new Vector3(6f, 6f, 6f), 2f, true),
            Prefab(root, "collectible_0", "Collectibles", new Vector3(6f, 6f, 6f), 2f, true),
            Prefab(root, "collectible_1", "Collectibles", new Vector3(6f, 6f, 6f), 2f, true),
            Prefab(root, "collectible_2", "Collectibles", new Vector3(6f, 6f, 6f), 2f, true),
            portal
        };
        mAudioClips = new AudioRef[] { Audio("whizby", 1f) };
        mMusicClips = new AudioRef[] { Audio("music_custom", 60f) };
    }

    static SpawnableRef Prefab(Transform root, string id, string layer, Vector3 size, float y, bool trigger)
    {
        SpawnableRef r = new SpawnableRef();
        r.id = id;
        r.prefab = new GameObject(id);
        // Deactivated so that the template stays out of play while it sits under root.
        r.prefab.SetActive(false);
        r.prefab.transform.parent = root;
        r.prefab.transform.position = new Vector3(0f, y, 0f);
        // NameToLayer returns -1 when the named layer is not defined in the project.
        r.prefab.layer = LayerMask.NameToLayer(layer);
        BoxCollider box = r.prefab.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return r;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static AudioRef Audio(string id, float seconds)
    {
        AudioRef r = new AudioRef();
        r.id = id;
        // The sample count is seconds times 44100 Hz, truncated: 1 second gives 44100 samples and
        // 60 seconds gives 2646000, on one channel and not streamed.
        r.clip = AudioClip.Create(id, (int)(seconds * 44100), 1, 44100, false);
        return r;
    }

    static AudioClip Find(AudioRef[] list, string id)
    {
        foreach (AudioRef r in list)
        {
            // The first match wins, and an id not in the list yields null.
            if (r.id == id)
            {
                return r.clip;
            }
        }
        return null;
    }

    public AudioClip FindAudioClip(string id)
    {
        return Find(mAudioClips, id);
    }

    public AudioClip FindMusicClip(string id)
    {
        return Find(mMusicClips, id);
    }

    // The library has no materials (art is missing): none is found.
    public MaterialRefSerialized FindMaterialRef(string id)
    {
        return null;
    }
}
