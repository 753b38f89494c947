/// <summary>
/// Dialog callbacks take no arguments, and DialogType names the dialog's button sets.
/// </summary>
public delegate void GenericDialogMessage();

public enum DialogType { OK, OK_CANCEL, YES_NO, YES_NO_CANCEL, YES_VIEW_CANCEL, CANCEL, NO_BUTTONS }
