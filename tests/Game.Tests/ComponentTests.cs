using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

// Issue 7: the components the menu does not open, driven through their callers' entry points.
public class ComponentTests
{
    /// <summary>
    /// The test reads the count of "Button:Add Event" as the number of event panes drawn, one
    /// button per pane.
    /// </summary>
    static int Count(string control) { return IMGUIHost.Controls.Count(c => c == control); }

    [Fact]
    public void EventEditor_PickerAddsSelectableChild_PanePathHasBackWhenPanesAreHidden()
    {
        GameHost.Start(TestData.NewDir());
        var editor = ScriptableObject.CreateInstance<GameEventEditor>();
        editor.CreateNew();
        GameEventGroup root = editor.eventContainer.rootGroup;
        float w = 800;
        // The lambda reads w when it runs, so later assignments to w change the width of every
        // pass after them.
        Action draw = () => IMGUIHost.Pass(() => editor.DrawContent(w, 600));

        // Each click is queued and taken by the next pass, so every ClickButton below is followed
        // by one draw.
        IMGUIHost.ClickButton("Add Event");
        draw();
        IMGUIHost.ClickButton("GameEventGroup"); // the picker's (panes are disabled)
        draw();
        GameEventBase child = Assert.Single(root.children);
        // The picker's click added the root's only child, and that child's button in the root pane
        // carries the same label.
        IMGUIHost.ClickButton("GameEventGroup"); // now the root pane's child button
        draw();
        Assert.Same(child, root.GetSelectedChild());
        draw();
        // This is counted after a further pass, which lays out the root and its selected child as
        // two panes at width 800.
        Assert.Equal(2, Count("Button:Add Event"));

        child.AddChild(typeof(GameEventGroup));
        child.SetSelectedChild(0);
        draw(); // root, child, grandchild: only two panes fit below 950
        Assert.Equal(2, Count("Button:Add Event"));
        Assert.Contains("Button:<-Back", IMGUIHost.Controls);
        // 1000 is above the 950 mark, so root, child and grandchild each get a pane.
        w = 1000;
        draw();
        Assert.Equal(3, Count("Button:Add Event"));
        Assert.DoesNotContain("Button:<-Back", IMGUIHost.Controls);

        // The width returns to 800 before the click because the pass at 1000 drew no back button;
        // the next pass at 800 draws it and takes the click.
        w = 800;
        IMGUIHost.ClickButton("<-Back");
        draw();
        Assert.Null(child.GetSelectedChild()); // the deepest level with a selection lets it go
        Assert.Same(child, root.GetSelectedChild());
        draw();
        // With the grandchild let go, the path is just root and child, which fits at 800.
        Assert.DoesNotContain("Button:<-Back", IMGUIHost.Controls);

        GameEventBase deepest = child; // a path of seven levels, more than the five first scroll offsets
        for (int level = 2; level < 7; level++)
        {
            // Five loop passes (levels 2 to 6) each add a group under the deepest node and select
            // it. IndexOf is needed because child still holds the earlier grandchild, so the new
            // group is its second child.
            deepest.SetSelectedChild(deepest.children.IndexOf(deepest.AddChild(typeof(GameEventGroup))));
            deepest = deepest.GetSelectedChild();
        }
        draw();
        // Width 800 still shows two panes however deep the selected path is.
        Assert.Equal(2, Count("Button:Add Event"));
    }

    [Fact]
    public void NumericFields_KeepUnparsableTextAndZeroTheValue()
    {
        GameHost.Start(TestData.NewDir());
        object owner = new object();
        float f = 2; int i = 5;
        var v = new Vector3Serialized(1, 2, 3);
        bool intChanged = false, vecChanged = false;
        // Text fields count in drawn order: speed is 0, count is 1, and pos's x, y and z are 2, 3
        // and 4.
        Action draw = () => IMGUIHost.Pass(() =>
        {
            GameEventEditor.DoGUIFloat("speed", ref f, owner);
            intChanged = GameEventEditor.DoGUIInt("count", ref i, owner);
            vecChanged = GameEventEditor.DoGUIVector("pos", ref v);
        });

        // Index 3 is pos's y field, so only one axis gets a bad text.
        IMGUIHost.SetTextField(0, "2x");
        IMGUIHost.SetTextField(1, "5y");
        IMGUIHost.SetTextField(3, "2z");
        draw();
        Assert.Equal(0, i);
        Assert.True(intChanged);
        draw();
        Assert.Equal(0f, f);
        Assert.True(vecChanged);
        Assert.Equal(new[] { 0f, 0f, 0f }, new[] { v.x, v.y, v.z }); // one bad axis zeroes all three
        // The fields keep the typed texts 2x, 5y and 2z, while x and z still show 1 and 3 even
        // though v is now all zeros.
        Assert.Equal(new[] { "TextField:2x", "TextField:5y", "TextField:1", "TextField:2z", "TextField:3" },
            IMGUIHost.Controls.Where(c => c.StartsWith("TextField")));
    }

