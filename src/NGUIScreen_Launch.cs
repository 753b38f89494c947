using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;


public class NGUIScreen_Launch : NGUIScreen_Base, LatestNewsListener
{
    public static bool showingLaunchScreen = true;

    // Modes List
    public GameObject modeButtonPrefabObject;

    // Editor button
    public GameObject editorModeButton;

    // unity logo
    public GameObject unityLogo;

    // Latest News
    public NGUI_ListPopulator latestNewsList;

    // Modes List
    public NGUI_ListPopulator modeList;
    public GameObject modeListContainerGrid;

    // Splash Screen
    public GameObject splashScreen;
    public UILabel splashScreenLabel;
    public UILabel mPlayLabel;
	
	// Privacy Policy
	public GameObject privacyScreen;
	public UIButton privacy;
	public UIButton datasettings;
	public UIButton terms;
	public UIButton acceptTerms;
	public static int PRIVACY_VERSION = 2;
    private bool urlOpened;
	
	// status label at the bottom of the screen;
	public UILabel statusLabel;
	
	private bool initialized;
	
	// Variables to control what happens with the news, status, and version after startup.
	private bool newsFetched;
	private bool checkedVersion;
	
	// Latest News objects.
	public UILabel fetchingNewsLabel;
	
	public string[] newsClickURLs;

	public GameObject rightPanelMarker;
	public GameObject leftAnchor;
    public GameObject newsRootObj;

	public UITexture introtextureGUI;
	
	private float holdInputResetTime;

    public UIButtonKeys gamerTextBtnKeys;
    public UILabel gamerText;
    public UIGrid panelCenteringGrid;

    void Update()
	{
		if (Input.GetKey(KeyCode.C) && !NGUIManager.Instance().DialogIsActive())
		{
			holdInputResetTime += Time.deltaTime;
			// If we hold C for 3 seconds, input config is lost.
			if (holdInputResetTime > 3.0f)
			{
				RTSInput.ResetAllInputs();
				NGUIManager.Instance().Dialog("Notice.", "Input bindings have been reset. Bindings can be configured in Options screen.",
			    DialogType.OK, null, null, null);
			}
		}
		else
		{
			holdInputResetTime = 0;
		}
	}

	void NotifyResolutionChange()
	{
	}

    public void DoStartupInit()
    {
        this.gameObject.SetActive(true);
        StartCoroutine(DoSplashScreenSequence());
        UpdateMenuButtons();
    }

    public override void OnEnable()
    {
        if (Input.GetJoystickNames().Length == 0)
        {
            UICamera.currentScheme = UICamera.ControlScheme.Touch;
        }
		NotifyResolutionChange();
		UpdateStatusMessage();
		UpdateMenuButtons();
        initialized = true;
        base.OnEnable();
    }
	
	void OnClickAcceptTerms(GameObject go)
	{
		SaveGame.SetInt("acceptedTerms", PRIVACY_VERSION);
		SaveGame.Save(false, false, false);
		privacyScreen.SetActive(false);
	}

	private void OpenUrl(string url)
	{
		urlOpened = true;
		Application.OpenURL(url);
	}

	private void OpenDataPrivacyUrl(GameObject go)
	{
		DataPrivacy.FetchPrivacyUrl(
			OpenUrl, OnFailure);
	}

	private void OnFailure(string reason)
	{
		Debug.LogWarning(string.Format("Failed to get data privacy url: {0}", reason));
	}
	
	void onClickTerms(GameObject go)
	{
		Application.OpenURL("http://studio.example/terms-of-use/");
	}
	
	void OnClickPrivacy(GameObject go)
	{
		Application.OpenURL("http://studio.example/privacy/");
	}
	
