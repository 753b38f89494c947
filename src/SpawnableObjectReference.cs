// A reference to a library spawnable by id (what world events keep).
[System.Serializable]
public class SpawnableObjectReference
{
    public string objectID = "";
}
