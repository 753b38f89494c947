/// <summary>
/// One row of a highscore list.
/// </summary>
public class Highscore_Single : ParseClass
{
    public string username;
    public long score;
}