	private IEnumerator AnimateLoadingLabel()
	{
		StringBuilder sb = new StringBuilder(10);
		while (true)
		{
			sb.Length = 0;
			sb.Append("Loading");
			for (int i = 0; i < 5; ++i)
			{
				sb.Append(".");
				splashScreenLabel.text = sb.ToString();
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
	
	private IEnumerator DoSplashScreenSequence()
	{
		if (unityLogo != null)
		{
			unityLogo.SetActive(false);
		}
		
		UICamera.disableInput = true;
		yield return null;
		
		if (splashScreen != null)
		{
			splashScreen.SetActive(true);
		}
		splashScreenLabel.text = "Loading...";
    }

    public void FadeOutSplashScreen()
    {
		privacyScreen.SetActive(false);
		
		if (SaveGame.GetInt("acceptedTerms", 0) != PRIVACY_VERSION)
		{
			privacyScreen.SetActive(true);

			UIEventListener.Get(privacy.gameObject).onClick = OnClickPrivacy;
			UIEventListener.Get(terms.gameObject).onClick = onClickTerms;
			UIEventListener.Get(datasettings.gameObject).onClick = OpenDataPrivacyUrl;
			UIEventListener.Get(acceptTerms.gameObject).onClick = OnClickAcceptTerms;
		}
		
		UpdateStatusMessage();
		StopCoroutine("AnimateLoadingLabel");
		if ( UnityEngine.Debug.isDebugBuild ) Debug.Log("Fading out splash screen..");
		UICamera.disableInput = false;
		NGUIManager.ActivateCodeEvent("SplashScreen_Fade");
		NGUIManager.Instance().DoAutoSelect();
    }
    
    public void OnSplashScreenDone()
    {
        Destroy(splashScreen);

        showingLaunchScreen = false;
    }

    public void OnNewsRetrieved(List<NewsItem> newsItems)
    {
        fetchingNewsLabel.gameObject.SetActive(false);
        newsFetched = true;
        
        newsClickURLs = new string[newsItems.Count];
        List<Hashtable> dataList = new List<Hashtable>();
        for (int i = 0; i < newsItems.Count; i++)
        {
            Hashtable itemData = new Hashtable();
            itemData["headline"] = newsItems[i].title;
            itemData["text"] = newsItems[i].description;
            itemData["image"] = newsItems[i].imageURL;
            newsClickURLs[i] = newsItems[i].clickURL;

            dataList.Add(itemData);
        }
        latestNewsList.SetListData(dataList);

        if(newsItems.Count==0)
        {
            newsRootObj.SetActive(false);
            panelCenteringGrid.Reposition();
        }
    }
	
	public void OnNewsLoadedImage(int newsItemIndex, Texture2D image)
	{
	}

    public void OnNewsFailed(string errorCode)
    {
        fetchingNewsLabel.gameObject.SetActive(true);
        fetchingNewsLabel.text = "Couldn't Load News.";
    }

    public void OnNewsItemClicked(GameObject obj)
    {
        int clickedIndex = int.Parse(obj.name);
        if (newsClickURLs != null && newsClickURLs.Length > clickedIndex)
        {
            if (newsClickURLs[clickedIndex] != null)
            {
                RaceTheSunHUD.DoOpenURL(newsClickURLs[clickedIndex]);
            }
        }
    }

    private void PopulateNewsList()
    {
		GameState gs = Game();
		List<Hashtable> dataList = new List<Hashtable>();
		string apiKey = "rts";
		string skuCode = GameState.GetSkuCode();
		if (gs)
		{
			fetchingNewsLabel.gameObject.SetActive(true);
			fetchingNewsLabel.text = "Loading News...";
			NewsFetcher.Get("http://news.studio.example/LatestNews/News.php", apiKey, skuCode, 10.0f, this);
            NewsFetcher.Instance().gameObject.transform.parent = GameState.Instance().persistentObjectRoot;
        }
		else
		{
			Hashtable itemData = new Hashtable();
			itemData["headline"] = "BIG NEWS ITEM!";
			itemData["text"] = "Hey, here's some really big news! Did you guys know Race The Sun is coming in August?!";
			itemData["image"] = "http://img715.imageshack.us/img715/556/racethesunscreenshot.png";
			dataList.Add(itemData);
            latestNewsList.SetListData(dataList);
		}
    }
	
	public void OnServerDateUpdated()
    {
        UpdateStatusMessage();
    }

	void AddButtonData(List<Hashtable> allData, string buttonKey, UIEventListener.VoidDelegate callback)
	{
		Hashtable modeData = new Hashtable();
        modeData["buttonName"] = StringManager.GetString(buttonKey);
        modeData["OnClick"] = callback;
        allData.Add(modeData);
	
	}

    public void UpdateMenuButtons()
    {
		int showEditor = 0;
		bool showQuit = false;

		List<Hashtable> allData = new List<Hashtable>(8);

		if (GameState.Instance().mDemoLives <= 0 && IAPManager.IsLimitedDemo())
		{
			AddButtonData(allData, "menu_ad", OnClickedPlayButton);
		}
		else
		{
			AddButtonData(allData, "menu_play", OnClickedPlayButton);
		}
		
		AddButtonData(allData, "menu_ship", OnClickedPlayerShipButton);
		
		if (showEditor != 0)
		{
			AddButtonData(allData, "menu_editor", OnClickedEditorButton);
		}
#if !UNITY_IOS                
        AddButtonData(allData, "menu_store", OnClickedStoreButton);
#endif
        AddButtonData(allData, "menu_options", OnClickedOptionsButton);
		
		if (showQuit)
		{
			AddButtonData(allData, "menu_exit", OnClickedQuitButton);
		}
						
		modeList.SetListData(allData);

        if (gamerTextBtnKeys.gameObject.activeSelf)
        {
            UIButtonKeys gamerNameBtn = modeList.transform.GetChild(modeList.transform.childCount - 1).GetComponent<UIButtonKeys>();
            gamerNameBtn.onDown = gamerTextBtnKeys.gameObject;
            gamerTextBtnKeys.onUp = gamerNameBtn.gameObject;
            UIEventListener.Get(gamerTextBtnKeys.gameObject).onClick -= Platform.OnProfileClicked;
            UIEventListener.Get(gamerTextBtnKeys.gameObject).onClick += Platform.OnProfileClicked;
        }
    }

    void OnClickedStoreButton(GameObject obj)
    {
        NGUIManager.Instance().screen_Store.EnableScreen();
    }

    void OnClickGameCenterButton(GameObject obj)
    {
    }
	
	public override GameObject GetDefaultSelectedButton()
	{
		if (modeListContainerGrid.transform.childCount > 0)
		{
			return modeListContainerGrid.transform.GetChild(0).gameObject;
		}
		Debug.Log("NGUIScreen_Launch.GetDefaultSelectedButtion returning null!");
		return null;
	}

	void OnClickedPlayerShipButton(GameObject sourceObj)
	{
		NGUIManager.Instance().screen_Player.EnableScreen();
	}

    void ModWorldLaunched()
    {
        NGUIManager.Instance().DialogClose();
    }
    
    void ModWorldDownloadFailed(string failReason)
    {
        NGUIManager.Instance().Dialog(StringManager.GetString("promptHdr_Failed"), failReason,
            DialogType.OK, null, null, null);
    }

    // if the user clicks the ad button.
    public void OnClick_WatchAd(GameObject src)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            AdManager.ShowAd(AdManager.unskippable, AdFinished);
        }
        else
        {
            NGUIManager.Instance().Dialog("Error", "Internet is not available. Please wait 30 seconds...", DialogType.NO_BUTTONS, null, null, null);
            StartCoroutine(WaitForFakeAd());
        }
    }
    
    IEnumerator WaitForFakeAd()
    {
        yield return new WaitForSeconds(30f);
        NGUIManager.Instance().DialogClose();
        AdFinished(true, "");
        UpdateMenuButtons();
    }

    void AdFinished(bool success, string error)
    {
        if (success)
        {
            GameState.Instance().mDemoLives = GameState.LIVES;
            PurchaseInventorySave.SetInt("DemoLives", GameState.Instance().mDemoLives);
            SaveGame.SetLong("lifeSaveTime", System.DateTime.Now.Ticks);
            SaveGame.Save(false, false, false);
            UpdateMenuButtons();
        }
        else
        {
            NGUIManager.Instance().Dialog("Error", "Ads not available. Please wait 30 seconds...", 
                DialogType.NO_BUTTONS, null, null, null);
            StartCoroutine(WaitForFakeAd());
        }
    }

    void OnClickedPlayButton(GameObject sourceObj)
	{
		GameState.Instance().SetupDemoLives();
        if (GameState.Instance().mDemoLives <= 0 && IAPManager.IsLimitedDemo())
        {
            NGUIManager.Instance().screen_Upsell.EnableScreen();
        }
        else
        {

            CylelinAnalytics.StartPlaying();

            GameState.Instance().EnterGameMode(GameState.Instance().FindGameModeByFilename("Basic"), null, 
                delegate ()
            {
                this.gameObject.SetActive(false);
            }, null);
        }
        
    }

	void OnClickedEditorButton(GameObject sourceObj)
	{
		NGUIManager.Instance().screen_Worlds.EnableScreenWithMode(WorldBrowseMode.LevelEditor);
	}
	
	void OnClickedUserWorldsButton(GameObject sourceObj)
	{
        NGUIManager.Instance().screen_Worlds.EnableScreenWithMode(WorldBrowseMode.UserWorlds);
	}

    void OnClick_VisitWorkshop(GameObject obj)
    {
        
    }

	void OnClickedOptionsButton(GameObject sourceObj)
	{
		NGUIManager.Instance().screen_Options.EnableScreen();
	}

    void OnClickedQuitButton(GameObject sourceObj)
    {
        StartCoroutine(DoQuitSequence());
    }

    IEnumerator DoQuitSequence()
    {
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

	public void NotifyLoginChange()
	{
		UpdateStatusMessage();
	}
    
	public static void UpdateStatusMessage(float delay = 0f)
	{
		NGUIScreen_Launch launchScreen = NGUIManager.Instance().screen_Launch;
		GameState.Instance().StartCoroutine(launchScreen.UpdateStatusMsgDelayed(delay));
	}

    IEnumerator UpdateStatusMsgDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        string statusOutput = "";
        if (GameState.Instance() != null && Platform.IsInitialized())
        {
            statusOutput = Platform.GetStatusMessage();
            if (statusOutput.Length > 0)
            {
                statusOutput += ". ";
            }
        }
        else
        {
            Debug.LogWarning("UpdateStatusMsgDelayed called while platform not initialized.");
        }
        
        string version = GameState.VersionString;
		string productInfo = "";

        Debug.Log("Getting Bundle Version...");
#if UNITY_ANDROID && !UNITY_EDITOR
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager"))
        using (AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", Application.identifier, 0))
        {
            int versionNumber = packageInfo.Get<int>("versionCode");
            productInfo = "(build " + versionNumber + ")";
        }
#endif

        statusLabel.text = statusOutput + " Version:" + version + productInfo;
	}

    public void LoginFinished()
    {
        UpdateMenuButtons();
    }

    IEnumerator PostLoginDialogs()
    {
		bool checkingCountry = false;
		
        // fetch latest news.
        if (!newsFetched && Platform.SupportsLatestNews() && Platform.IsSignedIn() == true && !checkingCountry)
		{
			PopulateNewsList();
        }
		else
        {
			Debug.Log("No latest news");
            newsRootObj.SetActive(false);
		}

		Debug.Log("Finished version check. Checking save file version...");
        yield return StartCoroutine(CheckFileSaveReset());
    }

    IEnumerator CheckFileSaveReset()
    {
        if (SaveGame.saveVersionWasReset)
        {
            NGUIManager.Instance().Dialog(StringManager.GetString("promptHdr_SaveFileReset"),
                StringManager.GetString("promptMsg_SaveFileReset"),
                DialogType.OK, null, null, null);
            while (NGUIManager.Instance().DialogIsActive())
            {
                yield return null;
            }
        }
    }


    IEnumerator CheckForNewVersion()
    {
        GameState gs = Game();

        // If no Gamestate object or we've already checked the version, no need to open this dialog. 
        if (!gs || checkedVersion)
        {
            yield break;
        }

        NGUIManager.Instance().Dialog(StringManager.GetString("promptHdr_CheckUpdate"), StringManager.GetString("promptMsg_Wait"),
        DialogType.NO_BUTTONS, null, null, null);
        NGUIManager.Instance().DialogClose();

        if (gs.bNewVersionAvailable)
        {
            NGUIManager.Instance().Dialog(StringManager.GetString("promptHdr_Update"), StringManager.GetString("promptMsg_Update"),
                DialogType.OK_CANCEL, delegate ()
                {
                    RaceTheSunHUD.DoOpenURL("http://www.studio.example/my-account");
                }, null, null);
        }

        while (NGUIManager.DrawingDialog())
        {
            yield return null;
        }
    }

    public void OnNewsLetterBtn()
    {
        NGUIManager.Instance().DialogWithInput("Newsletter", "Enter your email to sign up for our newsletter",
             true, true,
            OnNewsletterOK,
            null);
    }
    
    string OnNewsletterOK(string email)
    {
        NGUIManager.Instance().Dialog("Newsletter", "Please wait...", DialogType.NO_BUTTONS, null, null, null);
        StartCoroutine(SendNewsLetterSignup(email));
		
		return "";
	}

    IEnumerator SendNewsLetterSignup(string email)
    { 
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("list", "NEWSLETTER_LIST_ID");
        form.AddField("boolean", "true");
        form.AddField("referrer", "gamelink://racethesunmobile");

        var www = UnityEngine.Networking.UnityWebRequest.Post(" https://studio.example/sendy/subscribe", form);
        www.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
        yield return www.Send();
        NGUIManager.Instance().DialogClose();
        if (www.isNetworkError)
        {
            Debug.Log(www.error);
            NGUIManager.Instance().Dialog("Newsletter", "Error: " + www.error, DialogType.OK, null, null, null);
        }
        else
        {
            if (www.downloadHandler.text != "1")
            {
                Debug.Log(www.downloadHandler.text);
                NGUIManager.Instance().Dialog("Newsletter", "Error: " + www.downloadHandler.text,
                                              DialogType.OK, null, null, null);
            }
            else
            {
                Debug.Log("Form upload complete! " + www.error);
                NGUIManager.Instance().Dialog("Newsletter", "Thanks for subscribing, check your email to confirm your subscription.",
                        DialogType.OK, null, null, null);
            }
        }
        www.Dispose();
        yield return null;
    }

    public void OnDiscordBtn()
    {
        Application.OpenURL("https://discord.gg/example");
    }
    
    public void OnTwitterBtn()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }
    
	public void OnFacebookBtn()
    {
		Application.OpenURL("https://www.facebook.com/ExampleStudio/");
    }

    public override void NotifyBecameTopmost()
    {
        base.NotifyBecameTopmost();
        UnityEngine.Input.backButtonLeavesApp = true;
    }
    public override void NotifyNotTopmost()
    {
        base.NotifyNotTopmost();
        UnityEngine.Input.backButtonLeavesApp = false;
    }
}
