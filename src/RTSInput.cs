/*
 * Registers the key bindings once in the static constructor, which runs before the class is first
 * used, and then forwards resets and axis reads to cInput.
 */
using UnityEngine;

// The game's input bindings over cInput.
public class RTSInput
{
    static RTSInput()
    {
        cInput.SetKey("Left", KeyCode.LeftArrow, KeyCode.A);
        cInput.SetKey("Right", KeyCode.RightArrow, KeyCode.D);
        cInput.SetAxis("Horiz", "Left", "Right");
        cInput.SetKey("MenuBack", KeyCode.Escape);
    }

    public static void ResetAllInputs()
    {
        cInput.ResetInputs();
    }

    public static float GetAxis(string name)
    {
        return cInput.GetAxis(name);
    }
}
