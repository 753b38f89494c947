// The day's three collectibles: each found one is kept in SaveGame under the day's date code.
public class DailyCollectibles
{
    public const int NUM_COLLECTIBLES = 3;
    public const int COMPLETION_REWARD_AMOUNT = 100;

    public static int GetRewardAmount(int index)
    {
        // The reward grows with the index: 25 for index 0, 50 for index 1 and 75 for index 2.
        return 25 * (index + 1);
    }

    static string TodayKey()
    {
        // The key changes with the server date code, so each day starts with no collectibles
        // found.
        return "DailyCollectibles_" + GameState.Instance().GetDateSeed();
    }

    public static bool IsFoundToday(int index)
    {
        // Each index is one bit of the stored int, so finding collectibles 0 and 2 stores 5.
        return (SaveGame.GetInt(TodayKey(), 0) & (1 << index)) != 0;
    }

    public static void SetFoundToday(int index)
    {
        SaveGame.SetInt(TodayKey(), SaveGame.GetInt(TodayKey(), 0) | (1 << index));
    }

    public static int GetCollectibleCountForToday()
    {
        int count = 0;
        for (int i = 0; i < NUM_COLLECTIBLES; i++)
        {
            if (IsFoundToday(i))
            {
                count++;
            }
        }
        return count;
    }
}
