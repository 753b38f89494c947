// Stand-in for the Unity engine's Transform: a parent/child tree; world = parent's world applied to the local position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform m_Parent;
    internal readonly List<Transform> m_Children = new();
    Vector3 m_Pos, m_Scale = Vector3.one;
    Quaternion m_Rot = Quaternion.identity;

    public Vector3 localPosition { get => m_Pos; set => m_Pos = value; }
    public Quaternion localRotation { get => m_Rot; set => m_Rot = value; }
    public Vector3 localScale { get => m_Scale; set => m_Scale = value; }
    public Vector3 position
    {
        get => m_Parent is null ? m_Pos : m_Parent.TransformPoint(m_Pos);
        set => m_Pos = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => m_Parent is null ? m_Rot : m_Parent.rotation * m_Rot;
        set => m_Rot = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }
    /// <summary>
    /// World scale here is the per-axis product of the local scales up the parent chain, so under a
    /// rotated parent with unequal axes it can differ from Unity, whose lossyScale is read from the
    /// full world matrix.
    /// </summary>
    public Vector3 lossyScale => m_Parent is null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale);
    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
    public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
    static Vector3 Divide(Vector3 a, Vector3 b) => new(b.x != 0 ? a.x / b.x : 0, b.y != 0 ? a.y / b.y : 0, b.z != 0 ? a.z / b.z : 0);

    public Transform parent { get => m_Parent; set => SetParent(value, true); }
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, m_Parent) || (p is not null && p.IsChildOf(this))) return;
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        m_Parent?.m_Children.Remove(this);
        m_Parent = p;
        p?.m_Children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            m_Scale = p is null ? scale : Divide(scale, p.lossyScale);
        }
        EngineHost.Refresh(gameObject);
    }

    public int childCount => m_Children.Count;
    public Transform GetChild(int index) => m_Children[index];
    public bool IsChildOf(Transform t) => ReferenceEquals(this, t) || (m_Parent is not null && m_Parent.IsChildOf(t));
    public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

    // The child at a path of names ("a/b"), inactive ones included.
    public Transform Find(string path)
    {
        Transform t = this;
        foreach (string n in path.Split('/'))
            if ((t = t.m_Children.Find(c => c.name == n)) is null) return null;
        return t;
    }

    internal List<Transform> Family()
    {
        var list = new List<Transform> { this };
        for (int i = 0; i < list.Count; i++) list.AddRange(list[i].m_Children);
        return list;
    }
}
