/*
 * Keeps every saved value in one in-memory dictionary keyed by name, starting from the fresh
 * defaults. The typed getters convert the stored objects and return a default for missing keys.
 * LoadLocal asks the platform for the saved pairs and applies them over fresh defaults. When the
 * version key is missing or differs, it starts from fresh data and saves that at once. Save first
 * flushes PurchaseInventorySave, then passes a copy of the values to the platform in a coroutine
 * run on GameState. The byte helpers convert between the pairs and XML, and
 * MergeSaveDataDictionary combines two saves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

// The game's saved values by key, written and read through the platform (Platform.DoSaveLocal / DoLoadLocal).
public static class SaveGame
{
    public class SaveKeyValue
    {
        public string Key;
        public object Value;
    }

    public const string SAVE_VERSION_KEY = "SaveVersion";
    public const int SAVE_VERSION = 1;

    public static bool saveVersionWasReset;
    /// <summary>
    /// Starting from the fresh data means reads made before LoadLocal finishes still get the
    /// defaults.
    /// </summary>
    private static Dictionary<string, object> mValues = KeyListToDictionary(GetFreshSaveData());

    public static int GetInt(string key, int def = 0)
    {
        object v;
        // Convert.ToInt32 also accepts the long stat values, but it throws OverflowException when
        // a value is outside the int range.
        return mValues.TryGetValue(key, out v) ? Convert.ToInt32(v) : def;
    }

    public static void SetInt(string key, int v)
    {
        mValues[key] = v;
    }

    public static long GetLong(string key, long def = 0)
    {
        object v;
        return mValues.TryGetValue(key, out v) ? Convert.ToInt64(v) : def;
    }

    public static void SetLong(string key, long v)
    {
        mValues[key] = v;
    }

    public static string GetString(string key)
    {
        object v;
        return mValues.TryGetValue(key, out v) ? Convert.ToString(v) : "";
    }

    public static void SetString(string key, string v)
    {
        mValues[key] = v;
    }

    // The flags are the callers' (cloud, force, silent); this platform saves locally in every case.
    public static void Save(bool cloud = false, bool force = false, bool silent = false)
    {
        PurchaseInventorySave.SaveIfChanged();
        // LocalSaveData returns a copy, so changes made after this call do not alter the write
        // that is pending.
        GameState.Instance().StartCoroutine(Platform.DoSaveLocal(LocalSaveData(), () => { }));
    }

    public static IEnumerator LoadLocal()
    {
        yield return Platform.DoLoadLocal((SaveKeyValue[] keys) =>
        {
            var loaded = KeyListToDictionary(keys);
            object version;
            // A save with no SaveVersion key, or with a version other than 1, counts as a reset.
            saveVersionWasReset = !loaded.TryGetValue(SAVE_VERSION_KEY, out version) || Convert.ToInt32(version) != SAVE_VERSION;
            if (saveVersionWasReset)
            {
                Debug.Log("[SaveGame] save of another version replaced by a fresh save");
                Load(KeyListToDictionary(GetFreshSaveData()));
            }
            else
            {
                Apply(loaded);
            }
        });
    }

    public static Dictionary<string, object> LocalSaveData()
    {
        return new Dictionary<string, object>(mValues);
    }

    public static void Load(Dictionary<string, object> keys)
    {
        Apply(keys);
        // Load saves right after applying, while the normal path in LoadLocal only applies.
        Save();
    }

    // Fresh values first, so every key the code reads back with a cast is present with its exact type.
    private static void Apply(Dictionary<string, object> keys)
    {
        mValues = KeyListToDictionary(GetFreshSaveData());
        foreach (var kvp in keys)
        {
            mValues[kvp.Key] = kvp.Value;
        }
    }

    public static SaveKeyValue[] GetFreshSaveData()
    {
        var keys = new List<SaveKeyValue>();
        keys.Add(new SaveKeyValue { Key = SAVE_VERSION_KEY, Value = SAVE_VERSION });
        foreach (PlayerStatType stat in Enum.GetValues(typeof(PlayerStatType)))
        {
            // Stats start as long 0, the type SetLong and PlayerStats.SaveToDisk store.
            keys.Add(new SaveKeyValue { Key = stat.ToString(), Value = 0L });
        }
        keys.Add(new SaveKeyValue { Key = PlayerStats.STATNAME_LEVEL, Value = 1 });
        keys.Add(new SaveKeyValue { Key = PlayerStats.STATNAME_XP_TO_NEXT_LEVEL, Value = 0 });
        return keys.ToArray();
    }

    public static ICollection<string> ReadOnlySaveKeys
    {
        // The dictionary is built anew on each read, so the property lists exactly the default
        // keys.
        get { return KeyListToDictionary(GetFreshSaveData()).Keys; }
    }

    public static Dictionary<string, object> KeyListToDictionary(SaveKeyValue[] keys)
    {
        var dict = new Dictionary<string, object>();
        foreach (var key in keys)
        {
            dict[key.Key] = key.Value;
        }
        return dict;
    }

    // Every key of either; where both hold numbers the larger wins, otherwise the first's value.
    public static Dictionary<string, object> MergeSaveDataDictionary(Dictionary<string, object> a, Dictionary<string, object> b)
    {
        // Starts from b and lets a overwrite it. With a {X=3, S="p"} and b {X=5, S="q", Y=1}, the
        // result is X=5, S="p", Y=1. Equal numbers keep a's value.
        var merged = new Dictionary<string, object>(b);
        foreach (var kvp in a)
        {
            object other;
            if (b.TryGetValue(kvp.Key, out other) && IsNumber(kvp.Value) && IsNumber(other) && Convert.ToDouble(other) > Convert.ToDouble(kvp.Value))
            {
                continue;
            }
            merged[kvp.Key] = kvp.Value;
        }
        return merged;
    }

    private static bool IsNumber(object v)
    {
        return v is int || v is long || v is float || v is double;
    }

    // The same XML as GooglePlayPlatform.DoSaveLocal keeps in PlayerPrefs.
    public static byte[] ConvertKeysToBytes(Dictionary<string, object> keys)
    {
        var items = new List<SaveKeyValue>();
        foreach (var kvp in keys)
        {
            items.Add(new SaveKeyValue { Key = kvp.Key, Value = kvp.Value });
        }
        var stream = new StringWriter();
        new XmlSerializer(typeof(List<SaveKeyValue>)).Serialize(stream, items);
        return Encoding.UTF8.GetBytes(stream.ToString());
    }

    public static SaveKeyValue[] ParseLoadedBytes(byte[] data)
    {
        // Missing or empty data gives the fresh defaults instead of an error.
        if (data == null || data.Length == 0)
        {
            return GetFreshSaveData();
        }
        using (var reader = new StringReader(Encoding.UTF8.GetString(data)))
        {
            // This reads an array while ConvertKeysToBytes writes a List; XmlSerializer uses the
            // same root element, ArrayOfSaveKeyValue, for both.
            return (SaveKeyValue[])new XmlSerializer(typeof(SaveKeyValue[])).Deserialize(reader);
        }
    }
}
