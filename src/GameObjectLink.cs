/*
 * Identifies a game object by GameObjectType plus a name, which the editor only edits for
 * NamedObject; both are serialized as XML attributes.
 */
using System;

[Serializable]
public class GameObjectLink
{
    [System.Xml.Serialization.XmlAttribute("type")]
    public GameObjectType type = GameObjectType.EventSource;
    [System.Xml.Serialization.XmlAttribute("optionalObjectName"), System.ComponentModel.DefaultValue("")]
    public string optionalObjectName = "";

    public GameObjectLink(GameObjectType Type, string Name)
    {
        type = Type; optionalObjectName = Name;
    }
    /// <summary>
    /// XmlSerializer needs this parameterless constructor.
    /// </summary>
    public GameObjectLink()
    {

    }
}
