using UnityEngine;

// A script on a spawnable object: told when the spawn manager places it in the world and when it goes back to the pool.
public class SpawnObjectScriptBase : MonoBehaviour
{
    public virtual bool IsDynamic()
    {
        return false;
    }

    public virtual void OnSpawnedInWorld()
    {
    }

    public virtual void RecycledIntoPool()
    {
    }
}
