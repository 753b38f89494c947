/// <summary>
/// Three login states; LoggedOut is the default value 0, and WaitingResponse lies between the other
/// two.
/// </summary>
public enum LoginState { LoggedOut, WaitingResponse, LoggedIn }
