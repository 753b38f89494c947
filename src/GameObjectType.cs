// What a GameObjectLink points at; EventSource first (the link's default), values 0..n-1 for DoGUIEnum.
public enum GameObjectType { EventSource, NamedObject, Player }
