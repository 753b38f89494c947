// Stand-in for the cInput plug-in: named buttons and axes mapped to keys, with defaults and reset.
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
    static Dictionary<string, KeyCode[]> mKeys = new Dictionary<string, KeyCode[]>();
    static Dictionary<string, KeyCode[]> mDefaults = new Dictionary<string, KeyCode[]>();
    static Dictionary<string, string[]> mAxes = new Dictionary<string, string[]>();

    public static void SetKey(string action, KeyCode primary, KeyCode secondary = KeyCode.None)
    {
        if (!mDefaults.ContainsKey(action)) mDefaults[action] = new KeyCode[] { primary, secondary };
        mKeys[action] = new KeyCode[] { primary, secondary };
    }

    public static void SetAxis(string axis, string negativeAction, string positiveAction)
    {
        mAxes[axis] = new string[] { negativeAction, positiveAction };
    }

    delegate bool KeyTest(KeyCode key);

    static bool Test(string action, KeyTest test)
    {
        KeyCode[] keys;
        if (action == null || !mKeys.TryGetValue(action, out keys)) return false;
        foreach (KeyCode k in keys)
            if (k != KeyCode.None && test(k)) return true;
        return false;
    }

    public static bool GetKey(string action) { return Test(action, Input.GetKey); }
    public static bool GetButtonDown(string action) { return Test(action, Input.GetKeyDown); }
    public static bool GetButtonUp(string action) { return Test(action, Input.GetKeyUp); }

    public static float GetAxis(string axis)
    {
        string[] a;
        if (!mAxes.TryGetValue(axis, out a)) return 0f;
        // Digital only: pressing both keys gives 0 and one key gives -1 or 1, with none of the
        // sensitivity or gravity smoothing that cInput applies.
        return (GetKey(a[1]) ? 1f : 0f) - (GetKey(a[0]) ? 1f : 0f);
    }

    public static void ResetInputs()
    {
        foreach (KeyValuePair<string, KeyCode[]> d in mDefaults)
            mKeys[d.Key] = (KeyCode[])d.Value.Clone();
        Debug.Log("[cInput] inputs reset to defaults");
    }
}
