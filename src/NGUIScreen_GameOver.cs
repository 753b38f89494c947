/*
 * Runs the end-of-round screen. OnEnable acts only while the current state is GS_GameOver, sets up
 * the retry, play-again and purchase buttons for the demo or full build, and starts
 * DoEndGameSequence once for each entry into game over. That coroutine fills the stats, completes
 * and swaps objectives, animates this round's tri earnings, shows level-gated hints whose "done"
 * flags are saved, and only then wires the play-again and home buttons. Score submission runs
 * separately: NotifyRoundFinished starts Platform.SubmitScore, and its callbacks report progress
 * through SetRankLabelText. In the demo, lives come back through WatchAdEndGame and AdFinished,
 * and the full version is bought through onClickFullVersion and PurchaseComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class NGUIScreen_GameOver : NGUIScreen_Base
{
	public override void OnEnable()
	{
		base.OnEnable();
		GameState gameState = GameState.Instance();
		// With no GameState instance, the state is read from NGUIManager instead, so the screen
		// can still decide whether it is in game over.
		CurrentGameState currentGameState = (!(gameState)) ? NGUIManager.Instance().mCurrentState : gameState.mCurrentState;
		if (currentGameState != CurrentGameState.GS_GameOver)
		{
			return;
		}
		// The label starts at the total from before this round, so the later count-up animates
		// toward the current total. For example, 1,200 held with 200 collected this round shows
		// 1,000.
		int trisBeforeRound = GameState.Instance().GetTriCount();
		trisBeforeRound -= this.ThePlayer().roundStats.trisCollected;
		this.totalTris.text = "tri-emoticon " + trisBeforeRound.ToString("n0");
		
		// A string-named StopCoroutine only stops coroutines that were started with that same
		// string name.
		base.StopCoroutine("CalculateRankDelayed");
		this.shareBtn.SetActive(false);
		this.controlsToggleButton.SetActive(false);
		// Delegate.Combine appends a handler. Without this one-time flag, each enable would add
		// another copy, and a single click would run the handler several times.
		if (!this.initialized)
		{
			this.initialized = true;
			UIEventListener leaderboardListener = UIEventListener.Get(this.leaderboardBtn);
			leaderboardListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(leaderboardListener.onClick, new UIEventListener.VoidDelegate(this.onClickGameOver_GotoLeaderboards));
			UIEventListener shareListener = UIEventListener.Get(this.shareBtn);
			shareListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(shareListener.onClick, new UIEventListener.VoidDelegate(this.onClickGameOver_Share));
			UIEventListener fullVersionListener = UIEventListener.Get(this.fullVersionBtn);
			fullVersionListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(fullVersionListener.onClick, new UIEventListener.VoidDelegate(this.onClickFullVersion));
		}
		// The full version hides the purchase button and shows retry. The demo shows the
		// play-again button instead, and leaves the purchase button's visibility unchanged.
		if (!IAPManager.IsLimitedDemo())
		{
			this.fullVersionBtn.SetActive(false);
			this.retryBtn.SetActive(true);
			this.playAgainBtn.SetActive(false);
		}
		else
		{
			this.retryBtn.SetActive(false);
			this.playAgainBtn.SetActive(true);
		}
		this.UpdateLeaderboardBTN();
		// lastGameState is saved in OnDisable. The end sequence therefore starts only when the
		// screen arrives from a different state, and re-enabling while still in game over does not
		// replay it.
		if (this.lastGameState != currentGameState && currentGameState == CurrentGameState.GS_GameOver)
		{
			this.lastGameState = currentGameState;
			base.StartCoroutine("DoEndGameSequence");
			if (gameState)
			{
				gameState.BetweenRoundRelayCheck();
			}
		}
		NGUIManager.Instance().screen_Objectives.UpdateSelectedAbilities(this.ThePlayer());
	}

	/// <summary>
	/// On success, demo lives are refilled to GameState.LIVES and saved along with the current time
	/// in ticks. On failure, a dialog with no buttons is shown and WaitForFakeAd calls back here
	/// with success after 30 seconds, so the lives are refilled in either case.
	/// </summary>
	private void AdFinished(bool success, string error)
	{
		if (success)
		{
			GameState.Instance().mDemoLives = GameState.LIVES;
			PurchaseInventorySave.SetInt("DemoLives", GameState.Instance().mDemoLives, true);
			SaveGame.SetLong("lifeSaveTime", DateTime.Now.Ticks);
			SaveGame.Save(false, false, false);
			this.resetBtnLabel.text = GameState.Instance().mDemoLives.ToString();
			CylelinAnalytics.WatchedAd("game_over", "unskippable");
		}
		else
		{
			NGUIManager.Instance().Dialog("Error", "Ads are not available. Please wait 30 seconds...", DialogType.NO_BUTTONS, null, null, null);
			base.StartCoroutine(this.WaitForFakeAd());
		}
	}

	/// <summary>
	/// Callback for LoadAppStore from onClickFullVersion. A successful load goes straight into the
	/// purchase, with PurchaseComplete as its result handler.
	/// </summary>
	public void OnStoreLoadComplete(bool success, string error)
	{
		if (success)
		{
			CylelinAnalytics.StartAppPurchase("gameover_" + IAPManager.FULLVERSION_PRODUCTID);
			IAPManager.InitiateProductPurchase(IAPManager.FULLVERSION_PRODUCTID, new Action<bool, string, string>(this.PurchaseComplete));
		}
		else
		{
			NGUIManager.Instance().Dialog("Error", "Store could not be loaded, please check your internet connection.", DialogType.OK, null, null, null);
		}
	}

	/// <summary>
	/// There are three paths. If the store is not ready, it is loaded first and the purchase
	/// continues in OnStoreLoadComplete. If it is ready and a network is reachable, the purchase
	/// starts now. Otherwise an error dialog is shown.
	/// </summary>
	public void onClickFullVersion(GameObject obj)
	{
		if (!IAPManager.IsStoreReady())
		{
			IAPManager.LoadAppStore(new Action<bool, string>(this.OnStoreLoadComplete));
		}
		else if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			CylelinAnalytics.StartAppPurchase("gameover_" + IAPManager.FULLVERSION_PRODUCTID);
			IAPManager.InitiateProductPurchase(IAPManager.FULLVERSION_PRODUCTID, new Action<bool, string, string>(this.PurchaseComplete));
		}
		else
		{
			NGUIManager.Instance().Dialog("Error", "Internet is not available.", DialogType.OK, null, null, null);
		}
	}

	/// <summary>
	/// A failed purchase changes nothing. A successful one grants 500 tris, saves the reward flag,
	/// hides the purchase button and the upsell screen, and resets the button label to "RETRY".
	/// </summary>
	public void PurchaseComplete(bool success, string error, string id)
	{
		if (success)
		{
			this.resetBtnLabel.text = "RETRY";
			this.fullVersionBtn.SetActive(false);
			GameState.Instance().AddTris(500, "purchase", false);
			PurchaseInventorySave.SetInt(IAPManager.FULLVERSION_REWARD, 1, true);
			CylelinAnalytics.AppPurchase(id);
			NGUIManager.Instance().screen_Upsell.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// isPrologue is always false here, so visibility depends only on the current world info being
	/// present and having leaderboards.
	/// </summary>
	private void UpdateLeaderboardBTN()
	{
		bool isPrologue = false;
		GameState gameState = GameState.Instance();
		bool active = !isPrologue && gameState.currentMasterWorldInfo != null && gameState.currentMasterWorldInfo.hasLeaderboards;
		this.leaderboardBtn.SetActive(active);
	}

	/// <summary>
	/// Refreshes the reset countdown every frame, and clears the label whenever GetCountdownText
	/// reports there is no countdown.
	/// </summary>
	private void Update()
	{
		string countdownText = string.Empty;
		if (NGUIScreen_Leaderboards.GetCountdownText(out countdownText))
		{
			this.countdownLabel.text = "World Reset: " + countdownText;
		}
		else
		{
			this.countdownLabel.text = string.Empty;
		}
	}

	private void OnPlayerPanelDismissed()
	{
		this.showingPlayerScreen = false;
	}

	/// <summary>
	/// Clearing showPlayAgain makes GetDefaultSelectedButton return null until ActivatePlayAgainBtn
	/// runs again at the end of the next sequence.
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();
		GameState gameState = GameState.Instance();
		if (gameState)
		{
			this.lastGameState = gameState.mCurrentState;
		}
		base.StopCoroutine("DoStatsLabelUpdates");
		this.showPlayAgain = false;
	}

	/// <summary>
	/// This wait coroutine runs on GameState rather than on this screen. Unity stops a component's
	/// coroutines when its object is deactivated, and GameState's object is not affected by this
	/// screen being hidden.
	/// </summary>
	public void WatchAdEndGame()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			AdManager.ShowAd(AdManager.unskippable, new AdManager.AdCallback(AdFinished));
		}
		else
		{
			NGUIManager.Instance().Dialog("Error", "Internet is not available. Please wait 30 seconds...", DialogType.NO_BUTTONS, null, null, null);
			GameState.Instance().StartCoroutine(this.WaitForFakeAd());
		}
	}

	
	/// <summary>
	/// A limited demo with zero or fewer lives opens the upsell screen instead of restarting the
	/// round.
	/// </summary>
	private void onClickGameOver_PlayAgain(GameObject obj)
	{
		if (IAPManager.IsLimitedDemo() && GameState.Instance().mDemoLives <= 0)
		{
			NGUIManager.Instance().screen_Upsell.EnableScreen();
			return;
		}
		if (this.Game())
		{
			this.Game().NotifyPlayerRestart();
		}
	}

	/// <summary>
	/// Closes the waiting dialog after 30 seconds and then runs the normal ad-success path.
	/// </summary>
	private IEnumerator WaitForFakeAd()
	{
		yield return new WaitForSeconds(30f);
		NGUIManager.Instance().DialogClose();
		this.AdFinished(true, string.Empty);
		yield break;
	}

	private void onClick_Main(GameObject obj)
	{
		if (this.Game())
		{
			this.Game().GotoLaunchScreen_Async(true, false);
		}
	}

	/// <summary>
	/// Unity cannot start a coroutine on an inactive GameObject, so an inactive screen, or a caller
	/// passing instant, sets the text directly.
	/// </summary>
	public void SetRankLabelText(string text, bool instant = false)
	{
		if (instant || !base.gameObject.activeInHierarchy)
		{
			this.rankLabel.text = text;
		}
		else
		{
			base.StartCoroutine(this.DoSetRankLableText(text));
		}
	}

	/// <summary>
	/// Sends OnClick to the label's object first and swaps the text 0.25 s later, so the new text
	/// appears after whatever responds to that message has started.
	/// </summary>
	private IEnumerator DoSetRankLableText(string text)
	{
		this.rankLabel.gameObject.SendMessage("OnClick");
		yield return new WaitForSeconds(0.25f);
		this.rankLabel.text = text;
		yield break;
	}

	private void ScoreSubmitted()
	{
		this.submittedScore = true;
		if (Debug.isDebugBuild)
		{
			Debug.Log("Score submitted successfully. Calulating rank next...");
		}
	}

	/// <summary>
	/// Stops any rank calculation and shows the error on the rank label.
	/// </summary>
	private void ScoreFailed(string reason)
	{
		this.SetRankLabelText("Score submission error!", false);
		this.shouldCalculateRank = false;
		Debug.Log("Score submission error: " + reason);
	}

	public void OnClickStore()
	{
		if (RaceTheSunHUD.Instance())
		{
			NGUIManager.Instance().EndScreenHighlight();
			NGUIManager.Instance().UnlockButtonSelection();
		}
		NGUIManager.Instance().screen_Store.EnableScreen();
	}

	private void OnScoreUpload()
	{
		this.SetRankLabelText("Submitted Score. Calculating Rank...", false);
	}

	/// <summary>
	/// A positive rank is shown with group separators, so 1234 becomes "Daily Rank: 1,234". Zero or
	/// a negative rank means the rank could not be calculated.
	/// </summary>
	private void OnRankCalculated(int rank)
	{
		if (rank > 0)
		{
			this.SetRankLabelText("Daily Rank: " + rank.ToString("n0"), false);
		}
		else
		{
			this.SetRankLabelText("Couldn't Calculate Rank...", false);
		}
	}

	private void OnScoreUploadFailed(string reason)
	{
		this.SetRankLabelText("Failed to submit score:\n" + reason, false);
	}

	/// <summary>
	/// Resets the submission flags and stores the high-score flag, which the banner and sharing
	/// read later. The upload coroutine runs on the game state object, and its three callbacks
	/// update the rank label as the upload progresses.
	/// </summary>
	public void NotifyRoundFinished(string deathMessage, bool newHighScore)
	{
		this.submittedScore = false;
		this.shouldCalculateRank = false;
		this.gotNewHighScore = newHighScore;
		this.endGameEpitaph.text = deathMessage;
		GameState gameState = this.Game();
		if (Platform.IsInitialized() && gameState.ShouldSubmitHighscore())
		{
			this.SetRankLabelText("Submitting Score...", true);
			this.Game().StartCoroutine(Platform.SubmitScore(gameState.currentMasterWorldInfo, gameState.mPlayer.Score(), new Action(this.OnScoreUpload), new Action<int>(this.OnRankCalculated), new Action<string>(this.OnScoreUploadFailed)));
		}
		else
		{
			this.SetRankLabelText(string.Empty, true);
		}
	}

	public void NotifySubmittedScore()
	{
		this.submittedScore = true;
	}

	public void CalulateRankFailed(string message)
	{
		this.SetRankLabelText(message, false);
	}

	/// <summary>
	/// Shows the objectives hint only when the player is at level 1 or below, has played at least 2
	/// rounds, and has not seen it during this screen's lifetime. The flag is kept in memory only
	/// and is not saved. The coroutine then waits until the highlight is dismissed.
	/// </summary>
	public IEnumerator DoObjectivesHint()
	{
		Player player = this.ThePlayer();
		int roundsPlayed = (int)player.StatsLogic().GetStat(player.Stats(), PlayerStatType.RoundsPlayed, true);
		if (player.Stats().Level > 1 || this.showedObjectivesHint || roundsPlayed < 2)
		{
			yield break;
		}
		yield return new WaitForSeconds(0.5f);
		NGUIManager.Instance().DoScreenHighlight(this.objectivesPanel.objectivesCenterObj, StringManager.GetString("explain_tasks", true), true, 0.6f);
		this.showedObjectivesHint = true;
		while (NGUIManager.isShowingHighlight)
		{
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Polls every frame. Hints that lock selection onto a button leading to another screen use
	/// this, so the end sequence resumes only after the player returns here.
	/// </summary>
	private IEnumerator WaitForGameOverScreenToBeTopMost()
	{
		while (NGUIManager.TopMostScreen() != this)
		{
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Hides the configure-ship button for 0.75 s, then shows it with a highlight and locks
	/// selection onto it until the highlight closes.
	/// </summary>
	private IEnumerator DoAssignAbilitiesHint()
	{
		this.configureShipBtn.SetActive(false);
		yield return new WaitForSeconds(0.75f);
		this.configureShipBtn.SetActive(true);
		NGUIManager.Instance().DoScreenHighlight(this.configureShipBtn, "Select the \"Change Ship\" button to assign the Magnet ability.", false, 0.5f);
		NGUIManager.Instance().LockSelectionToButton(this.configureShipBtn);
		while (NGUIManager.isShowingHighlight)
		{
			yield return null;
		}
		NGUIManager.Instance().UnlockButtonSelection();
		yield return base.StartCoroutine(this.WaitForGameOverScreenToBeTopMost());
		yield break;
	}

	private IEnumerator DoDailyChallengeHint()
	{
		// The flag is saved before waiting, so this hint appears at most once even if the
		// coroutine is stopped partway through.
		if (SaveGame.GetInt("didDailyChallengeHint", 0) == 0)
		{
			SaveGame.SetInt("didDailyChallengeHint", 1);
			yield return new WaitForSeconds(0.5f);
			NGUIManager.Instance().DoScreenHighlight(this.dailyChallengeFocus.gameObject, "Each day, the world will contain these 3 items. Collect them daily for bonus tri-emoticon. Collect all 3 for an additional bonus.", true, 0.5f);
			while (NGUIManager.isShowingHighlight)
			{
				yield return null;
			}
			yield return base.StartCoroutine(this.WaitForGameOverScreenToBeTopMost());
		}
		yield break;
	}

	private IEnumerator DoStoreHint()
	{
		// Saved first, as in the daily challenge hint, so the store hint also appears at most
		// once.
		if (SaveGame.GetInt("didStoreHint", 0) == 0)
		{
			SaveGame.SetInt("didStoreHint", 1);
			yield return new WaitForSeconds(0.75f);
			this.mStoreBtn.SetActive(true);
			NGUIManager.Instance().DoScreenHighlight(this.mStoreBtn, "You earned some tri-emoticon!\n Visit the upgrades screen to find new trails, ships, and other items for your futile race against the sun.", false, 0.5f);
			NGUIManager.Instance().LockSelectionToButton(this.mStoreBtn);
			while (NGUIManager.isShowingHighlight)
			{
				yield return null;
			}
			yield return base.StartCoroutine(this.WaitForGameOverScreenToBeTopMost());
		}
		yield break;
	}

	/// <summary>
	/// Sets showingPlayerScreen, which keeps ActivatePlayAgainBtn from moving the selection. When
	/// the HUD instance exists, any highlight and selection lock are also ended.
	/// </summary>
	private void OnClickGameOver_PlayerScreen()
	{
		this.showingPlayerScreen = true;
		if (RaceTheSunHUD.Instance())
		{
			NGUIManager.Instance().EndScreenHighlight();
			NGUIManager.Instance().UnlockButtonSelection();
		}
	}

	public override void ResetDefaultSelection()
	{
		this.showingPlayerScreen = false;
	}

	private void onClickGameOver_GotoLeaderboards(GameObject obj)
	{
		this.Game().ActivateLeaderboard(this.Game().currentMasterWorldInfo);
	}

	/// <summary>
	/// With a new high score, this returns right after looking up the high-score text. Otherwise
	/// Random.Range with integer bounds picks 0, 1 or 2, the upper bound being exclusive, to choose
	/// a time, region or score message.
	/// </summary>
	private void onClickGameOver_Share(GameObject obj)
	{
		Player mPlayer = GameState.Instance().mPlayer;
		string msg = string.Empty;
		if (this.gotNewHighScore)
		{
			msg = StringManager.GetString("social_HighScore", true);
			string.Format(msg, mPlayer.Score());
			return;
		}
		int messageType = UnityEngine.Random.Range(0, 3);
		string statText = string.Empty;
		string deathMethodText = string.Empty;
		if (!string.IsNullOrEmpty(mPlayer.DeathMethod))
		{
			deathMethodText = string.Format(StringManager.GetString("social_MethodofDeath", true), mPlayer.DeathMethod);
		}
		switch (messageType)
		{
		case 0:
			msg = StringManager.GetString("social_TimeBased", true);
			statText = mPlayer.LatestRoundTime().ToString() + " " + StringManager.GetString("social_Seconds", true);
			break;
		case 1:
			msg = StringManager.GetString("social_RegionBased", true);
			statText = mPlayer.Stage().ToString();
			break;
		case 2:
			msg = StringManager.GetString("social_ScoreBased", true);
			statText = mPlayer.Score().ToString();
			break;
		}
		string.Format(msg, statText, deathMethodText);
	}

	/// <summary>
	/// The controls are toggled only in VR mode, but the label is refreshed every time.
	/// </summary>
	public void onClickGameOver_ControlsToggle(GameObject source)
	{
		if (GameState.IsVRMode())
		{
			VRControls.ToggleControls();
		}
		this.UpdateControlsToggleLabel();
	}

	private void UpdateControlsToggleLabel()
	{
		NGUIScreen_GameHud.UpdateControlsToggleLabel(this.controlsToggleLabel);
	}

	/// <summary>
	/// The score always counts up from 0 over 2 s. With a player, five rotating stat lines and the
	/// high-score banner are filled in. Without one, a fixed score and four fixed stat lines are
	/// used and the banner is left unchanged.
	/// </summary>
	public void UpdateRoundStatsScreen(GameState game)
	{
		Player player = (!game) ? null : game.mPlayer;
		long score = (!player) ? 12121212L : player.Score();
		NGUIManager.UpdateLabel("ScoreLabel", score.ToString("n0") ?? "");
		base.StartCoroutine(this.DoScoreCountUp(0f, 2f, score));
		if (player)
		{
			this.endGameStats = new string[5];
			this.endGameStats[0] = "Regions Cleared: " + GameState.Instance().spawnManager.CurrentStage().ToString("n0");
			this.endGameStats[1] = "Tris Collected: " + player.LastRoundCoinsCollected().ToString("n0");
			this.endGameStats[2] = "Tri Points:" + player.ExtraPoints().ToString("n0");
			this.endGameStats[3] = "Max Multiplier: " + player.LastRoundMaxMultiplier().ToString("n0");
			this.endGameStats[4] = "Distance Traveled: " + ((int)player.Distance()).ToString("n0");
			this.specialOfferText = new string[2];
			this.fullVersionLabel.text = "*Unlimited heart-emoticon\n*Bonus! tri-emoticon500\n" + IAPManager.GetProductPriceString(IAPManager.FULLVERSION_PRODUCTID);
			string bannerText = string.Empty;
			if (this.gotNewHighScore)
			{
				bannerText = "NEW HIGHSCORE";
				NGUIManager.ActivateCodeEvent("DoHighscoreAnim");
			}
			this.highscoreBanner.text = bannerText;
		}
		else
		{
			this.endGameStats = new string[4];
			this.endGameStats[0] = "Tris Collected: 15454";
			this.endGameStats[1] = "Tri Points: 115,151,515";
			this.endGameStats[2] = "Max Multiplier: 15";
			this.endGameStats[3] = "Distance Traveled: 151,351,884";
		}
	}

	/// <summary>
	/// t is clamped to the range 0 to 1. For example, going from 0 to 1,000 with t = 0.25 gives
	/// 250.
	/// </summary>
	private double lerpDouble(double from, double to, double t)
	{
		if (t < 0.0)
		{
			return from;
		}
		if (t > 1.0)
		{
			return to;
		}
		return (to - from) * t + from;
	}

	public override void NotifyBecameTopmost()
	{
		base.NotifyBecameTopmost();
	}

	/// <summary>
	/// With duration 2, after 0.5 s t = 0.25, so a score of 1,000 shows 250. The loop passes the
	/// score through float, which can round large values, so the final line writes the exact score.
	/// </summary>
	private IEnumerator DoScoreCountUp(float delay, float duration, long score)
	{
		yield return new WaitForSeconds(delay);
		UILabel label = this.scoreLabel.GetComponent<UILabel>();
		label.text = "0";
		float timeLeft = duration;
		while (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			long cur = (long)this.lerpDouble(0.0, (float)score, (duration - timeLeft) / duration);
			label.text = cur.ToString("n0");
			yield return null;
		}
		label.text = score.ToString("n0");
		yield break;
	}

	private bool PressedAnyKey()
	{
		return Input.anyKeyDown || Input.GetMouseButtonDown(0);
	}

	/// <summary>
	/// Waits until DoTriCountUp clears m_CountingTris, or until the player presses any key or the
	/// left mouse button, and then writes the final total right away.
	/// </summary>
	private IEnumerator WaitForTriCountUp()
	{
		base.StartCoroutine(this.DoTriCountUp(0f, 2f));
		while (this.m_CountingTris && !this.PressedAnyKey())
		{
			yield return null;
		}
		this.m_CountingTris = false;
		this.totalTris.text = "tri-emoticon" + GameState.Instance().GetTriCount().ToString("n0");
		yield break;
	}

	/// <summary>
	/// Runs only if this round raised the tri count. A running total is built and shown step by
	/// step: tris found, each daily collectible's reward, a completion bonus, level-up rewards, and
	/// then doubling. For example, 40 found plus a 25 reward plus 10 from a level-up gives 75,
	/// which the doubler raises to 150.
	/// </summary>
	private IEnumerator DoTriCountUp(float delay, float duration)
	{
		this.m_CountingTris = true;
		yield return new WaitForSeconds(delay);
		Player p = GameState.Instance().mPlayer;
		int startTris = GameState.Instance().GetTriCount() - p.roundStats.trisCollected;
		int currentTris = GameState.Instance().GetTriCount();
		if (currentTris > startTris)
		{
			this.m_RoundTrisParent.gameObject.SetActive(true);
			this.m_RoundTrisParent.gameObject.SendMessage("OnPress", true);
			this.m_RoundTrisCounter.text = "tri-emoticon:0";
			this.m_TriCountUpCurrentValue = 0;
			yield return new WaitForSeconds(0.75f);
			float triCountUpTime = 0.75f;
			int total = p.roundStats.trisCollected;
			yield return base.StartCoroutine(this.DoFloatExtraTrisMessage(total, "Found: " + total, 0.75f, triCountUpTime));
			bool gotACollectible = false;
			for (int i = 0; i < DailyCollectibles.NUM_COLLECTIBLES; i++)
			{
				if (p.roundStats.foundCollectibles[i])
				{
					gotACollectible = true;
					int amount = DailyCollectibles.GetRewardAmount(i);
					total += amount;
					this.objectivesPanel.StartCoroutine(this.objectivesPanel.DoCompleteDailyRewardFlash(i, 0.1f));
					yield return base.StartCoroutine(this.DoFloatExtraTrisMessage(total, this.m_DailyRewardEmoticons[i] + ": " + amount, 1.5f, triCountUpTime));
				}
			}
			// The completion bonus requires at least one collectible found this round and today's
			// collected count to equal NUM_COLLECTIBLES.
			if (gotACollectible && DailyCollectibles.GetCollectibleCountForToday() == DailyCollectibles.NUM_COLLECTIBLES)
			{
				int completionAmount = DailyCollectibles.COMPLETION_REWARD_AMOUNT;
				total += completionAmount;
				// Flashes the three collectible slots at 0 s, 0.3 s and 0.6 s so they light up in
				// sequence.
				this.objectivesPanel.StartCoroutine(this.objectivesPanel.DoCompleteDailyRewardFlash(0, 0f));
				this.objectivesPanel.StartCoroutine(this.objectivesPanel.DoCompleteDailyRewardFlash(1, 0.3f));
				this.objectivesPanel.StartCoroutine(this.objectivesPanel.DoCompleteDailyRewardFlash(2, 0.6f));
				yield return base.StartCoroutine(this.DoFloatExtraTrisMessage(total, string.Concat(new object[]
				{
					this.m_DailyRewardEmoticons[0],
					"+",
					this.m_DailyRewardEmoticons[1],
					"+",
					this.m_DailyRewardEmoticons[2],
					": ",
					completionAmount
				}), 1.5f, triCountUpTime));
			}
			if (p.roundStats.levelUpTriRewardTotal > 0)
			{
				int levelUpAmount = p.roundStats.levelUpTriRewardTotal;
				total += levelUpAmount;
				yield return base.StartCoroutine(this.DoFloatExtraTrisMessage(total, "Leveled up: " + levelUpAmount, 1f, triCountUpTime));
			}
			if (IAPManager.IsTriDoublerEnabled())
			{
				total *= 2;
				yield return base.StartCoroutine(this.DoFloatExtraTrisMessage(total, "tri-emoticon DOUBLER!", 0.75f, triCountUpTime));
			}
			yield return new WaitForSeconds(0.5f);
			this.m_RoundTrisParent.gameObject.SendMessage("OnClick");
			yield return new WaitForSeconds(0.25f);
			// A lerp time of 0 makes DoCountUpTrisOnLabel reach the target after one frame.
			this.CountUpTrisOnLabel(this.totalTris, startTris, currentTris, 0f);
			this.totalTris.SendMessage("OnClick");
			yield return new WaitForSeconds(0.5f);
			this.m_RoundTrisParent.gameObject.SetActive(false);
		}
		this.m_CountingTris = false;
		yield break;
	}

	/// <summary>
	/// Spawns a copy of the template label, which is destroyed after 2 s, holds it on screen, then
	/// counts the round counter from m_TriCountUpCurrentValue up to newTriCount. The count time is
	/// 0.1 s per tri, capped at countUpTimeMax: 3 tris take 0.3 s, while 40 tris would take 4 s and
	/// are capped at 0.75 s.
	/// </summary>
	private IEnumerator DoFloatExtraTrisMessage(int newTriCount, string description, float holdTime, float countUpTimeMax)
	{
		GameObject newObj = UnityEngine.Object.Instantiate<GameObject>(this.m_ExtraTrisLabelTemplate.gameObject, this.m_RoundTrisCounter.transform.position, this.m_ExtraTrisLabelTemplate.transform.rotation);
		UnityEngine.Object.Destroy(newObj, 2f);
		newObj.transform.parent = this.m_ExtraTrisLabelTemplate.transform.parent;
		newObj.transform.localScale = Vector3.one;
		newObj.transform.localPosition = Vector3.zero;
		newObj.SetActive(true);
		newObj.GetComponent<UILabel>().text = description;
		yield return new WaitForSeconds(holdTime);
		newObj.SendMessage("OnPress", true);
		yield return new WaitForSeconds(0.25f);
		float countUpTime = Math.Min((float)(newTriCount - this.m_TriCountUpCurrentValue) * 0.1f, countUpTimeMax);
		this.CountUpTrisOnLabel(this.m_RoundTrisCounter, this.m_TriCountUpCurrentValue, newTriCount, countUpTime);
		// Storing the new value makes the next call count up from where this one ended.
		this.m_TriCountUpCurrentValue = newTriCount;
		this.m_RoundTrisCounter.SendMessage("OnClick");
		// Waiting for the whole count keeps successive messages from overlapping.
		yield return new WaitForSeconds(countUpTime);
		yield break;
	}

	/// <summary>
	/// Stopping the label's coroutines first means only one count-up drives a label at a time.
	/// Running the new one on the label lets it outlive the caller.
	/// </summary>
	public void CountUpTrisOnLabel(UILabel label, int startCount, int targetCount, float lerpTime)
	{
		label.StopAllCoroutines();
		label.StartCoroutine(this.DoCountUpTrisOnLabel(label, startCount, targetCount, lerpTime));
	}

	/// <summary>
	/// Plays the tick sound at most once per m_TriCountUpSoundDelay seconds and reuses one
	/// StringBuilder for the text. With lerpTime 0, timeLeft goes negative and the division gives
	/// negative infinity, so t clamps to 1 and the target is shown after one frame.
	/// </summary>
	private IEnumerator DoCountUpTrisOnLabel(UILabel label, int startCount, int targetCount, float lerpTime)
	{
		StringBuilder labelHelper = new StringBuilder();
		float timeLeft = lerpTime;
		float timeSinceSound = 0f;
		while (timeLeft >= 0f)
		{
			timeSinceSound += Time.deltaTime;
			if (timeSinceSound > this.m_TriCountUpSoundDelay && this.m_TriCountUpSound)
			{
				AudioSource fxGenerator = Camera.main.GetComponent<AudioSource>();
				this.ThePlayer().MusicGenerator().PlayOneShotFX(this.m_TriCountUpSound, fxGenerator, 1f);
				timeSinceSound = 0f;
			}
			yield return null;
			timeLeft -= Time.deltaTime;
			float t = Mathf.Clamp(1f - timeLeft / lerpTime, 0f, 1f);
			int countUpInt = (int)Mathf.Lerp((float)startCount, (float)targetCount, t);
			labelHelper.Length = 0;
			labelHelper.Append("tri-emoticon").Append(countUpInt.ToString("n0"));
			label.text = labelHelper.ToString();
		}
		label.text = "tri-emoticon" + targetCount.ToString("n0");
		yield return null;
		yield break;
	}

	/// <summary>
	/// The index is incremented before the first display, so with five lines they show in the order
	/// 1, 2, 3, 4, 0, 1 and so on, one every 3.25 s. This continues until endGameStats is null or
	/// OnDisable stops the coroutine.
	/// </summary>
	private IEnumerator DoStatsLabelUpdates()
	{
		this.endGameStatsIndex = 0;
		if (UnityEngine.Object.Equals(this.endGameRunStatsLabel, null))
		{
			Debug.Log("Couldn't find end game stats label!");
			yield break;
		}
		while (this.endGameStats != null)
		{
			// The modulo wraps the index back to 0 after the last line.
			this.endGameStatsIndex = (this.endGameStatsIndex + 1) % this.endGameStats.Length;
			this.endGameRunStatsLabel.gameObject.SendMessage("OnClick");
			yield return new WaitForSeconds(0.25f);
			this.endGameRunStatsLabel.text = this.endGameStats[this.endGameStatsIndex];
			yield return new WaitForSeconds(3f);
		}
		yield break;
	}

	private IEnumerator DoEndGameSequence()
	{
		// The buttons stay hidden until the end of the sequence, so the player cannot leave
		// partway through.
		this.m_RoundTrisParent.gameObject.SetActive(false);
		this.configureShipBtn.SetActive(false);
		this.mStoreBtn.SetActive(false);
		this.m_UpsellButtonRoot.SetActive(false);
		NGUIManager.ActivateCodeEvent("DeathScreen_Left_Activate");
		this.UpdateRoundStatsScreen(this.Game());
		base.StartCoroutine("DoStatsLabelUpdates");
		yield return new WaitForSeconds(1f);
		Player player = this.ThePlayer();
		NGUIManager.ActivateCodeEvent("DeathScreen_Right_Activate");
		// The incremented tip index is saved under "death_tip_index".
		this.nDeathTipIndex++;
		SaveGame.SetInt("death_tip_index", this.nDeathTipIndex);
		if (RaceTheSunHUD.Instance())
		{
			yield return base.StartCoroutine(this.DoObjectivesHint());
		}
		if (player)
		{
			// The level is read before and after the objectives are completed and the tris are
			// counted, so the hints can react to a level-up during this round.
			int startLevel = player.Stats().Level;
			player.StatsLogic().EndRoundFixObjectives(player.Stats());
			yield return base.StartCoroutine(this.objectivesPanel.DoCompleteObjectives());
			this.objectivesPanel.DoSwapObjectives();
			yield return base.StartCoroutine(this.WaitForTriCountUp());
			int endLevel = player.Stats().Level;
			player.StatsLogic().SaveToDisk(player.Stats(), true);
			if (endLevel > 1)
			{
				yield return base.StartCoroutine(this.DoStoreHint());
			}
			// The abilities hint appears only when this round crosses level 5. Going from 4 to 5
			// shows it, while going from 5 to 6 does not.
			if (endLevel >= 5 && startLevel < 5)
			{
				yield return base.StartCoroutine(this.DoAssignAbilitiesHint());
			}
			if (endLevel > 2)
			{
				yield return base.StartCoroutine(this.DoDailyChallengeHint());
			}
			this.objectivesPanel.UpdateSelectedAbilities(player);
		}
		else
		{
			this.configureShipBtn.SetActive(true);
			this.SetRankLabelText("Current Rank: #9", false);
		}
		// The low-framerate prompt appears at most once ever. It requires a measured framerate
		// below 45, quality setting 0 and no earlier warning, and the warning is saved once shown.
		bool warnedLowFPS = SaveGame.GetInt("WarnedLowFPS", 0) != 0;
		int quality = SaveGame.GetInt("Quality", 0);
		if (player && player.roundStats.m_MeasuredFramerate < 45f && quality == 0 && !warnedLowFPS)
		{
			NGUIManager.Instance().Dialog("Low Framerate", "We've detected a low framerate.\n\nEnable Optimized Mode (recommended)?\n\nNote: You can change this setting on the options screen any time.", DialogType.YES_NO, new GenericDialogMessage(GameState.Instance().OnClickOKLowQuality), null, new GenericDialogMessage(GameState.Instance().OnDeclineLowQuality));
			CylelinAnalytics.SendEvent("show_low_quality_dialog");
			warnedLowFPS = true;
			SaveGame.SetInt("WarnedLowFPS", 1);
		}
		this.mStoreBtn.SetActive(true);
		this.ActivatePlayAgainBtn();
		this.objectivesPanel.UpdateConfigureShipBtnVis();
		this.m_UpsellButtonRoot.SetActive(true);
		this.m_UpsellButtonRoot.SendMessage("OnClick");
		yield break;
	}
	/// <summary>
	/// The handlers are assigned with "=", not combined, so calling this again replaces them
	/// instead of stacking them. The play-again and home buttons are looked up by object name in
	/// the scene.
	/// </summary>
	public void ActivatePlayAgainBtn()
	{
		NGUIManager.ActivateCodeEvent("DeathScreen_RestartBtn_Activate");
		UIEventListener.Get(this.retryBtn).onClick = new UIEventListener.VoidDelegate(onClickGameOver_PlayAgain);
		GameObject playAgainObj = GameObject.Find("PlayAgainBtn");
		if (playAgainObj)
		{
			UIEventListener.Get(playAgainObj).onClick = new UIEventListener.VoidDelegate(onClickGameOver_PlayAgain);
			this.showPlayAgain = true;
			// Selection is not moved while the player screen or a highlight is showing, so the
			// player's current focus is not taken away.
			if (!this.showingPlayerScreen && !NGUIManager.isShowingHighlight)
			{
				NGUIManager.SetSelectedObject(playAgainObj);
			}
		}
		if (this.Game())
		{
			this.UpdateLeaderboardBTN();
		}
		UIEventListener.Get(GameObject.Find("HomeBtn")).onClick = new UIEventListener.VoidDelegate(this.onClick_Main);
		UIEventListener.Get(this.controlsToggleButton).onClick = new UIEventListener.VoidDelegate(this.onClickGameOver_ControlsToggle);
		this.UpdateControlsToggleLabel();
		if (GameState.IsVRMode())
		{
			this.controlsToggleButton.SetActive(true);
		}
		// In the demo, the retry label shows the number of remaining lives.
		if (IAPManager.IsLimitedDemo())
		{
			this.resetBtnLabel.text = GameState.Instance().mDemoLives.ToString();
		}
	}
	/// <summary>
	/// Returns the play-again button only once ActivatePlayAgainBtn has set showPlayAgain at the
	/// end of the sequence.
	/// </summary>
	public override GameObject GetDefaultSelectedButton()
	{
        if (this.showPlayAgain)
        {
            return this.playAgainBtn;
        }
		return null;
	}

	private int nDeathTipIndex;

	public NGUIScreen_ObjectivesPanel objectivesPanel;

	public UILabel scoreLabel;

	private bool initialized;

	private bool gotNewHighScore;

	private bool showingPlayerScreen;

	private bool showedObjectivesHint;

	public bool submittedScore;

	public bool shouldCalculateRank;

	public GameObject configureShipBtn;

	public GameObject mStoreBtn;

	public GameObject playAgainBtn;

	public GameObject retryBtn;

	public GameObject leaderboardBtn;

	public GameObject shareBtn;

	public GameObject m_UpsellButtonRoot;

	public AudioClip m_TriCountUpSound;

	/// <summary>
	/// Minimum number of seconds between tick sounds during a tri count-up.
	/// </summary>
	public float m_TriCountUpSoundDelay = 0.05f;

	/// <summary>
	/// Value the round tri counter currently shows, and the starting point for the next count-up
	/// step.
	/// </summary>
	public int m_TriCountUpCurrentValue;

	public Transform m_RoundTrisParent;

	public UILabel m_RoundTrisCounter;

	public UILabel m_ExtraTrisLabelTemplate;

	/// <summary>
	/// Labels for the daily collectibles, indexed by collectible number. The completion message
	/// reads entries 0 to 2.
	/// </summary>
	private string[] m_DailyRewardEmoticons = new string[]
	{
		"daily_emoticon00",
		"daily_emoticon01",
		"daily_emoticon02"
	};

	public UILabel rankLabel;

	public UILabel countdownLabel;

	public UILabel endGameRunStatsLabel;

	public UILabel endGameEpitaph;

	public UILabel totalTris;

	public Transform dailyChallengeFocus;

	public UILabel highscoreBanner;

	public GameObject controlsToggleButton;

	public UILabel controlsToggleLabel;

	public UILabel resetBtnLabel;

	public GameObject resetImage;

	public GameObject fullVersionBtn;

	public UILabel fullVersionLabel;

	private bool showPlayAgain;

	/// <summary>
	/// Lines cycled by DoStatsLabelUpdates, which keeps running while this is non-null.
	/// </summary>
	private string[] endGameStats;

	private int endGameStatsIndex;

	private string[] specialOfferText;

	private int offerIndex;

	/// <summary>
	/// True while DoTriCountUp runs. WaitForTriCountUp watches it and clears it on skip.
	/// </summary>
	private bool m_CountingTris;

	/// <summary>
	/// Starts as GS_Unititialized, so the first time game over is reached, the end sequence runs.
	/// </summary>
	private CurrentGameState lastGameState = CurrentGameState.GS_Unititialized;
}
