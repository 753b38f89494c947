/*
 * Shows the worlds of one browse mode as the platform reports them and lets the player step
 * through them. EnableScreenWithMode collects the worlds and fills the name list, and ShowSelected
 * redraws name, buttons and preview for the current index. Browsing, a change of demo lives or a
 * finished preview download redraws again. Play checks the demo lives before asking GameState to
 * enter the selected world.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Browses the worlds of a WorldBrowseMode: the list of names, the selected world's name, preview
/// and buttons (from the platform). Left/right (swipe or the Horiz axis) change the selection.
/// </summary>
public class NGUIScreen_Worlds : NGUIScreen_Base, IHorizontalDraggable
{
    public NGUI_ListPopulator worldList;
    public NGUI_ListPopulator buttonList;
    public UITexture previewTexture;
    public UILabel worldNameLabel;
    public HorizontalBrowserInput browserInput;

    WorldBrowseMode mMode;
    List<WorldInfo> mWorlds = new List<WorldInfo>();
    int mSelected;
    Vector3 mPreviewHome;
    int mShownLives;

    public void EnableScreenWithMode(WorldBrowseMode mode)
    {
        mMode = mode;
        mSelected = 0;
        mPreviewHome = previewTexture.transform.localPosition;
        mWorlds.Clear();
        // The list built next holds only the worlds this callback has added by the time
        // DownloadUGCWorldInfos returns.
        Platform.DownloadUGCWorldInfos(mode, info => mWorlds.Add(info));

        List<Hashtable> names = new List<Hashtable>();
        foreach (WorldInfo info in mWorlds)
            names.Add(new Hashtable() { { "name", WorldName(info) } });
        worldList.SetListData(names);

        ShowSelected();
        EnableScreen();
    }

    WorldInfo Selected()
    {
        // Null when the index is past the end, e.g. with no worlds.
        return mSelected < mWorlds.Count ? mWorlds[mSelected] : null;
    }

    static string WorldName(WorldInfo info)
    {
        return string.IsNullOrEmpty(info.displayName) ? info.localFile.name : info.displayName;
    }

    void ShowSelected()
    {
        // Recording the lives lets Update redraw once when they change.
        mShownLives = GameState.Instance().mDemoLives;
        WorldInfo world = Selected();
        previewTexture.mainTexture = null;
        worldNameLabel.text = (world != null) ? WorldName(world) : "";
        buttonList.SetListData((world != null) ? Platform.GetButtonDataForWorldInfo(world, mMode) : new List<Hashtable>());

        if (world != null)
        {
            // Runs as a coroutine on GameState, not this screen; the preview is set only if that
            // world is still selected, so a late download for an earlier pick is dropped.
            GameState.Instance().StartCoroutine(Platform.PrecacheWorldInfoDetails(world, delegate (WorldInfo info)
            {
                if (info == Selected())
                    previewTexture.mainTexture = info.previewTexture;
            }));
        }
    }

    public override void BrowseLeft()
    {
        Browse(-1);
    }

    public override void BrowseRight()
    {
        Browse(1);
    }

    void Browse(int step)
    {
        // With no worlds the wrap range would be 0 to -1, so nothing moves.
        if (mWorlds.Count == 0)
            return;

        mSelected = GameUtilities.Wrap(mSelected + step, 0, mWorlds.Count - 1);
        ShowSelected();
    }

    public void UpdateOffset(Vector3 offset)
    {
        // Drag offsets are relative to the position saved in EnableScreenWithMode, so they don't
        // accumulate.
        previewTexture.transform.localPosition = mPreviewHome + offset;
    }

    public void OnClick_Play(GameObject src)
    {
        GameState.Instance().SetupDemoLives();
        // With no lives left in a limited demo, the upsell screen opens instead of the round.
        if (GameState.Instance().mDemoLives <= 0 && IAPManager.IsLimitedDemo())
        {
            NGUIManager.Instance().screen_Upsell.EnableScreen();
            return;
        }

        CylelinAnalytics.StartPlaying();
        GameState.Instance().EnterGameMode(Selected(), null, delegate ()
        {
            // Both menus are hidden only once EnterGameMode calls back.
            gameObject.SetActive(false);
            NGUIManager.Instance().screen_Launch.gameObject.SetActive(false);
        }, null);
    }

    // The launch screen's ad restores the lives; the buttons follow them.
    public void OnClick_WatchAd(GameObject src)
    {
        NGUIManager.Instance().screen_Launch.OnClick_WatchAd(src);
    }

    void Update()
    {
        if (GameState.Instance().mDemoLives != mShownLives)
            ShowSelected();
    }

    public void OnClick_Leaderboard(GameObject src)
    {
        GameState.Instance().ActivateLeaderboard(Selected());
    }
}
