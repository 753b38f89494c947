using System;
using UnityEngine;

/// <summary>
/// An event holding other events: its pane lists the children as buttons (a click selects one) and
/// an "Add Event" button opening the editor's type picker for this group.
/// </summary>
[Serializable]
public class GameEventGroup : GameEventBase
{
    public override void OnGUI()
    {
        base.OnGUI();

        for (int i = 0; i < children.Count; ++i)
        {
            if (GUILayout.Button(children[i].ToString()))
                SetSelectedChild(i);
        }

        if (GUILayout.Button("Add Event"))
            GameEventEditor.ShowEventTypePicker(this);
    }
}
