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
        // The pick is the library material after the current one (the current one when the library has none).
        MaterialRefSerialized[] all = GameState.Instance().mAssetLibrary.mMaterials;
        MaterialRef pick = current;

        if (all.Length > 0)
        {
            int i = System.Array.FindIndex(all, m => m.id == current.id);
            pick = new MaterialRef();
            pick.id = all[(i + 1) % all.Length].id;
        }

        if (callbackObj)
            callbackObj.SendMessage(message, pick);
    }
}
