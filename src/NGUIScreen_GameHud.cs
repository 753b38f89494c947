// The in-round HUD screen; game over uses its control mode label.
public class NGUIScreen_GameHud : NGUIScreen_Base
{
    public static void UpdateControlsToggleLabel(UILabel label)
    {
        label.text = VRControls.GetControlModeDesc();
    }
}
