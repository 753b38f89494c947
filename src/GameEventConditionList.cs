/*
 * Combines conditions into one result: Any starts false and returns true at the first passing
 * condition, while All starts true and returns false at the first failing one.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameEventConditionList
{
    public CombineType combineType;
    public List<GameEventCondition> conditions = new List<GameEventCondition>();

    public bool EvaluateConditions()
    {
        // An empty list therefore gives false for Any and true for All.
        bool b = (combineType == CombineType.Any) ? false : true;

        for (int i = 0; i < conditions.Count; ++i)
        {
            bool r = conditions[i].Evaluate();

            if (r && combineType == CombineType.Any)
            {
                b = true;
                break;
            }
            else
                if (!r && combineType == CombineType.All)
                {
                    b = false;
                    break;
                }
            
        }
        return b;
    }

}
