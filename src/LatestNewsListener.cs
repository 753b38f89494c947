using System.Collections.Generic;
using UnityEngine;

public interface LatestNewsListener
{
    void OnNewsRetrieved(List<NewsItem> newsItems);
    void OnNewsLoadedImage(int newsItemIndex, Texture2D image);
    void OnNewsFailed(string errorCode);
}
