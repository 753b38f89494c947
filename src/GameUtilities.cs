/*
 * Static helpers for the daily reset clock, world file names, world unlock checks and integer
 * wrapping.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters;
using UnityEngine;

public class GameUtilities : MonoBehaviour
{
	/// <summary>
	/// Uses a clock shifted six hours behind UTC, so each day starts at 06:00 UTC. At 03:00 UTC the
	/// shifted time is 21:00 of the previous day, timeRemaining is 3 h and resetDateTime is shifted
	/// midnight. resetDateTime is in shifted time, not UTC. dateCode counts whole shifted days
	/// since 1970-01-01.
	/// </summary>
	public static void CalculateGenericDateInfo(out int dateCode, out TimeSpan timeRemaining, out DateTime globalDateTime, out DateTime resetDateTime)
	{
		globalDateTime = DateTime.UtcNow.AddHours(-6);
		dateCode = (globalDateTime - new DateTime(1970, 1, 1, 0, 0, 0)).Days;
		timeRemaining = (globalDateTime.Date + (new TimeSpan(1, 0, 0, 0, 0))) - (globalDateTime);
		resetDateTime = (globalDateTime + timeRemaining);
	}

	public static void SaveDefaultTexture(string filePath)
    {
	}

	/// <summary>
	/// Rejects null or empty names, names containing '.', '\\' or '/', and names whose ".xml" file
	/// already exists in the user world folder. On success, error is set to "".
	/// </summary>
	public static bool ValidateFileName(string filename, out string error)
	{
		if (filename == null || filename == "")
		{
			error = "Must choose a file name.";
			return false;
		}

		if (filename.IndexOfAny(new char[] { '.', '\\', '/' }) != -1)
		{
			error = "Invalid Characters!";
			return false;
		}

		string actualFileName = filename + ".xml";
		if (File.Exists(Path.Combine(GameState.USER_DEFAULT_WORLD_DIR, actualFileName)))
		{
			error = "a file with that name already exists. Please pick another name:";
			return false;
		}

		error = "";
		return true;
	}

	/// <summary>
	/// Returns true when there is no GameState, when the world is not built in, or when
	/// requiredItemID is 0. Otherwise the stats logic decides.
	/// </summary>
	public static bool WorldIsUnlocked(WorldInfo world)
    {
		GameState gameState = GameState.Instance();
		if (!gameState)
			return true;

		if (!world.IsBuiltInWorld())
			return true;

		return world.requiredItemID == 0 || gameState.mStatsLogic.IsItemUnlocked(gameState.mStats, world.requiredItemID);
	}

	/// <summary>
	/// Folds number into the inclusive range. With bounds 1..3 and number -1: range 3, number
	/// becomes -1 + 3*((2/3)+1) = 2, result 1 + 1%3 = 2. With number 5 the result is 1 + 4%3 = 2.
	/// </summary>
	public static int Wrap(int number, int lowerBound, int upperBound)
	{
        int rangeSize = upperBound - lowerBound + 1; //clamp number correctly for the universe
        if (number < lowerBound) //if its below the lowerbound add the total number of options
            number += rangeSize * ((lowerBound - number) / rangeSize + 1);
		return lowerBound + (number - lowerBound) % rangeSize; //if it goes out of range bring it to the opposite end 
	}

	public static double Max(double a, double b)
	{
		return (a > b) ? a : b;
	}
}
