/// <summary>
/// Base of the records CylelinUser exchanges with its score server: the record's id.
/// </summary>
public class ParseClass
{
    public string objectId;
}
