/*
 * Models an editable node in a tree of events, holding child events and conditions and tracking
 * which child is selected for editing. OnGUI walks the public instance fields that subclasses
 * declare. It hands each supported type to the matching GameEventEditor control by ref and writes
 * the edited value back. Selecting a child runs that child's OnGUI_Selected hook.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// An event of the event editor: its child events, the selected child (-1 for none), its conditions,
/// and an IMGUI pane drawing its public fields with GameEventEditor's DoGUI helpers.
/// </summary>
[Serializable]
public class GameEventBase
{
    public List<GameEventBase> children = new List<GameEventBase>();
    public GameEventConditionList conditions = new GameEventConditionList();

    /// <summary>
    /// Not serialized, because the selection is editor-only state.
    /// </summary>
    [NonSerialized]
    int m_SelectedChild = -1;

    public GameEventBase GetSelectedChild()
    {
        return (m_SelectedChild >= 0 && m_SelectedChild < children.Count) ? children[m_SelectedChild] : null;
    }

    public bool SetSelectedChild(int index)
    {
        // Any out-of-range index clears the selection instead of failing.
        if (index < 0 || index >= children.Count)
            index = -1;

        // Returns false when nothing changes, so a child's OnGUI_Selected runs only when the
        // selection really moves.
        if (index == m_SelectedChild)
            return false;

        m_SelectedChild = index;

        if (index >= 0)
            children[index].OnGUI_Selected();

        return true;
    }

    public GameEventBase AddChild(Type eventType)
    {
        // eventType must be a GameEventBase subclass with a public parameterless constructor;
        // otherwise CreateInstance or the cast throws.
        GameEventBase child = (GameEventBase)Activator.CreateInstance(eventType);
        children.Add(child);
        return child;
    }

    public virtual void OnGUI_Selected()
    {
    }

    public virtual void OnGUI()
    {
        GameEventEditor.DrawHeaderTitle(GetType().Name);

        foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Skips the base's own children and conditions fields, leaving only the fields that
            // subclasses declare.
            if (f.DeclaringType == typeof(GameEventBase))
                continue;

            object v = f.GetValue(this);
            Type t = f.FieldType;

            if (t == typeof(float))
            {
                float x = (float)v; GameEventEditor.DoGUIFloat(f.Name, ref x, this); v = x;
            }
            else if (t == typeof(int))
            {
                int x = (int)v; GameEventEditor.DoGUIInt(f.Name, ref x, this); v = x;
            }
            else if (t == typeof(bool))
            {
                bool x = (bool)v; GameEventEditor.DoGUIBool(f.Name, ref x); v = x;
            }
            else if (t == typeof(string))
            {
                string x = (string)v; GameEventEditor.DoGUIString(f.Name, ref x); v = x;
            }
            else if (t == typeof(Vector3Serialized))
            {
                // A null field gets a fresh instance before editing, so the write-back below also
                // fills in nulls.
                Vector3Serialized x = (Vector3Serialized)v ?? new Vector3Serialized(); GameEventEditor.DoGUIVector(f.Name, ref x); v = x;
            }
            else if (t == typeof(ColorSerialized))
            {
                ColorSerialized x = (ColorSerialized)v ?? new ColorSerialized(); GameEventEditor.DoGUIColor(f.Name, ref x); v = x;
            }
            else if (t == typeof(GameObjectLink))
            {
                GameObjectLink x = (GameObjectLink)v ?? new GameObjectLink(); GameEventEditor.DoGUIGameObjectLink(f.Name, ref x); v = x;
            }
            else if (t.IsEnum)
            {
                int x = Convert.ToInt32(v); GameEventEditor.DoGUIEnum(f.Name, ref x, t); v = Enum.ToObject(t, x);
            }
            else
                continue;

            // The write-back is needed because the controls edit a local copy, and a boxed or
            // local value does not alias the field.
            f.SetValue(this, v);
        }
    }
}
