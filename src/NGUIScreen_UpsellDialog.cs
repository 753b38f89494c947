/*
 * Offers the full-version purchase or an ad for extra lives once lives run out. Enabling fills
 * both labels, logs an analytics event and, with auto countdown on, fills a bar over
 * AUTOPLAY_COUNTDOWN seconds before playing the ad as if clicked. Both choices hand off to the
 * game-over screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUIScreen_UpsellDialog : NGUIScreen_Base
{
	public float AUTOPLAY_COUNTDOWN = 5.0f;
	public bool 	m_AutoCountDownAd = false;
	public UILabel 	mPriceLabel;
	public UILabel	mLivesCountLabel;

	public UISprite m_CountDownSprite;	private int 	m_CountdownSpriteDefaultWidth;

	public override void OnEnable ()
	{
		base.OnEnable ();

		// Cached once because the width is zeroed below; reading it on a later enable would get
		// the zeroed width.
		if (m_CountdownSpriteDefaultWidth == 0)
			m_CountdownSpriteDefaultWidth = m_CountDownSprite.width;

		NGUIManager.SetSelectedObject(null);


		mPriceLabel.text = IAPManager.GetProductPriceString(IAPManager.FULLVERSION_PRODUCTID);
		mLivesCountLabel.text = "WATCH AD\n+" + GameState.LIVES.ToString();

		CylelinAnalytics.SendEvent("No_Lives_Left");

		m_CountDownSprite.width = 0;

		if (m_AutoCountDownAd)
		{
			StartCoroutine(DoCountDown());
		}else
		{
			m_CountDownSprite.gameObject.SetActive(false);
		}

	}

	public void OnClickBuy()
	{
		// Halts the countdown so the ad cannot start during a purchase.
		StopAllCoroutines();
		m_CountDownSprite.width = 0;

		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			CylelinAnalytics.StartAppPurchase("upsell_" + IAPManager.FULLVERSION_PRODUCTID);
			IAPManager.InitiateProductPurchase(IAPManager.FULLVERSION_PRODUCTID,  NGUIManager.Instance().screen_GameOver.PurchaseComplete);
		}
		else
			NGUIManager.Instance().Dialog("Error","Internet is not available.", DialogType.OK, null, null, null);
	}

	IEnumerator DoCountDown()
	{
		float time = 0;
		while (time < AUTOPLAY_COUNTDOWN)
		{
			time += Time.deltaTime;
			yield return null;
			// Bar grows with elapsed time, e.g. 2.5 of 5 seconds on a 200-wide sprite gives 100.
			m_CountDownSprite.width = (int) (m_CountdownSpriteDefaultWidth * (time/AUTOPLAY_COUNTDOWN));
		}

		OnClickWatchAd();
	}

	public void OnClickWatchAd()
	{
		gameObject.SetActive(false);
		NGUIManager.Instance().screen_GameOver.WatchAdEndGame();
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
	}
}
