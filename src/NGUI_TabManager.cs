/*
 * Links each tab back to this manager in Start so tab clicks reach ActivateTab. ActivateTab puts
 * the chosen tab at frontDepth with its page shown and all others at backDepth with pages hidden.
 * OnEnable activates defaultTabIdx only when its page is inactive, and -1 turns this off.
 */
using UnityEngine;

public class NGUI_TabManager : MonoBehaviour
{
    public NGUI_Tab[] tabs;
    public int backDepth = -1;
    public int frontDepth = 2;
    public int defaultTabIdx = -1;

    public void Start()
    { 
        foreach (NGUI_Tab t in tabs) 
            t.manager = this;
    }

    public void OnEnable()
    {
        if (defaultTabIdx != -1 && tabs[defaultTabIdx].page != null)
        {
            if (!tabs[defaultTabIdx].page.gameObject.activeSelf)
                ActivateTab(tabs[defaultTabIdx]);
        }
    }

    public void ActivateTab(NGUI_Tab aTab)
    {
        foreach (NGUI_Tab t in tabs)
        {
            if (t == aTab)
                t.UpdateState(frontDepth, true);
            else
                t.UpdateState(backDepth, false);
        }
    }
}
