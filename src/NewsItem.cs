/// <summary>
/// One news entry, filled from one four-field line by NewsFetcher.
/// </summary>
public class NewsItem
{
    public string title;
    public string description;
    public string imageURL;
    public string clickURL;
}
