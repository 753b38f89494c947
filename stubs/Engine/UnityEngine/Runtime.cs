// Stand-in for the Unity engine's runtime services: Time, Input, KeyCode, Application, PlayerPrefs, Debug, Screen,
// SystemInfo, RenderSettings, Camera, RangeAttribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine;

public static class Time
{
    public static float deltaTime { get; internal set; } = EngineHost.Step;
    public static float time { get; internal set; }
    public static float realtimeSinceStartup { get; internal set; }
    public static int frameCount { get; internal set; }
    public static float timeScale { get; set; } = 1f;
}

// Keys and the mouse as the host sets them (EngineHost.SetKey); Down/Up hold for one frame.
public static class Input
{
    internal static readonly HashSet<KeyCode> s_Held = new();
    static HashSet<KeyCode> s_Prev = new(), s_Down = new(), s_Up = new();
    internal static void NextFrame()
    {
        s_Down = new(s_Held.Except(s_Prev));
        s_Up = new(s_Prev.Except(s_Held));
        s_Prev = new(s_Held);
    }
    public static Vector3 mousePosition { get; internal set; }
    public static bool backButtonLeavesApp { get; set; }
    public static bool anyKeyDown => s_Down.Count > 0;
    public static bool GetKey(KeyCode key) => s_Held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
    public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    /// <summary>
    /// Always empty in this stub, unlike Unity, which lists the names of connected joysticks.
    /// </summary>
    public static string[] GetJoystickNames() => new string[0];
}

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    Mouse0 = 323, Mouse1, Mouse2,
    JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
    JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
    JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
}

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public static class Application
{
    public static string version => "1.4";
    public static string identifier => "com.example.arcade";
    public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "arcade-standin");
    public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static bool isEditor => false;
    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Only prints the address, unlike Unity, which opens it with the system's default handler.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("[Application] OpenURL " + url);
    public static void Quit()
    {
        Console.WriteLine("[Application] Quit");
        EngineHost.QuitRequested = true;
    }
}

// Kept in PlayerPrefs.json under persistentDataPath, written at each change.
public static class PlayerPrefs
{
    static Dictionary<string, string> s_Values = new();
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    internal static void Load() => s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new();
    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
    }
    /// <summary>
    /// Each Set and DeleteKey rewrites the file at once, unlike Unity, which writes to disk on Save
    /// or at quit.
    /// </summary>
    static void Set(string key, string value) { s_Values[key] = value; Save(); }
    static string Get(string key, char kind) => s_Values.TryGetValue(key, out string v) && v[0] == kind ? v.Substring(1) : null;
    public static bool HasKey(string key) => s_Values.ContainsKey(key);
    public static void SetString(string key, string value) => Set(key, "s" + value);
    public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
    public static void DeleteKey(string key) { s_Values.Remove(key); Save(); }
}

// Prints one line per message to standard output.
public static class Debug
{
    public static bool isDebugBuild => false;
    static void Write(string prefix, object message) => Console.WriteLine(prefix + (message?.ToString() ?? "Null").Replace("\r", "").Replace('\n', ' '));
    public static void Log(object message) => Write("", message);
    public static void LogWarning(object message) => Write("[Warning] ", message);
    public static void LogError(object message) => Write("[Error] ", message);
    public static void LogException(Exception e)
    {
        Write("[Exception] ", e.GetType().Name + ": " + e.Message);
        Console.Error.WriteLine(e);
    }
}

public static class Screen
{
    public static int width => 1280;
    public static int height => 720;
}

public static class SystemInfo
{
    // A random id kept in the data folder, so it is stable per folder.
    public static string deviceUniqueIdentifier
    {
        get
        {
            string file = Path.Combine(Application.persistentDataPath, "device-id");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            }
            return File.ReadAllText(file);
        }
    }
}

public static class RenderSettings
{
    public static bool fog { get; set; }
}

/// <summary>
/// main falls back to any enabled camera when none is tagged "MainCamera", unlike Unity, which
/// returns null then.
/// </summary>
public class Camera : Behaviour
{
    // The first active camera tagged "MainCamera", else the first active camera.
    public static Camera main => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.tag == "MainCamera" ? 0 : 1).FirstOrDefault();
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute
{
    /// <summary>
    /// The bounds are dropped here, unlike Unity, whose RangeAttribute keeps them in public min and
    /// max fields.
    /// </summary>
    public RangeAttribute(float min, float max) { }
}
