/*
 * Keeps the chosen VR control mode in a static field, restores it from and saves it to SaveGame
 * under the same key, and gives a display name for it.
 */
using UnityEngine;

public class VRControls : MonoBehaviour 
{
    public enum VRControlMode
    {
        Default,
        HeadTilt,
        HeadLook
    }

    static VRControlMode currentControlMode;

    static float HEAD_TILT_MAX_DEG = 10.0f;
    static float HEAD_TURN_MAX_DEG = 15.0f;

    public static bool GetVRSteering(out float steering)
    {
        steering = 0.0f;
        return false;
    }

    public static void LoadControlMode()
    {
        // The stored int is cast without a range check; the default argument 0 maps to Default.
        currentControlMode = (VRControlMode)SaveGame.GetInt("VRControlMode", 0);
    }

    public static void ToggleControls()
    {
        // Cycles Default, HeadTilt, HeadLook, then wraps back to Default.
        currentControlMode = currentControlMode + 1;
        if(currentControlMode > VRControlMode.HeadLook)
        {
            currentControlMode = VRControlMode.Default;
        }

        SaveGame.SetInt("VRControlMode", (int)currentControlMode);
    }

    public static string GetControlModeDesc()
    {
        switch(currentControlMode)
        {
            case VRControlMode.Default:
                return "Default";
            case VRControlMode.HeadLook:
                return "Head look";
            case VRControlMode.HeadTilt:
                return "Head tilt";
    	}

        // Reached only for a mode outside the three named values, for example one loaded from a
        // bad save.
        return "";
    }
}
