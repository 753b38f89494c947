// Stand-in for the Unity engine's GameObject: components, activation, messages, finding by name or path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> m_Components = new();
    internal bool m_ActiveSelf = true;
    public int layer { get; set; }
    /// <summary>
    /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is not
    /// defined in the project's tag list.
    /// </summary>
    public string tag { get; set; } = "Untagged";

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        EngineHost.s_Objects.Add(this);
        AddComponentSilently(typeof(Transform));
        foreach (Type t in components) AddComponent(t);
    }

    public Transform transform => (Transform)m_Components[0];
    public GameObject gameObject => this;
    public bool activeSelf => m_ActiveSelf;
    public bool activeInHierarchy => m_ActiveSelf && (transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (m_ActiveSelf == value) return;
        m_ActiveSelf = value;
        EngineHost.Refresh(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    /// <summary>
    /// A second Transform is added here without complaint, unlike Unity, which refuses to add one
    /// because each GameObject has exactly one.
    /// </summary>
    public Component AddComponent(Type componentType)
    {
        Component c = AddComponentSilently(componentType);
        if (c is Behaviour b) EngineHost.Apply(b);
        return c;
    }

    internal Component AddComponentSilently(Type type)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c.m_GameObject = this;
        m_Components.Add(c);
        if (c is MonoBehaviour mb) EngineHost.s_Behaviours.Add(mb);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        Collect(list, includeInactive);
        return list.ToArray();
    }
    void Collect<T>(List<T> list, bool all)
    {
        if (!all && !activeInHierarchy) return;
        list.AddRange(m_Components.OfType<T>());
        foreach (Transform c in transform.m_Children) c.gameObject.Collect(list, all);
    }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        if (EngineHost.Send(this, methodName, value) == 0) NoReceiver(methodName, options);
    }
    public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
    public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        int n = 0;
        foreach (Transform t in transform.Family()) n += EngineHost.Send(t.gameObject, methodName, value);
        if (n == 0) NoReceiver(methodName, options);
    }
    void NoReceiver(string methodName, SendMessageOptions options)
    {
        if (options == SendMessageOptions.RequireReceiver && activeInHierarchy)
            Console.WriteLine("[SendMessage] " + methodName + " has no receiver on " + name);
    }

    // First active object with this name, or at this path ("a/b/c"; a leading '/' means a root object).
    public static GameObject Find(string name)
    {
        string[] parts = name.Trim('/').Split('/');
        foreach (GameObject go in EngineHost.s_Objects)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) continue;
            Transform t = go.transform;
            int i = parts.Length - 1;
            for (; i >= 0 && t is not null && t.name == parts[i]; i--) t = t.m_Parent;
            if (i < 0 && (!name.StartsWith("/") || t is null)) return go;
        }
        return null;
    }
}
