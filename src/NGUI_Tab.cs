/*
 * Moves the widgets under this tab to a given depth and shows or hides its page. OnEnable records
 * the lowest widget depth, capped at 100. UpdateState shifts every widget by the difference, so
 * widgets at 5 and 7 moved to depth 2 end at 2 and 4.
 */
using System;
using UnityEngine;

public class NGUI_Tab : MonoBehaviour
{
    [NonSerialized]
    public NGUI_TabManager manager;
    public GameObject page;
    int currentDepth;

    public void OnEnable()
    {
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        currentDepth = 100;
        foreach (UIWidget w in widgets)
            currentDepth = Mathf.Min(w.depth, currentDepth);
    }

    public void UpdateState(int depth, bool visible)
    {
        int delta = depth - currentDepth;
        currentDepth = depth;

        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        foreach (UIWidget w in widgets)
            w.depth += delta;


        if (page)
            page.SetActive(visible);
    }

    void OnClick()
    {
        if (manager) manager.ActivateTab(this);
    }
}
