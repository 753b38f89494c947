/*
 * Builds the whole menu UI in code at Awake and serves as its singleton. Each screen is an
 * inactive child whose public fields are filled by reflection with new child objects, which take
 * captions, parents, list prefabs and click handlers from the static name tables. Once built, it
 * forwards dialog requests to the dialog screen and finds the topmost screen through
 * NGUIScreen_Base's stack. It also steers UICamera selection with an optional lock and shows a
 * highlight label that a tap dismisses. Instance() is null until Awake has run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Holds the menu screens. The scene is not written: Awake builds each screen as a child tree
// with a child for every widget its public fields name.
public class NGUIManager : MonoBehaviour
{
    public NGUIScreen_Launch screen_Launch;
    public NGUIScreen_GameOver screen_GameOver;
    public NGUIScreen_UpsellDialog screen_Upsell;
    public NGUIScreen_ObjectivesPanel screen_Objectives;
    public NGUIScreen_Worlds screen_Worlds;
    public NGUIScreen_Base screen_Player;
    public NGUIScreen_Base screen_Options;
    public NGUIScreen_IAPStore screen_Store;
    public NGUIScreen_GenericDialog screen_Dialog;

    public CurrentGameState mCurrentState;

    /// <summary>
    /// Static so code without an instance can read it; Awake resets it, since statics outlive a
    /// reloaded scene.
    /// </summary>
    public static bool isShowingHighlight;

    private static NGUIManager mInstance;
    /// <summary>
    /// While this button is active in the hierarchy, SetSelectedObject refuses every other object.
    /// </summary>
    private GameObject mLockedButton;
    private GameObject mHighlightTarget;
    private UILabel mHighlightLabel;
    /// <summary>
    /// Screens in build order; Populate's screen-field lookup takes the first match in this order.
    /// </summary>
    private List<NGUIScreen_Base> mScreens = new List<NGUIScreen_Base>();

    // Buttons by object name, with their captions.
    private static readonly Dictionary<string, string> Captions = new Dictionary<string, string>
    {
        { "privacy", "Privacy Policy" }, { "datasettings", "Data Settings" }, { "terms", "Terms of Use" },
        { "acceptTerms", "Accept" }, { "NewsletterBtn", "Newsletter" },
        { "DiscordBtn", "Discord" }, { "TwitterBtn", "Twitter" }, { "FacebookBtn", "Facebook" },
        { "WatchAdBtn", "Watch Ad" }, { "okButton", "OK" }, { "cancelButton", "Cancel" }, { "noButton", "No" },
        { "BackBtn", "Back" }, { "HomeBtn", "Home" }, { "configureShipBtn", "Change Ship" }, { "mStoreBtn", "Store" },
        { "PlayAgainBtn", "Play Again" }, { "retryBtn", "Retry" }, { "leaderboardBtn", "Leaderboard" },
        { "shareBtn", "Share" }, { "UpgradeBtn", "Upgrade" }, { "fullVersionBtn", "Full Version" },
        { "BuyBtn", "Buy" }, { "CloseBtn", "Close" }
    };

    // Objects that sit under another one of their screen, by name.
    private static readonly Dictionary<string, string> ParentOf = new Dictionary<string, string>
    {
        { "splashScreenLabel", "splashScreen" }, { "privacy", "privacyScreen" }, { "datasettings", "privacyScreen" },
        { "terms", "privacyScreen" }, { "acceptTerms", "privacyScreen" }, { "latestNewsList", "newsRootObj" },
        { "fetchingNewsLabel", "newsRootObj" }, { "okButton", "buttonGrid" }, { "cancelButton", "buttonGrid" },
        { "noButton", "buttonGrid" }, { "resetBtnLabel", "PlayAgainBtn" }, { "fullVersionLabel", "fullVersionBtn" },
        { "controlsToggleLabel", "controlsToggleButton" }, { "m_RoundTrisCounter", "m_RoundTrisParent" },
        { "m_ExtraTrisLabelTemplate", "m_RoundTrisParent" }
    };

    /// <summary>
    /// Field names whose object gets another name; e.g. playAgainBtn becomes PlayAgainBtn, so it
    /// takes the "Play Again" caption and receives resetBtnLabel as a child.
    /// </summary>
    private static readonly Dictionary<string, string> Renames = new Dictionary<string, string>
    {
        { "playAgainBtn", "PlayAgainBtn" }, { "scoreLabel", "ScoreLabel" }
    };

    private static readonly HashSet<string> Inactive = new HashSet<string> { "gamerTextBtnKeys", "m_ExtraTrisLabelTemplate" };

    // Objects that game over sends OnClick / OnPress to play their tweens (art); a listener receives them.
    private static readonly HashSet<string> Tweened = new HashSet<string>
    {
        "rankLabel", "m_RoundTrisParent", "m_ExtraTrisLabelTemplate", "m_RoundTrisCounter", "totalTris", "endGameRunStatsLabel", "m_UpsellButtonRoot"
    };

    // List item ids of each list populator field.
    private static readonly Dictionary<string, string[]> ListIds = new Dictionary<string, string[]>
    {
        { "modeList", new[] { "buttonName" } }, { "latestNewsList", new[] { "headline", "text", "image" } },
        { "m_StoreItems", new[] { "item_name", "item_desc", "item_icon", "item_cost" } },
        { "worldList", new[] { "name" } }, { "buttonList", new[] { "label" } }
    };

    /// <summary>
    /// Null until an NGUIManager's Awake runs; the latest Awake wins.
    /// </summary>
    public static NGUIManager Instance()
    {
        return mInstance;
    }

    void Awake()
    {
        mInstance = this;
        isShowingHighlight = false;
        // The stack is static and would otherwise keep screens of a previous manager.
        NGUIScreen_Base.mStack.Clear();

        // Screens are built inactive and in this order, which mScreens keeps. Every screen exists
        // before any is populated, so screen fields can be linked, and the launch screen, built
        // first, is populated before the others that read its modeList.
        screen_Launch = Build<NGUIScreen_Launch>("LaunchScreen");
        screen_GameOver = Build<NGUIScreen_GameOver>("GameOverScreen");
        screen_Upsell = Build<NGUIScreen_UpsellDialog>("UpsellScreen");
        screen_Objectives = Build<NGUIScreen_ObjectivesPanel>("ObjectivesScreen");
        screen_Worlds = Build<NGUIScreen_Worlds>("WorldsScreen");
        screen_Player = Build<NGUIScreen_Base>("PlayerScreen");
        screen_Options = Build<NGUIScreen_Base>("OptionsScreen");
        screen_Store = Build<NGUIScreen_IAPStore>("StoreScreen");
        // A direct child of the manager, not of a screen, and hidden at first; tapping it ends the
        // highlight.
        mHighlightLabel = Child(transform, "HighlightLabel", false).AddComponent<UILabel>();
        UIEventListener.Get(mHighlightLabel.gameObject).onClick = go => EndScreenHighlight();
        screen_Dialog = Build<NGUIScreen_GenericDialog>("DialogScreen");

        foreach (NGUIScreen_Base screen in mScreens)
        {
            Populate(screen);
            // The objectives panel shows beside the game over screen, whose back button goes home.
            if (screen != screen_Launch && screen != screen_Dialog && screen != screen_Objectives)
            {
                // BackBtn has a caption, so it gets a button and label. Hiding a screen runs its
                // OnDisable, which takes it off the stack.
                GameObject back = Child(screen.transform, "BackBtn");
                back.AddComponent<NGUI_SpecialKeyBinding>();
                UIEventListener.Get(back).onClick = (screen == screen_GameOver) ? (UIEventListener.VoidDelegate)(go => screen.SendMessage("onClick_Main", go))
                    : go => screen.gameObject.SetActive(false);
            }
        }

        NGUIScreen_Launch launch = screen_Launch;
        OnClick(launch, "NewsletterBtn", go => launch.OnNewsLetterBtn());
        OnClick(launch, "DiscordBtn", go => launch.OnDiscordBtn());
        OnClick(launch, "TwitterBtn", go => launch.OnTwitterBtn());
        OnClick(launch, "FacebookBtn", go => launch.OnFacebookBtn());
        // OnClick_WatchAd already has the VoidDelegate signature, so it is bound directly.
        OnClick(launch, "WatchAdBtn", launch.OnClick_WatchAd);

        NGUIScreen_GameOver gameOver = screen_GameOver;
        // HomeBtn only gets its caption and button here; this method sets no click handler on it.
        Child(gameOver.transform, "HomeBtn");
        // mStoreBtn and configureShipBtn were made by Populate from the game over screen's fields,
        // so they exist here.
        UIEventListener.Get(gameOver.mStoreBtn).onClick = go => gameOver.OnClickStore();
        UIEventListener.Get(gameOver.configureShipBtn).onClick = go =>
        {
            gameOver.SendMessage("OnClickGameOver_PlayerScreen");
            screen_Player.EnableScreen();
        };
        UIEventListener.Get(Child(gameOver.m_UpsellButtonRoot.transform, "UpgradeBtn")).onClick = go => screen_Upsell.EnableScreen();

        NGUIScreen_UpsellDialog upsell = screen_Upsell;
        OnClick(upsell, "BuyBtn", go => upsell.OnClickBuy());
        OnClick(upsell, "WatchAdBtn", go => upsell.OnClickWatchAd());
        OnClick(upsell, "CloseBtn", go => upsell.OnClickClose());

        // Populate has already given m_StoreItems its item prefab, on which this click handler is
        // set.
        UIEventListener.Get(screen_Store.m_StoreItems.prefabItem).onClick = screen_Store.OnSelectItem;
    }

    private T Build<T>(string name) where T : NGUIScreen_Base
    {
        T screen = Child(transform, name, false).AddComponent<T>();
        mScreens.Add(screen);
        return screen;
    }

    // A new child object; a button name gets a caption label.
    private static GameObject Child(Transform parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Set before parenting; an inactive object hides its whole subtree, as with the screens
        // and list prefabs.
        go.SetActive(active);
        go.transform.parent = parent;
        string caption;
        if (Captions.TryGetValue(name, out caption))
        {
            go.AddComponent<UIButton>();
            go.AddComponent<UIKeyNavigation>();
            // "Label" has no caption, so the recursion stops after one level.
            Child(go.transform, "Label").AddComponent<UILabel>().text = caption;
        }
        return go;
    }

    // A child for every GameObject / Component field of the screen; screen fields point at the screens.
    private void Populate(NGUIScreen_Base screen)
    {
        List<GameObject> made = new List<GameObject>();
        foreach (FieldInfo f in screen.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            // Fields declared outside this assembly are skipped, and abstract types too, since
            // AddComponent can't create them.
            if (f.DeclaringType.Assembly != typeof(NGUIManager).Assembly || t.IsAbstract)
            {
                continue;
            }
            if (t.IsSubclassOf(typeof(NGUIScreen_Base)))
            {
                // Links the first screen in build order that is an instance of the field's type,
                // or null if none is built.
                f.SetValue(screen, mScreens.Find(s => t.IsInstanceOfType(s)));
            }
            else if (f.Name == "modeListContainerGrid")
            {
                // Relies on screen_Launch having been populated already, which build order gives
                // every screen after it.
                f.SetValue(screen, screen_Launch.modeList.gameObject);
            }
            else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                string name;
                // The object takes the field's name or its Renames entry, and starts inactive if
                // the field is listed in Inactive.
                GameObject go = Child(screen.transform, Renames.TryGetValue(f.Name, out name) ? name : f.Name, !Inactive.Contains(f.Name));
                made.Add(go);
                if (Tweened.Contains(f.Name))
                {
                    go.AddComponent<UIEventListener>();
                }
                object value = go;
                if (t == typeof(Transform))
                {
                    value = go.transform;
                }
                else if (t != typeof(GameObject))
                {
                    // A component Child already added, such as UIButton for a captioned name, is
                    // reused rather than added again.
                    value = go.GetComponent(t) ?? go.AddComponent(t);
                }
                f.SetValue(screen, value);
                if (value is NGUI_ListPopulator)
                {
                    // ListIds must hold the name of every list populator field, or this lookup
                    // throws KeyNotFoundException.
                    SetupList((NGUI_ListPopulator)value, ListIds[f.Name]);
                }
                else if (value is HorizontalBrowserInput)
                {
                    ((HorizontalBrowserInput)value).listener = screen;
                }
            }
        }
        // Reparenting waits until every field object exists, since a parent may come later in
        // field order. Find looks only at the screen's direct children, and a name it doesn't find
        // gives a null parent, the scene root.
        foreach (GameObject go in made)
        {
            string parent;
            if (ParentOf.TryGetValue(go.name, out parent))
            {
                go.transform.parent = screen.transform.Find(parent);
            }
        }
    }

    // A grid and an inactive item prefab (kept under the manager) with a child per item id.
    private void SetupList(NGUI_ListPopulator list, string[] ids)
    {
        // The prefab sits under the manager, not the list, and stays inactive, so it never shows
        // itself; e.g. latestNewsList gets latestNewsListItem with children headline, text and
        // image.
        list.gameObject.AddComponent<UIGrid>();
        GameObject prefab = Child(transform, list.name + "Item", false);
        prefab.AddComponent<UIButton>();
        if (list.name == "modeList")
        {
            prefab.AddComponent<UIButtonKeys>();
        }
        list.prefabItem = prefab;
        list.itemLookup = new NGUI_ListPopulator.ListItemLookup[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            GameObject item = Child(prefab.transform, ids[i]);
            // image gets a UITexture, item_icon a UISprite, every other id a UILabel; objectPath
            // is the bare id because each item is a direct child of the prefab.
            item.AddComponent(ids[i] == "image" ? typeof(UITexture) : ids[i] == "item_icon" ? typeof(UISprite) : typeof(UILabel));
            list.itemLookup[i] = new NGUI_ListPopulator.ListItemLookup { objectLink = item, id = ids[i], objectPath = ids[i] };
        }
    }

    private static void OnClick(NGUIScreen_Base screen, string name, UIEventListener.VoidDelegate handler)
    {
        GameObject go = Child(screen.transform, name);
        UIEventListener.Get(go).onClick = handler;
    }

    public void Dialog(string title, string message, DialogType type, GenericDialogMessage onOK = null, GenericDialogMessage onCancel = null, GenericDialogMessage onNo = null)
    {
        screen_Dialog.DoDialog(title, message, type, onOK, onCancel, onNo);
    }

    public void DialogWithInput(string title, string message, bool showOK, bool showCancel, StringDialogMessageValidate onOK, GenericDialogMessage onCancel)
    {
        screen_Dialog.DoDialogWithInput(title, message, showOK, showCancel, onOK, onCancel);
    }

    public void DialogClose()
    {
        // Hiding the dialog runs its OnDisable, which removes it from the screen stack.
        screen_Dialog.gameObject.SetActive(false);
    }

    public bool DialogIsActive()
    {
        return screen_Dialog.gameObject.activeSelf;
    }

    public static bool DrawingDialog()
    {
        return mInstance && mInstance.DialogIsActive();
    }

    // The dialog while it shows, else the last screen shown.
    public static NGUIScreen_Base TopMostScreen()
    {
        // The dialog wins wherever it sits in the stack, e.g. when a screen was enabled after it;
        // the result is null on an empty stack.
        if (mInstance && NGUIScreen_Base.mStack.Contains(mInstance.screen_Dialog))
        {
            return mInstance.screen_Dialog;
        }
        return NGUIScreen_Base.StackTop();
    }

    public void DoAutoSelect()
    {
        NGUIScreen_Base top = TopMostScreen();
        if (top)
        {
            SetSelectedObject(top.GetDefaultSelectedButton());
        }
    }

    public static void SetSelectedObject(GameObject go)
    {
        // Requests for any other object are dropped while the locked button is active in the
        // hierarchy; a hidden or destroyed lock no longer blocks.
        if (mInstance && mInstance.mLockedButton && mInstance.mLockedButton.activeInHierarchy && go != mInstance.mLockedButton)
        {
            return;
        }
        UICamera.selectedObject = go;
    }

    public static GameObject SelectedObject()
    {
        return UICamera.selectedObject;
    }

    public void LockSelectionToButton(GameObject go)
    {
        mLockedButton = go;
        SetSelectedObject(go);
    }

    public void UnlockButtonSelection()
    {
        mLockedButton = null;
    }

    // The hint ends when its target is hidden (its screen closed).
    void Update()
    {
        // A destroyed target counts as hidden, since Unity's bool test is false for it.
        if (isShowingHighlight && !(mHighlightTarget && mHighlightTarget.activeInHierarchy))
        {
            EndScreenHighlight();
        }
    }

    // Shows the hint text until the player taps it.
    public void DoScreenHighlight(GameObject target, string text, bool b, float f)
    {
        mHighlightTarget = target;
        mHighlightLabel.text = text;
        mHighlightLabel.gameObject.SetActive(true);
        isShowingHighlight = true;
    }

    public void EndScreenHighlight()
    {
        mHighlightLabel.gameObject.SetActive(false);
        isShowingHighlight = false;
    }

    public static void UpdateLabel(string objectName, string text)
    {
        // GameObject.Find returns only active objects, so a hidden label or a missing object
        // leaves nothing changed.
        GameObject go = GameObject.Find(objectName);
        UILabel label = go ? go.GetComponent<UILabel>() : null;
        if (label)
        {
            label.text = text;
        }
    }

    public static void DeleteAllChildren(GameObject go)
    {
        Transform t = go.transform;
        // Destroy is deferred to the end of the frame, so each child is detached first; otherwise
        // childCount would not fall and the loop would never end. Deactivating hides it for the
        // rest of the frame.
        while (t.childCount > 0)
        {
            Transform child = t.GetChild(t.childCount - 1);
            child.gameObject.SetActive(false);
            child.parent = null;
            Destroy(child.gameObject);
        }
    }

    // UI animations are art: the name is printed.
    public static void ActivateCodeEvent(string name)
    {
        Debug.Log("[UI] animation " + name);
    }
}
