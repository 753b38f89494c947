// Answers of Platform.GetServerInfo.
public delegate void OnServerInfoFetched(CurrentServerInfo info);
/// <summary>
/// Platform.GetServerInfo passes it to the platform along with the success delegate.
/// </summary>
public delegate void OnServerInfoFailedDelegate(string reason);
