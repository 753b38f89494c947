/*
 * Drives the launch menu through a GameHost started in a fresh data directory, then checks
 * screens, dialogs, input bindings and logged output. Each test calls Started, which runs one
 * simulated second so the launch screen is up before any tap. Taps go by object name or label text
 * and return whether something was hit, which most tests assert. Screen and dialog state is read
 * back through the NGUIManager singleton, and side effects such as screen events and opened URLs
 * are checked as lines in h.Output. Every test starts its own host instead of reusing another
 * test's.
 */
using System;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    /// <summary>
    /// Starts a host on a new empty directory and runs one second of frames, so the launch menu is
    /// built before a test taps it.
    /// </summary>
    static GameHost Started()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        h.Wait(1);
        return h;
    }

    /// <summary>
    /// Each row pairs a launch button with the screen object it opens; the same object name is the
    /// one logged as the screen event.
    /// </summary>
    [Theory]
    [InlineData("STORE", "StoreScreen")]
    [InlineData("SHIP", "PlayerScreen")]
    [InlineData("OPTIONS", "OptionsScreen")]
    public void MenuButtonOpensItsScreen_EscapeReturns(string button, string screen)
    {
        GameHost h = Started();
        Assert.True(h.Tap(button));
        Assert.Equal(screen, NGUIManager.TopMostScreen().name);
        // Opening a screen logs a screen event with the screen's object name, e.g. "[Firebase]
        // screen StoreScreen" for the STORE row.
        Assert.Contains("[Firebase] screen " + screen, h.Output.ToString());
        // Escape pops the screen: the launch screen is topmost again and GameObject.Find, which
        // only finds active objects, no longer finds one by that name.
        h.Key(KeyCode.Escape);
        Assert.Equal(NGUIManager.Instance().screen_Launch, NGUIManager.TopMostScreen());
        Assert.False(GameObject.Find(screen));
    }

    [Fact]
    public void HoldingC3SecondsResetsBindingsAndSaysSo()
    {
        GameHost h = Started();
        // The axis is read once before Left is rebound to J; the final check shows that after the
        // reset LeftArrow drives Horiz again, not J.
        RTSInput.GetAxis("Horiz");
        cInput.SetKey("Left", KeyCode.J, KeyCode.None);
        // A two-second hold of C leaves no dialog open; only the following three-second hold
        // brings up the reset message.
        h.Hold(KeyCode.C, 2);
        Assert.False(NGUIManager.Instance().DialogIsActive());
        h.Hold(KeyCode.C, 3);
        Assert.Contains("Input bindings have been reset", NGUIManager.Instance().screen_Dialog.msg.text);
        // With the default bindings back, one frame with LeftArrow down gives Horiz -1; the key is
        // released afterwards so it is not left down in the engine's key state.
        EngineHost.SetKey(KeyCode.LeftArrow, true);
        EngineHost.Frame();
        Assert.Equal(-1f, RTSInput.GetAxis("Horiz"));
        EngineHost.SetKey(KeyCode.LeftArrow, false);
    }

    /// <summary>
    /// Rows cover a valid address with network, an empty address with network, and a valid address
    /// with no network; each expects the exact dialog text.
    /// </summary>
    [Theory]
    [InlineData("good", true, "Thanks for subscribing, check your email to confirm your subscription.")]
    [InlineData("", true, "Error: Some fields are missing.")]
    [InlineData("good", false, "Error: Cannot resolve destination host")]
    public void NewsletterAnswersWithServerReplyOrNetworkError(string address, bool net, string expected)
    {
        GameHost h = Started();
        h.Net(net);
        Assert.True(h.Tap("NewsletterBtn"));
        // For "good" a random GUID address is typed, so every run submits an address not used
        // before.
        h.Type(address == "good" ? Guid.NewGuid().ToString("N") + "@example.com" : address);
        Assert.True(h.Tap("okButton"));
        // Half a second lets the request answer and the result dialog open.
        h.Wait(0.5f);
        Assert.True(NGUIManager.Instance().DialogIsActive());
        Assert.Equal(expected, NGUIManager.Instance().screen_Dialog.msg.text);
    }

    [Fact]
    public void SocialAndPrivacyLinksOpenTheirAddresses()
    {
        GameHost h = Started();
        foreach (string button in new[] { "privacy", "terms", "datasettings", "DiscordBtn", "TwitterBtn", "FacebookBtn" })
        {
            Assert.True(h.Tap(button));
        }
        // Each opened address is logged as "[Application] OpenURL", the URL and a newline;
        // matching the newline keeps a URL from passing as the prefix of a longer logged one.
        string output = h.Output.ToString();
        // The data-settings address ends with the device's unique identifier, so that link differs
        // per device.
        foreach (string url in new[] { "http://studio.example/privacy/", "http://studio.example/terms-of-use/",
            "https://dataprivacy.example/device/" + SystemInfo.deviceUniqueIdentifier,
            "https://discord.gg/example", "https://twitter.com/ExampleStudio", "https://www.facebook.com/ExampleStudio/" })
        {
            Assert.Contains("[Application] OpenURL " + url + Environment.NewLine, output);
        }
    }

    /// <summary>
    /// Each row gives the caption expected on the OK, Cancel and No buttons for a dialog type, null
    /// where that button is hidden; YES_VIEW_CANCEL puts VIEW TERMS on the No button.
    /// </summary>
    [Theory]
    [InlineData(DialogType.OK, "OK", null, null)]
    [InlineData(DialogType.OK_CANCEL, "OK", "Cancel", null)]
    [InlineData(DialogType.YES_NO, "YES", null, "NO")]
    [InlineData(DialogType.YES_VIEW_CANCEL, "YES", "Cancel", "VIEW TERMS")]
    [InlineData(DialogType.CANCEL, null, "Cancel", null)]
    public void DialogShowsTheButtonsOfItsTypeAndCallsTheirCallbacks(DialogType type, string ok, string cancel, string no)
    {
        GameHost h = Started();
        NGUIManager ui = NGUIManager.Instance();
        NGUIScreen_GenericDialog d = ui.screen_Dialog;
        string called = "";
        GenericDialogMessage onOK = () => called += "ok", onCancel = () => called += "cancel", onNo = () => called += "no";
        ui.Dialog("Title", "Message", type, onOK, onCancel, onNo);
        // Button visibility must match exactly which captions are non-null, e.g. CANCEL shows only
        // the cancel button.
        Assert.Equal(new[] { ok != null, cancel != null, no != null }, new[] { d.okButton.activeSelf, d.cancelButton.activeSelf, d.noButton.activeSelf });
        foreach (var (button, caption, callback) in new[] { (d.okButton, ok, "ok"), (d.cancelButton, cancel, "cancel"), (d.noButton, no, "no") })
        {
            if (caption == null)
            {
                continue;
            }
            // The dialog is reopened before each tap because a tap closes it.
            ui.Dialog("Title", "Message", type, onOK, onCancel, onNo);
            Assert.Equal(caption, button.GetComponentInChildren<UILabel>().text);
            // called is cleared before each tap, so a tap must invoke only its own callback:
            // tapping Cancel on OK_CANCEL leaves exactly "cancel".
            called = "";
            Assert.True(h.Tap(button.name));
            Assert.Equal(callback, called);
            Assert.False(ui.DialogIsActive());
        }
    }

    [Fact]
    public void InputDialogStaysOpenWithValidatorMessageUntilItAnswersEmpty()
    {
        GameHost h = Started();
        NGUIScreen_GenericDialog d = NGUIManager.Instance().screen_Dialog;
        string seen = "";
        // The validator records each string it sees and returns "" for "ok" and "Not " plus the
        // input otherwise; a non-empty answer keeps the dialog open and becomes the prompt text.
        NGUIManager.Instance().DialogWithInput("Name", "Enter a name", true, true, s => { seen += s + ";"; return s == "ok" ? "" : "Not " + s; }, null);
        h.Type("bad");
        Assert.True(h.Tap("okButton"));
        Assert.True(NGUIManager.Instance().DialogIsActive());
        Assert.Equal("Not bad", d.inputPrompt.text);
        h.Type("ok");
        Assert.True(h.Tap("okButton"));
        Assert.False(NGUIManager.Instance().DialogIsActive());
        // Both submissions reached the validator in order, so the rejected "bad" was still passed
        // through.
        Assert.Equal("bad;ok;", seen);
    }

    [Fact]
    public void ScreenStackReturnsToTheScreenBelow_DialogIsTopmostWhileShown()
    {
        GameHost h = Started();
        NGUIManager ui = NGUIManager.Instance();
        // Once a screen sits above the launch screen, the back button no longer leaves the app.
        ui.screen_Options.EnableScreen();
        Assert.False(Input.backButtonLeavesApp);
        ui.screen_Player.EnableScreen();
        ui.Dialog("Title", "Message", DialogType.OK);
        // A screen enabled while the dialog is up goes beneath it: the dialog stays topmost, and
        // closing it reveals Store.
        ui.screen_Store.EnableScreen();
        Assert.Equal(ui.screen_Dialog, NGUIManager.TopMostScreen());
        ui.DialogClose();
        Assert.Equal(ui.screen_Store, NGUIManager.TopMostScreen());
        h.Key(KeyCode.Escape);
        Assert.Equal(ui.screen_Player, NGUIManager.TopMostScreen());
        h.Key(KeyCode.Escape);
        Assert.Equal(ui.screen_Options, NGUIManager.TopMostScreen());
        // Each Escape removes only the top screen, so Options is still active until its own turn.
        Assert.True(ui.screen_Options.gameObject.activeSelf);
        h.Key(KeyCode.Escape);
        Assert.Equal(ui.screen_Launch, NGUIManager.TopMostScreen());
        // Back at the launch screen, the back button leaves the app again.
        Assert.True(Input.backButtonLeavesApp);
    }

    [Fact]
    public void LoginChangeReachesTheLaunchScreensStatusLine()
    {
        GameHost h = Started();
        // The label is cleared first, so the text checked afterwards must come from the login
        // change.
        NGUIManager.Instance().screen_Launch.statusLabel.text = "";
        CylelinUser.Instance().AttemptLogin(true);
        h.Wait(0.1f);
        // After 0.1 s the status line is rewritten to the version text, leading space included.
        Assert.Equal(" Version:1.4(build 42)", NGUIManager.Instance().screen_Launch.statusLabel.text);
    }

    [Fact]
    public void ProfileButtonKeepsOneClickHandlerAsTheMenuUpdates()
    {
        Started();
        NGUIScreen_Launch launch = NGUIManager.Instance().screen_Launch;
        // Running the menu update twice with the button active must not stack handlers: the
        // listener's delegate still holds a single invocation.
        launch.gamerTextBtnKeys.gameObject.SetActive(true);
        launch.UpdateMenuButtons();
        launch.UpdateMenuButtons();
        Assert.Single(UIEventListener.Get(launch.gamerTextBtnKeys.gameObject).onClick.GetInvocationList());
    }

    [Fact]
    public void ScreenHighlightShowsItsHintUntilTapped()
    {
        GameHost h = Started();
        NGUIManager ui = NGUIManager.Instance();
        ui.DoScreenHighlight(ui.screen_Launch.statusLabel.gameObject, "a hint", true, 0.5f);
        Assert.True(NGUIManager.isShowingHighlight);
        // h.Show dumps visible labels as "Name: text" lines, so the hint appears under
        // HighlightLabel.
        Assert.Contains("HighlightLabel: a hint", h.Show());
        // Tapping the hint by its text dismisses the highlight and removes its label from the
        // dump.
        Assert.True(h.Tap("a hint"));
        Assert.False(NGUIManager.isShowingHighlight);
        Assert.DoesNotContain("a hint", h.Show());
    }
}
