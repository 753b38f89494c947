/*
 * Shows one reusable modal dialog. DoDialog sets the title and message, picks which of the OK,
 * Cancel and No buttons show from the DialogType, relabels them, links them for key navigation and
 * stores the callbacks; DoDialogWithInput builds on it and swaps the message for a text box
 * checked by a validator. OnEnable wires the buttons to the click handlers, which hide the dialog
 * and then run the stored callback. Each call replaces the previous callbacks, so only the latest
 * dialog's callbacks can fire.
 */
using UnityEngine;

/* There is a prefab that is an instance of a Generic Dialog.
 * It is permanently alive, but it defaults to not active.
 * Scripts can retrieve the Dialog, then call the DoDialog() method.
 */
public delegate string StringDialogMessageValidate(string s);


#region Components
public class NGUIScreen_GenericDialog : NGUIScreen_Base
{
    // Labels for the dialog
    public UILabel title;
    public UILabel msg;
    public UIInput inputBox;
    public UILabel inputPrompt;

    // Buttons for the dialog
    public GameObject okButton;
    public GameObject cancelButton;
    public GameObject noButton;

    // Button Grid
    public UIGrid buttonGrid;

    // Delegate responsible for input validation if active.
    private StringDialogMessageValidate onOKInputMessage;

    // These are message delegates.
    private GenericDialogMessage onOKMessage;
    private GenericDialogMessage onCancelMessage;
    private GenericDialogMessage onNoMessage;

    // This is the selection that was set when this dialog was displayed. 
    // The dialog will return focus to the control/button after it is dismissed.
    private GameObject previousSelection;

    public void DoDialog(string title, string message, DialogType type, GenericDialogMessage onOK, GenericDialogMessage onCancel, GenericDialogMessage onNo)
    {
        Debug.Log("dialog title: " + title + " message: " + message);
		// Turning an open dialog off first means the SetActive(true) below runs OnDisable and then
		// OnEnable again, even when one dialog replaces another.
		if (gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
		}
        this.title.text = title;
        this.msg.text = message;

        // Example: OK shows only OK, OK_CANCEL shows OK and Cancel, CANCEL shows only Cancel,
        // YES_VIEW_CANCEL shows all three, and NO_BUTTONS shows none.
        bool okShown = !(type == DialogType.NO_BUTTONS || type == DialogType.CANCEL);
		bool cancelShown = (type == DialogType.OK_CANCEL || type == DialogType.YES_NO_CANCEL || type == DialogType.YES_VIEW_CANCEL || type == DialogType.CANCEL);
                               
        bool noShown = (type == DialogType.YES_NO || type == DialogType.YES_NO_CANCEL || type == DialogType.YES_VIEW_CANCEL);

        okButton.SetActive(okShown);
        cancelButton.SetActive(cancelShown);
        noButton.SetActive(noShown);

        gameObject.SetActive(true);
		
		if ( type == DialogType.YES_NO ||
			 type == DialogType.YES_NO_CANCEL ||
		     type == DialogType.YES_VIEW_CANCEL)
		{
			// The yes/no types reuse the OK button as YES and chain arrow-key navigation as YES,
			// NO, Cancel, even when Cancel is hidden, as in YES_NO.
			okButton.GetComponentInChildren<UILabel>().text = "YES";
			
            okButton.GetComponent<UIKeyNavigation>().onRight = noButton;
            noButton.GetComponent<UIKeyNavigation>().onLeft = okButton;
            noButton.GetComponent<UIKeyNavigation>().onRight = cancelButton;
            cancelButton.GetComponent<UIKeyNavigation>().onLeft = noButton;
		}
		else
		{
			if (okButton.activeSelf)
            {
                okButton.GetComponentInChildren<UILabel>().text = "OK";
                okButton.GetComponent<UIKeyNavigation>().onRight = cancelButton;
            }
			if (cancelButton.activeSelf)
            {
                cancelButton.GetComponent<UIKeyNavigation>().onLeft = okButton;
            }
		}

		if (noButton.activeSelf)
		{
			if (type == DialogType.YES_VIEW_CANCEL)
			{
				// YES_VIEW_CANCEL reuses the No button as VIEW TERMS, so onNo is the callback for
				// that choice.
				noButton.GetComponentInChildren<UILabel>().text = "VIEW TERMS";
			}
			else
			{
				noButton.GetComponentInChildren<UILabel>().text = "NO";
			}
		}
		
		inputBox.gameObject.SetActive(false);
		inputPrompt.gameObject.SetActive(false);
		msg.gameObject.SetActive(true);
		
        // A null validator sends onClickOK down the plain callback path, and it lets a running
        // validator see that it opened a new dialog.
        this.onOKInputMessage = null;
        this.onOKMessage = onOK;
        this.onCancelMessage = onCancel;
        this.onNoMessage = onNo;

        buttonGrid.Reposition();
    }

    public void DoDialogWithInput(string title, string message, bool showOK, bool showCancel, StringDialogMessageValidate onOK, GenericDialogMessage onCancel)
	{
		// Example: showOK true and showCancel false gives OK; both false gives NO_BUTTONS.
		DialogType type = showOK ? (showCancel ? DialogType.OK_CANCEL : DialogType.OK) : (showCancel ? DialogType.CANCEL : DialogType.NO_BUTTONS); 
		// onOK is null because the validator handles OK, and it must be set after this call
		// because DoDialog clears it.
		DoDialog(title, message, type, null, onCancel, null);
		inputBox.gameObject.SetActive(true);
		inputPrompt.gameObject.SetActive(true);
		msg.gameObject.SetActive(false);
		inputPrompt.text = message;
		this.onOKInputMessage = onOK;
	}

    public override void OnEnable()
    {
        base.OnEnable();

        UIEventListener.Get(okButton).onClick = this.onClickOK;
        UIEventListener.Get(cancelButton).onClick = this.onClickCancel;
        UIEventListener.Get(noButton).onClick = this.onClickNo;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        OnScreenExit();
    }

    void onClickOK(GameObject obj)
    {
        if (onOKInputMessage != null)
        {
            // The copy shows after the call whether the validator opened another dialog, which
            // replaces or clears onOKInputMessage; in that case the new dialog is left untouched.
            StringDialogMessageValidate validator = onOKInputMessage;
            string resultMessage = this.onOKInputMessage(inputBox.value);
            if (validator == this.onOKInputMessage)
            {
                // An empty result accepts the input and closes the dialog; any other string stays
                // on screen as the error. No onOK callback runs here, so the validator must act on
                // the input itself.
                if (resultMessage == "")
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    // Update the input prompt with the invalid input message.
                    inputPrompt.text = resultMessage;
                }
            }
        }
        else
        {
            // Hiding before the callback keeps a dialog that the callback opens on this same
            // object from being closed right after.
            this.gameObject.SetActive(false);
            if (onOKMessage != null)
            {
                onOKMessage();
            }
        }
    }

    void onClickCancel(GameObject obj)
    {
        this.gameObject.SetActive(false);
        if (onCancelMessage != null)
        {
            onCancelMessage();
        }
    }

    void onClickNo(GameObject obj)
    {
        this.gameObject.SetActive(false);
        if (onNoMessage != null)
        {
            onNoMessage();
        }
    }

    /// <summary>
    /// Focus goes to OK, else Cancel; a lone No button is never chosen, and NO_BUTTONS dialogs
    /// return null.
    /// </summary>
    public override GameObject GetDefaultSelectedButton()
    {
        if (okButton.activeSelf)
        {
            return okButton;
        }
        else if (cancelButton.activeSelf)
        {
            return cancelButton;
        }
        return null;
    }
}
#endregion
