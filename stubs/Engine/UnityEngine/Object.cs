// Stand-in for the Unity engine's Object: names, ids, destruction (a destroyed object equals null), cloning, finding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    static int s_NextId;
    readonly int m_Id = ++s_NextId;
    internal bool m_Destroyed;
    string m_Name = "";

    public virtual string name { get => m_Name; set => m_Name = value; }
    public HideFlags hideFlags { get; set; }

    public static void Destroy(Object obj, float t = 0f) => EngineHost.QueueDestroy(obj, t);
    public static void DontDestroyOnLoad(Object target) { } // one scene: nothing is unloaded

    public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, (position, rotation));

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        var all = EngineHost.s_Objects.Where(g => !g.m_Destroyed && g.activeInHierarchy);
        return (typeof(T) == typeof(GameObject) ? all : (IEnumerable<Object>)all.SelectMany(g => g.m_Components)).OfType<T>().ToArray();
    }

    static Object Clone(Object original, (Vector3, Quaternion)? pose)
    {
        GameObject src = original as GameObject ?? ((Component)original).gameObject;
        var map = new Dictionary<Object, Object>();
        GameObject copy = CloneTree(src, map, null);
        copy.name = src.name + "(Clone)";
        if (pose.HasValue) { copy.transform.position = pose.Value.Item1; copy.transform.rotation = pose.Value.Item2; }
        foreach (var pair in map)
            if (pair.Key is Component c && c is not Transform) CopyFields(c, (Component)pair.Value, map);
        EngineHost.Refresh(copy);
        return map[original];
    }

    static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, Transform parent)
    {
        var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
        go.m_ActiveSelf = false; // wakes once the whole tree is copied
        map[src] = go;
        Transform s = src.transform, t = go.transform;
        map[s] = t;
        t.SetParent(parent, false);
        t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
        foreach (Component c in src.m_Components.Skip(1))
            map[c] = go.AddComponentSilently(c.GetType());
        foreach (Transform child in s.m_Children.ToArray()) CloneTree(child.gameObject, map, t);
        go.m_ActiveSelf = src.m_ActiveSelf;
        return go;
    }

    static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
    {
        if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
        // Every declared instance field, private ones included, is copied down to the first engine
        // base class, unlike Unity's Instantiate, which carries over only serialized fields.
        for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(to, Remap(f.GetValue(from), map));
    }

    static object Remap(object v, Dictionary<Object, Object> map)
    {
        if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
        if (v is Array a)
        {
            var n = (Array)a.Clone();
            if (!a.GetType().GetElementType().IsValueType)
                for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
            return n;
        }
        if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
        {
            var n = (IList)Activator.CreateInstance(v.GetType());
            foreach (object e in l) n.Add(Remap(e, map));
            return n;
        }
        return v;
    }

    static bool IsNull(Object o) => o is null || o.m_Destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is Object o ? this == o : other is null && m_Destroyed;
    public override int GetHashCode() => m_Id;
    public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
}

[Flags]
public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
