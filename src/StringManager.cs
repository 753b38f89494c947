/*
 * Reads the text asset on the first GetString call and caches it. Each line splits at its first
 * '=' and both sides are trimmed; lines with no '=' or a leading '=' are skipped, and a later
 * duplicate key wins. A key with no entry returns the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

// The game's texts, read from Resources/strings.txt ("key=value" lines).
public static class StringManager
{
    private static Dictionary<string, string> mStrings;

    public static string GetString(string key, bool b = false)
    {
        if (mStrings == null)
        {
            mStrings = new Dictionary<string, string>();
            TextAsset asset = Resources.Load("strings") as TextAsset;
            foreach (string line in asset.text.Split('\n'))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                {
                    mStrings[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
            }
        }
        string value;
        return mStrings.TryGetValue(key, out value) ? value : key;
    }
}
