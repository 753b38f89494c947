// What one round gathered; the game over screen reads it.
public class RoundStats
{
    public int trisCollected; // every tri the round added (pickups and the end-of-round rewards)
    public bool[] foundCollectibles = new bool[DailyCollectibles.NUM_COLLECTIBLES];
    public int levelUpTriRewardTotal;
    public float m_MeasuredFramerate = 60f;
    public bool enteredPortal;
}
