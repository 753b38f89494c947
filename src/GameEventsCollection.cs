using System;
using System.Collections.Generic;

/// <summary>
/// The events of a world: a root group holding the event tree, and the event types the editor can add.
/// </summary>
[Serializable]
public class GameEventsCollection
{
    public static List<Type> allEventTypes;

    public GameEventGroup rootGroup;

    public static void InitializeEventTypes()
    {
        allEventTypes = new List<Type>();

        foreach (Type t in typeof(GameEventBase).Assembly.GetTypes())
        {
            if (t.IsSubclassOf(typeof(GameEventBase)) && !t.IsAbstract)
                allEventTypes.Add(t);
        }
    }

    public static GameEventsCollection CreateContainerInstance()
    {
        GameEventsCollection c = new GameEventsCollection();
        c.rootGroup = new GameEventGroup();
        return c;
    }
}
