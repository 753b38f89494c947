using System.Collections;
using UnityEngine;

// The panel beside the game over screen: the player's level and XP and the day's collectibles.
public class NGUIScreen_ObjectivesPanel : NGUIScreen_Base
{
    public static bool doingEndGameLevelUp;
    public GameObject objectivesCenterObj;
    public UILabel levelLabel;
    public UILabel dailyLabel;

    public void ForceUpdatePanel()
    {
        PlayerCurrentStats stats = GameState.Instance().mStats;
        levelLabel.text = "Level " + stats.Level + "  XP " + stats.XP + "/" + PlayerStats.XP_PER_LEVEL;
        dailyLabel.text = "Daily items: " + DailyCollectibles.GetCollectibleCountForToday() + "/" + DailyCollectibles.NUM_COLLECTIBLES;
    }

    public void UpdateSelectedAbilities(Player player)
    {
        ForceUpdatePanel();
    }

    public IEnumerator DoCompleteDailyRewardFlash(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        dailyLabel.text = "Daily item " + (index + 1) + ": +" + DailyCollectibles.GetRewardAmount(index);
    }

    // The round's XP is already counted; the panel shows the level it reached.
    public IEnumerator DoCompleteObjectives()
    {
        doingEndGameLevelUp = true;
        yield return new WaitForSeconds(0.5f);
        ForceUpdatePanel();
        doingEndGameLevelUp = false;
    }

    public void DoSwapObjectives()
    {
        ForceUpdatePanel();
    }

    // Game over hides the ship button during its sequence; it is shown again when the sequence is done.
    public void UpdateConfigureShipBtnVis()
    {
        NGUIManager.Instance().screen_GameOver.configureShipBtn.SetActive(true);
    }
}
