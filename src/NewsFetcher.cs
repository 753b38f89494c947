/*
 * Downloads news text over WWW and reports it to a LatestNewsListener. A singleton object, created
 * on first use, runs one coroutine per Get, which waits until the request finishes or the timeout
 * passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Fetches the latest news: one item a line, "title|description|imageURL|clickURL".
public class NewsFetcher : MonoBehaviour
{
    private static NewsFetcher mInstance;

    public static NewsFetcher Instance()
    {
        return mInstance;
    }

    public static void Get(string url, string apiKey, string sku, float timeout, LatestNewsListener listener)
    {
        if (!mInstance)
        {
            mInstance = new GameObject("NewsFetcher").AddComponent<NewsFetcher>();
        }
        // apiKey and sku are escaped for the query string; e.g. an sku of "a b" is sent as
        // "a%20b".
        mInstance.StartCoroutine(mInstance.Fetch(url + "?api=" + System.Uri.EscapeDataString(apiKey) + "&sku=" + System.Uri.EscapeDataString(sku), timeout, listener));
    }

    private IEnumerator Fetch(string url, float timeout, LatestNewsListener listener)
    {
        WWW www = new WWW(url);
        float endTime = Time.time + timeout;
        // Time.time is scaled game time, so the timeout stretches or stops with Time.timeScale.
        while (!www.isDone && Time.time < endTime)
        {
            yield return null;
        }
        if (!www.isDone)
        {
            listener.OnNewsFailed("timeout");
        }
        else if (www.error != null)
        {
            listener.OnNewsFailed(www.error);
        }
        else
        {
            List<NewsItem> items = new List<NewsItem>();
            foreach (string line in www.text.Split('\n'))
            {
                string[] parts = line.Trim().Split('|');
                // Lines without exactly four fields, such as blank ones or ones with an extra '|',
                // are skipped; an empty body gives an empty list, not a failure.
                if (parts.Length == 4)
                {
                    items.Add(new NewsItem { title = parts[0], description = parts[1], imageURL = parts[2], clickURL = parts[3] });
                }
            }
            listener.OnNewsRetrieved(items);
        }
    }
}
