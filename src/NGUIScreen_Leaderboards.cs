using System;

// The leaderboards screen; game over shows its countdown to the daily reset.
public class NGUIScreen_Leaderboards : NGUIScreen_Base
{
    // The time left until GameState.m_GlobalResetTime as "hh:mm:ss"; false once it is due or before it is known.
    public static bool GetCountdownText(out string text)
    {
        int dateCode;
        TimeSpan left;
        DateTime now, reset;
        GameUtilities.CalculateGenericDateInfo(out dateCode, out left, out now, out reset);
        GameState game = GameState.Instance();
        text = string.Empty;
        if (!game || game.serverInfo == null || game.m_GlobalResetTime <= now)
        {
            return false;
        }
        left = game.m_GlobalResetTime - now;
        text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        return true;
    }
}
