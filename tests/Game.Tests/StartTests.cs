/*
 * Starts the game on a fresh data folder, checks the first screen's privacy entries, menu and
 * version, then restarts on the same folder after Accept and expects no privacy policy.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartShowsPrivacyAndMenu_SecondStartAfterAcceptHasNoPrivacy()
    {
        string dir = TestData.NewDir();
        GameHost host = GameHost.Start(dir);
        host.Wait(5);
        string shown = host.Show();
        foreach (string text in new[] { "Privacy Policy", "Terms of Use", "Data Settings", "Accept", "PLAY", "SHIP", "STORE", "OPTIONS" })
        {
            // Carriage returns are stripped so that each text must appear as a whole line ending
            // in ": text" and a newline.
            Assert.Contains(": " + text + "\n", shown.Replace("\r", ""));
        }
        Assert.Contains("Version:1.4(build 42)", shown);
        Assert.False(NGUIManager.Instance().screen_Launch.newsRootObj.activeSelf); // no news on this platform

        Assert.True(host.Tap("Accept"));
        // Restarting on the same folder reloads saved state, so the accept must have been stored.
        host = GameHost.Start(dir);
        host.Wait(5);
        Assert.DoesNotContain("Privacy Policy", host.Show());
    }
}
