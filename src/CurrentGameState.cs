// The game's state: menu, a round being played, the game over screen.
public enum CurrentGameState
{
    GS_Unititialized,
    GS_Menu,
    GS_Playing,
    GS_GameOver
}