    [Fact]
    public void ColorPicker_AppliesLiveUntilOk()
    {
        GameHost.Start(TestData.NewDir());
        var c = new ColorSerialized(10, 20, 30, 255);
        Action draw = () => IMGUIHost.Pass(() => { GameEventEditor.DoGUIColor("Tint", ref c); GameEventEditor.DoColorPicker(800, 600); });

        IMGUIHost.ClickButton(""); // the swatch
        draw();
        Assert.True(GameEventEditor.DrawingOverlay());
        // Going by the result checked below, slider 0 sets red and slider 3 sets alpha; green and
        // blue keep 20 and 30.
        IMGUIHost.SetSlider(0, 200);
        IMGUIHost.SetSlider(3, 128);
        draw();
        // The new values reach c while the picker is still open, before Ok.
        Assert.Equal((200, 20, 30, 128), (c.r, c.g, c.b, c.a));
        IMGUIHost.ClickButton("Ok");
        draw();
        Assert.False(GameEventEditor.DrawingOverlay());
        // Once Ok has closed the overlay, a queued slider value no longer reaches c.
        IMGUIHost.SetSlider(0, 5);
        draw();
        Assert.Equal(200, c.r);
    }

    /// <summary>
    /// Each row is read after three seconds of a round: region equals 0, distance is not below 0
    /// and stays under 1e9, score is above 10, and speed does not compare above -1.
    /// </summary>
    [Theory]
    [InlineData("region", CompareType.Equals, 0, true)]
    [InlineData("distance", CompareType.LessThan, 0, false)]
    [InlineData("region", CompareType.LessThanOrEqualTo, 0, true)]
    [InlineData("score", CompareType.MoreThan, 10, true)]
    [InlineData("distance", CompareType.MoreThanOrEqualTo, 1e9f, false)]
    [InlineData("speed", CompareType.MoreThan, -1, false)]
    public void Condition_ComparesTheRoundsVariable(string name, CompareType compare, float value, bool expected)
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        var c = new GameEventCondition { variableName = name, compareType = compare, numberValue = value };
        Assert.False(c.Evaluate()); // no round: no variables
        // Tap gives false when nothing named or labelled PLAY is found or input is disabled.
        Assert.True(h.Tap("PLAY"));
        h.Wait(3);
        Assert.Equal(expected, c.Evaluate());
    }

    /// <summary>
    /// With no conditions, All gives true and Any gives false. "FT" fails under All on its first
    /// condition, while "TF" passes under Any on its first.
    /// </summary>
    [Theory]
    [InlineData(CombineType.All, "", true)]
    [InlineData(CombineType.Any, "", false)]
    [InlineData(CombineType.All, "FT", false)]
    [InlineData(CombineType.Any, "TF", true)]
    public void ConditionList_CombinesAllOrAny(CombineType combine, string results, bool expected)
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        h.Tap("PLAY");
        var list = new GameEventConditionList { combineType = combine };
        foreach (char r in results)
            list.conditions.Add(new GameEventCondition { variableName = "region", compareType = r == 'T' ? CompareType.Equals : CompareType.MoreThan });
        Assert.Equal(expected, list.EvaluateConditions());
    }

    /// <summary>
    /// Returns a copy read back from the XML and hands out the XML text, so callers can check both
    /// the markup and what survives.
    /// </summary>
    static T RoundTrip<T>(T value, out string xml)
    {
        var s = new XmlSerializer(typeof(T));
        var sw = new StringWriter();
        s.Serialize(sw, value);
        return (T)s.Deserialize(new StringReader(xml = sw.ToString()));
    }

    [Fact]
    public void WorldData_XmlRoundTrip()
    {
        var pattern = new ChunkSpawnPattern { mMinStage = 1, mMaxStage = 4, mStageFrequency = 0.5f, mNextPatternUserInput = 3 };
        // The disabled flag is set before writing; the asserts below find it false after reading
        // back.
        pattern.spawnObjects.Add(new WorldObj(517, 2) { disabled = true });
        string xml;
        ChunkSpawnPattern back = RoundTrip(new SpawnPatternCollection { mPatterns = new List<ChunkSpawnPattern> { pattern } }, out xml).mPatterns.Single();
        Assert.Contains("loc=\"517\" class=\"2\"", xml);
        // mNextPatternUserInput 3 comes back as nextPatternIdx 2.
        Assert.Equal((1, 4, 0.5f, 2), (back.mMinStage, back.mMaxStage, back.mStageFrequency, back.nextPatternIdx));
        WorldObj o = back.spawnObjects.Single();
        Assert.Equal((517, 2, false), (o.gridIdx, o.classIdx, o.disabled));

        Assert.Equal(new Vector3(1, -2, 3), RoundTrip(new Vector3Serialized(1, -2, 3), out xml).ToVector());
        ColorSerialized c = RoundTrip(new ColorSerialized(255, 128, 0, 255), out xml);
        Assert.Contains("r=\"255\" g=\"128\" b=\"0\" a=\"255\"", xml);
        // Byte channels 0 to 255 map to 0 to 1, so 255 gives 1 and 128 gives 128/255, about 0.502.
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), c.ToColor());
        GameObjectLink l = RoundTrip(new GameObjectLink(GameObjectType.NamedObject, "gate"), out xml);
        Assert.Equal((GameObjectType.NamedObject, "gate"), (l.type, l.optionalObjectName));
        // A default link writes no optionalObjectName attribute.
        l = RoundTrip(new GameObjectLink(), out xml);
        Assert.DoesNotContain("optionalObjectName", xml);
        Assert.Equal((GameObjectType.EventSource, ""), (l.type, l.optionalObjectName));
    }

    [Theory]
    [InlineData("", "Must choose a file name.")]
    [InlineData("my.world", "Invalid Characters!")]
    [InlineData("taken", "a file with that name already exists. Please pick another name:")]
    [InlineData("fresh", "")]
    public void ValidateFileName_Errors(string name, string expected)
    {
        GameHost.Start(TestData.NewDir());
        Directory.CreateDirectory(GameState.USER_DEFAULT_WORLD_DIR);
        // This file makes the "taken" row collide with an existing world.
        File.WriteAllText(Path.Combine(GameState.USER_DEFAULT_WORLD_DIR, "taken.xml"), "<x/>");
        string error;
        Assert.Equal(expected == "", GameUtilities.ValidateFileName(name, out error));
        Assert.Equal(expected, error);
    }

    [Theory]
    [InlineData(3, 0)]
    [InlineData(-4, 2)]
    public void Wrap_BringsNumbersIntoRange(int number, int expected)
    {
        Assert.Equal(expected, GameUtilities.Wrap(number, 0, 2));
    }

    /// <summary>
    /// A null parent leaves the object at the root; the parent setter keeps the world position.
    /// </summary>
    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.parent = parent ? parent.transform : null;
        return go;
    }

    [Fact]
    public void ListPopulator_AssignsEachDataKind_AndChainsKeys()
    {
        GameHost.Start(TestData.NewDir());
        GameObject list = Child("list", null, typeof(UIGrid), typeof(UIKeyNavigation));
        var nav = list.GetComponent<UIKeyNavigation>();
        GameObject above = Child("above", null, typeof(UIKeyNavigation));
        nav.onUp = above;
        nav.onDown = Child("below", null);
        nav.onRight = Child("side", null);
        GameObject prefab = Child("item", list); // taken out of the list
        var kinds = new[] { typeof(UILabel), typeof(UISprite), typeof(UITexture), typeof(Transform) };
        var lookup = new[] { "name", "icon", "pic", "badge" }.Select((id, k) =>
            new NGUI_ListPopulator.ListItemLookup { id = id, objectLink = Child(id, prefab, kinds[k]) }).ToArray();
        Texture2D tex = new Texture2D(1, 1), old = new Texture2D(1, 1);
        // The prefab's texture starts as old, so a row without "pic" shows whether it is left
        // alone.
        lookup[2].objectLink.GetComponent<UITexture>().mainTexture = old;
        var populator = list.AddComponent<NGUI_ListPopulator>();
        populator.prefabItem = prefab;
        populator.itemLookup = lookup;

        // Row 0 sets every id, with a null picture and a false badge; row 1 sets only picture and
        // badge; row 2 sets nothing.
        populator.SetListData(new List<Hashtable>
        {
            new Hashtable { { "name", "Basic" }, { "icon", "star" }, { "pic", null }, { "badge", false } },
            new Hashtable { { "pic", tex }, { "badge", true } },
            new Hashtable(),
        });
        Assert.Equal(3, list.transform.childCount);
        Transform[] items = Enumerable.Range(0, 3).Select(i => list.transform.GetChild(i)).ToArray();
        T Part<T>(int i, string id) where T : Component { return items[i].Find(id).GetComponent<T>(); }
        Assert.Equal(("Basic", "star"), (Part<UILabel>(0, "name").text, Part<UISprite>(0, "icon").spriteName));
        // A null value clears the texture, tex replaces it, and a missing key keeps old.
        Assert.Equal(new Texture[] { null, tex, old }, items.Select((t, i) => Part<UITexture>(i, "pic").mainTexture));
        // false hides the badge and true shows it; with no value it stays active as in the prefab.
        Assert.Equal(new[] { false, true, true }, items.Select((t, i) => Part<Transform>(i, "badge").gameObject.activeSelf));

        UIKeyNavigation[] keys = items.Select(t => t.GetComponent<UIKeyNavigation>()).ToArray();
        // The items chain vertically: the first goes up to above, each goes down to the next, and
        // the last goes down to the list's own onDown.
        Assert.Equal(new[] { above, items[0].gameObject, items[1].gameObject }, keys.Select(k => k.onUp));
        Assert.Equal(new[] { items[1].gameObject, items[2].gameObject, nav.onDown }, keys.Select(k => k.onDown));
        Assert.All(keys, k => Assert.Same(nav.onRight, k.onRight));
        Assert.Same(items[0].gameObject, above.GetComponent<UIKeyNavigation>().onDown);
    }

    [Fact]
    public void Tabs_ActivateTabMovesDepthsAndShowsThePage()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        // The label sits one depth over its sprite; Depths lists label then sprite, in creation
        // order.
        NGUI_Tab Tab(string name, int depth)
        {
            GameObject go = Child(name, null);
            Child("label", go, typeof(UILabel)).GetComponent<UIWidget>().depth = depth + 1;
            Child("sprite", go, typeof(UISprite)).GetComponent<UIWidget>().depth = depth;
            var tab = go.AddComponent<NGUI_Tab>();
            tab.page = Child(name + "Page", null);
            return tab;
        }
        NGUI_Tab a = Tab("TabA", 4), b = Tab("TabB", 7);
        a.page.SetActive(false);
        GameObject managerGo = Child("tabs", null);
        // The manager stays inactive until tabs and defaultTabIdx are set.
        managerGo.SetActive(false);
        var manager = managerGo.AddComponent<NGUI_TabManager>();
        manager.tabs = new[] { a, b };
        manager.defaultTabIdx = 0;
        managerGo.SetActive(true); // the default tab comes to the front
        int[] Depths(NGUI_Tab t) { return t.GetComponentsInChildren<UIWidget>().Select(w => w.depth).ToArray(); }
        // The starting depths 4 and 7 are not kept: the front tab gets label 3 and sprite 2, the
        // back tab 0 and -1.
        Assert.Equal(new[] { 3, 2 }, Depths(a));
        Assert.Equal(new[] { 0, -1 }, Depths(b));
        Assert.Equal((true, false), (a.page.activeSelf, b.page.activeSelf));

        h.Wait(0.1f);
        Assert.True(h.Tap("TabB"));
        Assert.Equal(new[] { 0, -1 }, Depths(a));
        Assert.Equal(new[] { 3, 2 }, Depths(b));
        Assert.Equal((false, true), (a.page.activeSelf, b.page.activeSelf));
    }

    [Fact]
    public void CylelinUser_KeepsSessionBestPerWorld_RanksAndResets()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        CylelinUser user = CylelinUser.Instance();
        Func<long, string, bool> submit = (score, world) => user.SubmitHighscore(score, world, null, null);
        Assert.False(submit(500, "Basic")); // logged out
        user.loginState = LoginState.LoggedIn;
        CylelinUser.parseUser = new CylelinUser.CustomParseUser { objectId = "u1" };
        Assert.False(submit(500, "Basic")); // no round in a world with leaderboards
        Assert.True(h.Tap("PLAY"));
        Assert.True(submit(500, "Basic"));
        // 300 is below Basic's session best of 500, so it is refused, while Apocalypse keeps its
        // own best.
        Assert.False(submit(300, "Basic"));
        Assert.True(submit(300, "Apocalypse"));
        Assert.True(submit(600, "Basic"));
        Assert.Equal(new Dictionary<string, long> { { "Basic", 600 }, { "Apocalypse", 300 } }, user.thisSessionBestScoresPerMode);
        user.ResetDailyHighscoreRecords();
        // After the reset, Basic's best is gone, so even 100 is accepted.
        Assert.True(submit(100, "Basic"));

        user.highscores_single = new List<Highscore_Single> { new Highscore_Single { username = "ann", score = 900 }, new Highscore_Single { username = "bob", score = 800 } };
        List<Hashtable> rows = user.PopulateHighscoreData(10);
        // The argument 10 offsets the ranks, so the first row is #11.
        Assert.Equal(new[] { "ann 900 #11", "bob 800 #12" }, rows.Select(r => r["username"] + " " + r["score"] + " " + r["ranklabel"]));
    }

    [Fact]
    public void WorldsScreen_ListsWorlds_AdRestoresLives_BrowsesAndPlaysTheSelectedOne()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        NGUIScreen_Worlds worlds = NGUIManager.Instance().screen_Worlds;
        PurchaseInventorySave.SetInt("DemoLives", 0, true);
        GameState.Instance().SetupDemoLives();
        worlds.EnableScreenWithMode(WorldBrowseMode.Menu);
        h.Wait(0.1f);
        Assert.True(h.Tap("Watch ad to Play")); // no lives left: the ad gives them back
        h.Wait(1);
        // Show ends lines with Environment.NewLine, so \r is dropped to match lines ending in \n
        // on every platform.
        string shown = h.Show().Replace("\r", "");
        // The two-space indent and the line end make each label match its whole text.
        foreach (string line in new[] { "name: Basic", "name: Apocalypse", "name: Labyrinth", "worldNameLabel: Basic", "label: PLAY", "label: LEADERBOARD" })
            Assert.Contains("  " + line + "\n", shown);

        h.Hold(KeyCode.RightArrow, 0.2f); // the Horiz axis browses
        // A 0.2-second hold moves one world on, from Basic to Apocalypse.
        Assert.Equal("Apocalypse", worlds.worldNameLabel.text);
        Assert.True(h.Tap("PLAY"));
        GameState game = GameState.Instance();
        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);
        Assert.Equal("Apocalypse", game.currentMasterWorldInfo.displayName);
        Assert.False(worlds.gameObject.activeSelf);
    }

    [Fact]
    public void VRControls_NoHeadset_ToggleCyclesAndSaves()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        Assert.False(GameState.IsVRMode());
        VRControls.LoadControlMode();
        Assert.Equal("Default", VRControls.GetControlModeDesc());
        // Toggling cycles Default (0), Head tilt (1), Head look (2) and back, saving each index
        // under VRControlMode.
        foreach (var (desc, saved) in new[] { ("Head tilt", 1), ("Head look", 2), ("Default", 0) })
        {
            VRControls.ToggleControls();
            Assert.Equal(desc, VRControls.GetControlModeDesc());
            Assert.Equal(saved, SaveGame.GetInt("VRControlMode"));
        }
        // A mode saved directly is picked up by LoadControlMode; the game-over label is checked
        // against it.
        SaveGame.SetInt("VRControlMode", 2);
        VRControls.LoadControlMode();
        h.Tap("PLAY");
        h.Hold(KeyCode.LeftArrow, 10);
        NGUIScreen_GameOver over = NGUIManager.Instance().screen_GameOver;
        Assert.Equal("Head look", over.controlsToggleLabel.text);
        Assert.False(over.controlsToggleButton.activeSelf); // no headset: no toggle
    }

    [Fact]
    public void PerformanceTester_TogglesFogAndAddsBuildings()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        // Fog starts on so that the click shows as a change to false.
        RenderSettings.fog = true;
        var tester = new GameObject("tester").AddComponent<PerformanceTester>();
        tester.buildingPrefabs = new[] { new GameObject("Tower") };
        // Each Wait runs frames after a queued click so that a GUI pass can take it.
        h.Wait(0.05f);
        IMGUIHost.ClickButton("Toggle Fog");
        h.Wait(0.05f);
        Assert.False(RenderSettings.fog);
        IMGUIHost.ClickButton("Add 100 Buildings");
        h.Wait(0.05f);
        // The prefab itself is named Tower, so only the 100 instances, named Tower(Clone), are
        // counted.
        Assert.Equal(100, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "Tower(Clone)"));
    }
}
