/*
 * Callbacks NewsFetcher makes once per fetch: the parsed items, or "timeout" or the WWW error
 * text.
 */
using System.Collections.Generic;

public interface LatestNewsListener
{
    void OnNewsRetrieved(List<NewsItem> newsItems);
    void OnNewsFailed(string errorCode);
}
