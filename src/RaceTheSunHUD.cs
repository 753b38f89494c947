using UnityEngine;

// The in-round HUD: the score and the player's messages; shown while a round runs.
public class RaceTheSunHUD : MonoBehaviour
{
    static RaceTheSunHUD mInstance;
    public Texture2D mFadeWhite;
    public UILabel mScoreLabel;
    public UILabel mMessageLabel;
    float mMessageEndTime;

    public static RaceTheSunHUD Instance()
    {
        return mInstance;
    }

    public static void DoOpenURL(string url)
    {
        Application.OpenURL(url);
    }

    void Awake()
    {
        mInstance = this;
    }

    // A duration of zero or less keeps the message until the next one.
    public void SetMessage(string text, float duration)
    {
        mMessageLabel.text = text;
        mMessageEndTime = (duration > 0f) ? Time.time + duration : float.MaxValue;
    }

    void Update()
    {
        Player p = GameState.Instance().mPlayer;
        if (p)
        {
            mScoreLabel.text = "Score " + p.Score().ToString("n0");
        }
        if (Time.time > mMessageEndTime)
        {
            mMessageLabel.text = "";
        }
    }
}
