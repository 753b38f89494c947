using UnityEngine;

/// <summary>
/// The level editor's helpers the event editor calls. The editor is off in this build
/// (GameState.editor stays null outside it).
/// </summary>
public class WorldEditor : MonoBehaviour
{
    public static Rect GetEditorWindowRect()
    {
        return new Rect(0, 0, Screen.width, Screen.height);
    }

    public bool DrawPickerIcon(Texture texture, string id, string title, bool b)
    {
        return GUILayout.Button(title + ": " + id);
    }

    public void DoMaterialPick(Component callbackObj, string message, MaterialRef current)
    {
        if (callbackObj)
            callbackObj.SendMessage(message, current);
    }
}
