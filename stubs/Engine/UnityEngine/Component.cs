// Stand-in for the Unity engine's Component and Behaviour (enabled calls OnEnable/OnDisable).
using System;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_GameObject;
    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject.transform;
    public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
    public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_GameObject.SendMessage(methodName, value, options);
    public void BroadcastMessage(string methodName, SendMessageOptions options) => m_GameObject.BroadcastMessage(methodName, options);
}

public class Behaviour : Component
{
    internal bool m_Enabled = true, m_Awake, m_On, m_Started;
    public bool enabled
    {
        get => m_Enabled;
        set { if (m_Enabled == value) return; m_Enabled = value; EngineHost.Apply(this); }
    }
}
