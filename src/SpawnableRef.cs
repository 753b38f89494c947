using UnityEngine;

// A spawnable object of the asset library: its id and prefab.
[System.Serializable]
public class SpawnableRef
{
    public string id;
    public GameObject prefab;
}
