/*
 * Tests one named game variable against numberValue: Evaluate fetches the variable from GameState
 * and applies the selected comparison, falling through to false when no case matches.
 */
using System;

[Serializable]
public class GameEventCondition
{
    public string variableName = "";
    public CompareType compareType = CompareType.MoreThan;
    public float numberValue;
    
    public bool Evaluate() //assumes variables are floats
    {
        object val = GameState.Instance().GetGameVar(variableName);
        // A null or a boxed int such as 3 fails this check and also yields false, with no
        // conversion.
        if (val is float)
        {
            float v = (float)val;
            switch (compareType)
            {
                case CompareType.Equals:
                    return v == numberValue;

                case CompareType.LessThan:
                    return v < numberValue;

                case CompareType.LessThanOrEqualTo:
                    return v <= numberValue;

                case CompareType.MoreThan:
                    return v > numberValue;

                case CompareType.MoreThanOrEqualTo:
                    return v >= numberValue;
            }
        }
        return false;
    }
}
