// Condition enums of the event editor. Values run 0..n-1 in order: GameEventEditor.DoGUIEnum relies on it.
public enum CompareType { Equals, LessThan, LessThanOrEqualTo, MoreThan, MoreThanOrEqualTo }

public enum CombineType { All, Any }
