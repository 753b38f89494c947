// A reference to a library material by id (what world events keep).
[System.Serializable]
public class MaterialRef
{
    public string id = "";
}
