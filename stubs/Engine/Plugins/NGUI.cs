// Stand-in for the NGUI plug-in (Tasharen Entertainment): widget and input state without drawing.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int depth;
    public int width = 100;
    public int height = 100;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    string mValue = "";
    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; if (label) label.text = mValue; }
    }
}

/// <summary>
/// Empty here, unlike NGUI's UIButton, which tints its target and runs its onClick list.
/// </summary>
public class UIButton : MonoBehaviour
{
}

public class UIKeyNavigation : MonoBehaviour
{
    public enum Constraint { None, Vertical, Horizontal, Explicit }
    public Constraint constraint = Constraint.None;
    public GameObject onUp, onDown, onLeft, onRight;
}

public class UIButtonKeys : UIKeyNavigation
{
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { } // a receiver for the OnPress that game over sends

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }
    public class MouseOrTouch { public GameObject current; }

    public static bool disableInput;
    public static ControlScheme currentScheme = ControlScheme.Mouse;
    public static MouseOrTouch controller = new MouseOrTouch();
    public static MouseOrTouch currentTouch;
    static GameObject mSelected;

    public static bool inputHasFocus
    {
        get { return mSelected != null && mSelected.activeInHierarchy && mSelected.GetComponent<UIInput>() != null; }
    }

    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            Notify(old, "OnSelect", false);
            Notify(value, "OnSelect", true);
        }
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
        {
            Debug.Log("[NGUI] " + go.name + " " + funcName + (obj != null ? "(" + obj + ")" : ""));
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellHeight = 200f;

    public void Reposition()
    {
        int i = 0;
        // One column of active children, cellHeight apart (the third at y = -400 by default),
        // ignoring the arrangement, cellWidth and maxPerLine that NGUI's grid uses.
        foreach (Transform t in NGUIMath.ActiveChildren(transform))
            t.localPosition = new Vector3(0f, -(i++) * cellHeight, 0f);
    }
}

public class UITable : MonoBehaviour
{
    public void Reposition()
    {
        float y = 0f;
        foreach (Transform t in NGUIMath.ActiveChildren(transform))
        {
            t.localPosition = new Vector3(0f, y, 0f);
            // One column, with each child below the last by its widgets' height, and none of the
            // columns or padding of NGUI's table.
            y -= NGUIMath.CalculateRelativeWidgetBounds(t, t).size.y;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public Movement movement = Movement.Horizontal;
}

public class UIPanel : MonoBehaviour
{
    public float width, height;   // clip size (0: the screen's)
    public Vector2 clipOffset;    // centre of the clip region in local space; moves against the panel

    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max, bool immediate = false)
    {
        float w = width > 0 ? width : Screen.width, h = height > 0 ? height : Screen.height;
        return new Vector3(Constrain(min.x, max.x, clipOffset.x - w / 2, clipOffset.x + w / 2),
                           Constrain(min.y, max.y, clipOffset.y - h / 2, clipOffset.y + h / 2), 0f);
    }

    static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        float extra = (max - min) - (areaMax - areaMin);
        if (extra > 0) { areaMin -= extra; areaMax += extra; }
        float offset = 0f;
        if (min < areaMin) offset += areaMin - min;
        if (max > areaMax) offset -= max - areaMax;
        return offset;
    }
}

public class SpringPanel : MonoBehaviour
{
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        Transform t = go.transform;
        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset.x -= pos.x - t.localPosition.x;
            panel.clipOffset.y -= pos.y - t.localPosition.y;
        }
        // Jumps to pos at once and ignores strength, unlike NGUI, where the spring eases the panel
        // there over several frames.
        t.localPosition = pos;
        return sp;
    }
}

public static class NGUITools
{
    public static float soundVolume = 1f;

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate<GameObject>(prefab);
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }
}

public static class NGUIMath
{
    internal static List<Transform> ActiveChildren(Transform parent)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
            if (parent.GetChild(i).gameObject.activeSelf) list.Add(parent.GetChild(i));
        return list;
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
        foreach (UIWidget w in widgets)
        {
            // Uses world-space offsets and treats widgets as centred, so rotation, scale and pivot
            // are ignored, unlike NGUI.
            Vector3 p = w.transform.position - relativeTo.position;
            min = new Vector3(Mathf.Min(min.x, p.x - w.width / 2f), Mathf.Min(min.y, p.y - w.height / 2f), Mathf.Min(min.z, p.z));
            max = new Vector3(Mathf.Max(max.x, p.x + w.width / 2f), Mathf.Max(max.y, p.y + w.height / 2f), Mathf.Max(max.z, p.z));
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}

public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }
}
