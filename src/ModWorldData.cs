/// <summary>
/// A community world as a world list carries it.
/// </summary>
public class ModWorldData : ParseClass
{
    public string name;
    public string author;
    public float rating;
}
