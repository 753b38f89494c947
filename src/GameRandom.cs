// The world's random numbers; seeded with the day's code at each round so the day's world is the same for everyone.
public class GameRandom
{
    static System.Random mRandom = new System.Random();

    public static void Seed(int seed)
    {
        mRandom = new System.Random(seed);
    }

    public static float Range(float min, float max)
    {
        return min + (float)mRandom.NextDouble() * (max - min);
    }
}
