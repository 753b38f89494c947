/*
 * Turns a mapped cInput action, or a keyboard key, into NGUI OnPress and OnClick messages on this
 * object. It responds only while its nearest ancestor NGUIScreen_Base is the topmost screen and no
 * input field has focus. A static frame counter means at most one binding reacts to a press and at
 * most one to a release each frame.
 */
using UnityEngine;

public class NGUI_SpecialKeyBinding : MonoBehaviour
{
    public string actionName = "MenuBack";
    public KeyCode keyboardAction = KeyCode.Escape;
    private NGUIScreen_Base myScreen;

    /// <summary>
    /// The search starts at the parent, not this object, and the result is cached after the first
    /// hit. Without a found screen, Update does nothing.
    /// </summary>
    void OnEnable()
    {
        if (myScreen == null)
        {
            Transform trans = transform.parent;
            while (trans)
            {
                NGUIScreen_Base screen = trans.GetComponent<NGUIScreen_Base>();
                if (screen)
                {
                    myScreen = screen;
                    return;
                }

                trans = trans.parent;
            }
        }
    }

	private static int lastInputFrame = 0;
	
    void Update()
    {
        // An empty actionName turns this binding off.
        if (actionName == "")
            return; //we're not responding to mapped input

        if (UICamera.disableInput)
        {
            return;
        }
		
        if (!myScreen)
        {
            return;
        }
        if (myScreen != NGUIManager.TopMostScreen())
        {
            return; //we're not the topmost screen, quit now
        }

        if (Time.frameCount == lastInputFrame)
        {
            return; //already responded to a key this frame
        }

        if (UICamera.inputHasFocus)
        {
            return;
        }

        // Switches NGUI to the controller scheme and touch so the notifications look like
        // controller input. current is cleared again at the end.
        UICamera.currentTouch = UICamera.controller;
        UICamera.currentScheme = UICamera.ControlScheme.Controller;

		bool hackfix = false;
		
        bool keyIsControllerInput = (cInput.GetButtonDown(actionName));
        bool keyIsKeyboard = Input.GetKeyDown(keyboardAction);
        if (keyIsControllerInput || keyIsKeyboard)
        {
            UICamera.Notify(gameObject, "OnPress", true);
            lastInputFrame = Time.frameCount;
        }
		
        keyIsControllerInput = cInput.GetButtonUp(actionName);
        keyIsKeyboard = Input.GetKeyUp(keyboardAction);
        // A release sends OnPress false and then OnClick, the order a normal button click
        // produces.
        if ((keyIsControllerInput || keyIsKeyboard) || hackfix)
        {
            UICamera.Notify(gameObject, "OnPress", false);
            UICamera.Notify(gameObject, "OnClick", null);
            lastInputFrame = Time.frameCount;
        }

        UICamera.currentTouch.current = null;
    }
}
