// Stand-in for the Unity engine's player loop: frames of 1/60 s, the message calls (Awake, Start, Update, ...),
// coroutines, activation and destruction. The host program and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class EngineHost
{
    /// <summary>
    /// Every frame advances scaled time by this fixed step times Time.timeScale, however long the
    /// frame took. At timeScale 0, Time.time stands still, so WaitForSeconds never ends.
    /// </summary>
    public const float Step = 1f / 60f;
    public static bool QuitRequested;
    public static int LaunchNotificationId = -1;
    public static string LaunchNotificationTitle;
    public static int LaunchSerial;

    internal static readonly List<GameObject> s_Objects = new();
    internal static readonly List<MonoBehaviour> s_Behaviours = new();
    static readonly List<Coroutine> s_Coroutines = new();
    static readonly List<(Object obj, float due)> s_DestroyQueue = new();
    static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new();
    static List<Action> s_Later = new();

    // Drops every object (no callbacks) and starts over with a data folder.
    public static void Reset(string persistentDataPath)
    {
        foreach (GameObject go in s_Objects)
            foreach (Object o in go.m_Components.Append<Object>(go)) o.m_Destroyed = true;
        s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_Later.Clear();
        Time.frameCount = 0; Time.time = Time.realtimeSinceStartup = 0f;
        Input.s_Held.Clear(); Input.NextFrame(); Input.NextFrame();
        Directory.CreateDirectory(persistentDataPath);
        Application.persistentDataPath = persistentDataPath;
        PlayerPrefs.Load();
        SetReachable(true);
        SetLaunchIntent(-1, null);
        QuitRequested = false;
    }

    public static void Later(Action a) => s_Later.Add(a);
    public static void Run(float seconds) { for (int i = (int)Math.Round(seconds / Step); i > 0; i--) Frame(); }

    /// <summary>
    /// The loop runs Later actions, Start, Update, the coroutines, LateUpdate, OnGUI, end-of-frame
    /// coroutines, then the due destroys. FixedUpdate and a physics step never run here, unlike in
    /// Unity's player loop.
    /// </summary>
    public static void Frame()
    {
        Time.frameCount++;
        Time.deltaTime = Step * Time.timeScale;
        Time.time += Time.deltaTime;
        // realtimeSinceStartup counts frames times Step here, not wall-clock time. Running 60
        // frames adds exactly one second, even when they run in a few milliseconds.
        Time.realtimeSinceStartup += Step;
        Input.NextFrame();
        List<Action> later = s_Later;
        s_Later = new();
        foreach (Action a in later)
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        s_Behaviours.RemoveAll(b => b.m_Destroyed);
        s_Objects.RemoveAll(g => g.m_Destroyed);
        if (Time.frameCount == 1) SetFocus(true); // the player starts focused: OnApplicationPause(false), OnApplicationFocus(true)
        MonoBehaviour[] all = s_Behaviours.ToArray();
        foreach (MonoBehaviour b in all)
            if (b.m_On && !b.m_Started) { b.m_Started = true; Call(b, "Start"); }
        foreach (MonoBehaviour b in all) if (b.m_On && b.m_Started) Call(b, "Update");
        Resume(c => c.m_Wait is not WaitForEndOfFrame && c.m_WaitFrame < Time.frameCount && Ready(c));
        foreach (MonoBehaviour b in all) if (b.m_On && b.m_Started) Call(b, "LateUpdate");
        MonoBehaviour[] gui = all.Where(b => b.m_On && FindMethod(b.GetType(), "OnGUI") is not null).ToArray();
        if (gui.Length > 0) IMGUIHost.Pass(() => { foreach (MonoBehaviour b in gui) if (b.m_On) Call(b, "OnGUI"); });
        Resume(c => c.m_Wait is WaitForEndOfFrame);
        while (s_DestroyQueue.Any(d => d.due <= Time.time))
        {
            var due = s_DestroyQueue.Where(d => d.due <= Time.time).ToArray();
            s_DestroyQueue.RemoveAll(d => d.due <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }
    }

    public static void SetKey(KeyCode key, bool held) { if (held) Input.s_Held.Add(key); else Input.s_Held.Remove(key); }
    public static void SetReachable(bool on) => Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    // Each launch brings a fresh intent (LaunchSerial counts them).
    public static void SetLaunchIntent(int notificationId, string title) { LaunchNotificationId = notificationId; LaunchNotificationTitle = title; LaunchSerial++; }

    // To background: OnApplicationFocus(false) then OnApplicationPause(true) on every behaviour; back: the reverse.
    public static void SetFocus(bool focus)
    {
        foreach (string m in focus ? new[] { "OnApplicationPause", "OnApplicationFocus" } : new[] { "OnApplicationFocus", "OnApplicationPause" })
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.gameObject.activeInHierarchy) Call(b, m, m == "OnApplicationFocus" ? focus : !focus);
    }

    // A method of that name with 0 or 1 parameters, any access, looked up the class chain.
    internal static MethodInfo FindMethod(Type type, string name)
    {
        if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
        for (Type t = type; m is null && t is not null; t = t.BaseType)
            m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
        return s_Methods[(type, name)] = m;
    }

    internal static object[] Args(MethodInfo m, object value)
    {
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length == 0) return null;
        return new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
    }

    // Calls the method if the target has one (an IEnumerator it returns runs as a coroutine); exceptions are logged.
    internal static bool Call(object target, string name, object value = null)
    {
        MethodInfo m = FindMethod(target.GetType(), name);
        if (m is null) return false;
        try
        {
            if (m.Invoke(target, Args(m, value)) is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
        }
        catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        return true;
    }

    internal static int Send(GameObject go, string name, object value) =>
        go.activeInHierarchy ? go.m_Components.ToArray().Count(c => c is MonoBehaviour b && !b.m_Destroyed && Call(b, name, value)) : 0;

    internal static void Refresh(GameObject go)
    {
        foreach (Component c in go.m_Components.ToArray()) if (c is Behaviour b) Apply(b);
        foreach (Transform t in go.transform.m_Children.ToArray()) Refresh(t.gameObject);
    }

    // Awake once the object is active; OnEnable/OnDisable as active-and-enabled changes; coroutines end with the object.
    internal static void Apply(Behaviour b)
    {
        if (!b.m_Awake && !b.m_Destroyed && b.gameObject.activeInHierarchy)
        {
            b.m_Awake = true;
            Call(b, "Awake");
        }
        bool active = b.gameObject.activeInHierarchy, on = active && b.m_Enabled && !b.m_Destroyed;
        if (on != b.m_On)
        {
            b.m_On = on;
            Call(b, on ? "OnEnable" : "OnDisable");
        }
        if (!active) StopCoroutines(b, c => true);
    }

    internal static void QueueDestroy(Object obj, float delay)
    {
        if (obj is not null) s_DestroyQueue.Add((obj, Time.time + delay));
    }

    internal static void DestroyNow(Object o)
    {
        if (o is null || o.m_Destroyed || o is Transform) return;
        if (o is GameObject go)
        {
            foreach (Transform t in go.transform.m_Children.ToArray()) DestroyNow(t.gameObject);
            foreach (Component c in go.m_Components.ToArray()) Kill(c);
            go.transform.m_Parent?.m_Children.Remove(go.transform);
        }
        else if (o is Component c)
        {
            Kill(c);
            c.m_GameObject.m_Components.Remove(c);
        }
        else if (o is ScriptableObject) { Call(o, "OnDisable"); Call(o, "OnDestroy"); }
        o.m_Destroyed = true;
    }

    static void Kill(Component c)
    {
        if (c is Behaviour b)
        {
            if (b.m_On) { b.m_On = false; Call(b, "OnDisable"); }
            StopCoroutines(b, x => true);
            if (b.m_Awake) Call(b, "OnDestroy");
        }
        c.m_Destroyed = true;
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
    {
        if (routine is null) return null;
        if (!owner.gameObject.activeInHierarchy)
        {
            Console.WriteLine("[Coroutine] couldn't be started because the game object '" + owner.name + "' is inactive");
            return null;
        }
        var c = new Coroutine { m_Owner = owner, m_Name = name };
        c.m_Stack.Push(routine);
        s_Coroutines.Add(c);
        Advance(c);
        return c;
    }

    internal static void StopCoroutines(Behaviour owner, Func<Coroutine, bool> match)
    {
        foreach (Coroutine c in s_Coroutines) if (ReferenceEquals(c.m_Owner, owner) && match(c)) c.m_Done = true;
    }

    static void Resume(Func<Coroutine, bool> ready)
    {
        foreach (Coroutine c in s_Coroutines.ToArray()) if (!c.m_Done && ready(c)) Advance(c);
        s_Coroutines.RemoveAll(c => c.m_Done);
    }

    static bool Ready(Coroutine c) => c.m_Wait switch
    {
        WaitForSeconds _ => Time.time >= c.m_Until,
        Coroutine other => other.m_Done,
        AsyncOperation op => op.isDone,
        _ => true,
    };

    // Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once; when it ends, those waiting on it go on.
    static void Advance(Coroutine c)
    {
        while (!c.m_Done)
        {
            IEnumerator e = c.m_Stack.Peek();
            bool more;
            try { more = e.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); c.m_Done = true; return; }
            if (c.m_Done) return;
            if (!more)
            {
                c.m_Stack.Pop();
                if (c.m_Stack.Count > 0) continue;
                c.m_Done = true;
                foreach (Coroutine p in s_Coroutines.ToArray()) if (!p.m_Done && p.m_Wait == c) Advance(p);
                return;
            }
            c.m_Wait = e.Current;
            if (c.m_Wait is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
            c.m_WaitFrame = Time.frameCount;
            if (c.m_Wait is WaitForSeconds w) c.m_Until = Time.time + w.m_Seconds;
            return;
        }
    }
}
