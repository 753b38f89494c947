/// <summary>
/// A community world as a world list carries it.
/// </summary>
public class ModWorldData : ParseClass
{
}
