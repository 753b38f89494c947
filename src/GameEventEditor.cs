/*
 * Draws the event editor with Unity's immediate-mode GUI and supplies static field editors that
 * events call while drawing their own panes. DrawContent follows each event's selected child from
 * the container's root group to build a path, draws up to the last three entries side by side, and
 * shows a type picker overlay that adds a child of the chosen type to the event that opened it.
 * The field helpers share static state: a scroll offset per picker, the colour picker's target and
 * working colour, and a text buffer keyed by object and property that holds typed numbers between
 * GUI passes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.ComponentModel;

public class GameEventEditor : ScriptableObject
{
    [System.NonSerialized]
    public GameEventsCollection eventContainer;
	
	private Vector2 eventTypesSliderPos = Vector2.zero;
	/// <summary>
	/// Tint for the entry matching the current value in picker lists and enum rows; each loop
	/// resets GUI.color after every button so only that one is tinted.
	/// </summary>
	static Color selectedEventColor = Color.gray;

    static Vector2 objectRefPickerOffset = Vector2.zero;
    static Vector2 audioRefPickerOffset = Vector2.zero;
    static Vector2 musicRefPickerOffset = Vector2.zero;
    /// <summary>
    /// Non-empty while the colour picker is open; with the array index (-1 when not in an array) it
    /// names the DoGUIColor field that receives colorPickerValue.
    /// </summary>
    static string SelectedColorPropertyTitle = "";
    static int SelectedColorPropertyArrayIndex = -1;
    static ColorSerialized colorPickerValue;

    /// <summary>
    /// One scroll position per path depth, so each pane keeps its own; DrawContent enlarges the
    /// array when the path is deeper and never shrinks it.
    /// </summary>
    static Vector2[] eventEditorScrollPos = new Vector2[5];
	static List<GameEventBase> eventEditingPath = new List<GameEventBase>();
	static bool showingEventTypePicker = false;
	static GameEventBase eventTypePickerTarget;

    private GameEventBase selectedEvent;

    /// <summary>
    /// Text typed into numeric fields, keyed by owner object and property name, so unparsable text
    /// stays on screen across GUI passes instead of being redrawn from the parsed number;
    /// SelectEvent empties it.
    /// </summary>
    static Dictionary<ObjectPropertyKey, string> mStringEditValues = new Dictionary<ObjectPropertyKey, string>();

    public static bool drawingMaterialPreview = false;

    static MaterialRef MaterialSelectorSelection;

    public void Init()
    {
        GameEventsCollection.InitializeEventTypes();
    }

	/// <summary>
	/// Modal overlay: a screen-sized box covers the panes and a centred 400 by 500 box lists the
	/// event types, e.g. w 1200 and h 800 put its top-left at 400, 150; picking one or pressing
	/// Cancel closes it.
	/// </summary>
	public void OnGUIEventTypes (float w, float h)
	{
		GUI.Box(new Rect(0,0,Screen.width,Screen.height), "");
                
		float boxWidth = 400;
		float boxHeight = 500;
		Rect r = new Rect(w / 2 - boxWidth/2, h / 2 - boxHeight/2, boxWidth, boxHeight);

		GUI.Box(r, "", "boxBG");


		GUILayout.BeginArea(r);

		GUILayout.Label("Add Event:");
		

		eventTypesSliderPos = GUILayout.BeginScrollView(eventTypesSliderPos, GUILayout.MaxWidth(boxWidth - 30));

		foreach(Type eventType in GameEventsCollection.allEventTypes)
		{
			// Only types deriving from GameEventBase get a button; GameEventBase itself and
			// unrelated types are skipped.
			if(eventType.IsSubclassOf(typeof(GameEventBase)))
			{
				if(GUILayout.Button(eventType.ToString()))
				{
					if(eventTypePickerTarget != null)
                    {
                        eventTypePickerTarget.AddChild(eventType);
                    }

					showingEventTypePicker = false;
				}
			}
		}

		GUILayout.EndScrollView();

		if(GUILayout.Button("Cancel"))
				showingEventTypePicker = false;
		
		GUILayout.EndArea();
	}
	
	public void DrawContent (float w, float h)
	{
        if (eventContainer == null)
        {
            return;
        }

        if (GameEventsCollection.allEventTypes == null)
            Init();

        eventEditingPath.Clear();
        
        GameEventBase p = eventContainer.rootGroup;
	    
        while(p != null)
        {
            eventEditingPath.Add(p);
            
            // The walk stops when an event has no selected child, so the last entry is the deepest
            // selection; the path is rebuilt every call, so changes made by panes on the last pass
            // show here.
            p = p.GetSelectedChild();
        }

        bool lastGUIState = GUI.enabled;

        // Disables every pane control while the type picker is open, so clicks reach only the
        // overlay.
        GUI.enabled = !showingEventTypePicker;

        int maxPanesToDraw = 3;

        if(w < 950)
            maxPanesToDraw = 2;

        // Draws only the deepest panes: a path of 5 with 3 panes starts at index 2, a path of 2
        // starts at 0. Widths under 950 allow only two panes.
        int beginIndex = Mathf.Max(0, eventEditingPath.Count-maxPanesToDraw);

        if (eventEditingPath.Count > eventEditorScrollPos.Length)
            Array.Resize(ref eventEditorScrollPos, eventEditingPath.Count);

        GUI.Box(new Rect(0,0,w,h), "");

		GUILayout.BeginHorizontal();

		float wSoFar = 0;
		for(int i = beginIndex; i < eventEditingPath.Count; ++i)
		{
			float editorWidth = 350;

			bool drawingGroupPane = eventEditingPath[i] is GameEventGroup;

			// Group panes get 300 pixels and any other event takes what is left of w; e.g. w 1000
			// after two group panes leaves 400.
			if(drawingGroupPane)
				editorWidth = 300;

			if(!drawingGroupPane)
				editorWidth = w - wSoFar;

			wSoFar += editorWidth;

			// A 2 pixel divider whose rect, read back by GetLastRect, places the pane's background
			// box just to its right.
			GUILayout.Box("", "dividerwhite", GUILayout.ExpandHeight(true), GUILayout.Width(2));

			var r = GUILayoutUtility.GetLastRect();
			

			GUI.Box(new Rect(r.x+r.width, r.y, editorWidth, r.height), "");

			GUILayout.BeginVertical(GUILayout.Width(editorWidth - 10));

            eventEditorScrollPos[i] = GUILayout.BeginScrollView(eventEditorScrollPos[i]);

			eventEditingPath[i].OnGUI();

			GUILayout.EndScrollView();

			GUILayout.EndVertical();
		}

		GUILayout.EndHorizontal();

		// Shown only when earlier panes are hidden, and inactive while the picker is open because
		// GUI.enabled is not yet restored. It walks up from the deepest entry and stops at the
		// first whose SetSelectedChild(-1) returns true.
		if(beginIndex != 0 && GUI.Button(new Rect(0,0,75,40), "<-Back"))
		{	
			for(int i = eventEditingPath.Count-1; i >=0; --i)
			{
				if(eventEditingPath[i].SetSelectedChild(-1))
					break;
			}
		}

        GUI.enabled = lastGUIState;

        if (showingEventTypePicker)
            OnGUIEventTypes(w, h);
    }
	
	public void DrawControls()
	{

    }

    void SelectEventGroup(GameEventBase theGroup)
    {
        this.selectedEvent = null;
    }

    /// <summary>
    /// Only a change of selection runs OnGUI_Selected and drops all buffered field text, so text
    /// typed for the previous event is not shown for this one.
    /// </summary>
    void SelectEvent(GameEventBase theEvent)
    {
        if (theEvent != selectedEvent) //OnEnable and OnDisable aren't being called. Need to force an intialization pass
        {
            theEvent.OnGUI_Selected();
            mStringEditValues.Clear();
        }

        this.selectedEvent = theEvent;
        
    }
	
	public static void ShowEventTypePicker(GameEventBase sourceEvent)
	{
		showingEventTypePicker = true;
		eventTypePickerTarget = sourceEvent;
	}
	
	public void CreateNew()
	{
		this.eventContainer = GameEventsCollection.CreateContainerInstance();
        this.selectedEvent = null;
	}
    
    public static WorldEditor GetEditor()
    {
        return GameState.Instance().editor;
    }

    void NotifySelectedSpawnable(int index)
    {
    }

    /// <summary>
    /// Lists every spawnable id in the asset library as a button in a 200 pixel scroll view; the
    /// one equal to objRef.objectID is tinted, and a click stores its id.
    /// </summary>
    public static void DoGUIObjectRef(string title, ref SpawnableObjectReference objRef)
    {
        GUILayout.Label(title);

        SpawnableRef[] allActors = GameState.Instance().mAssetLibrary.mSpawnables;
        
        objectRefPickerOffset = GUILayout.BeginScrollView(objectRefPickerOffset, GUILayout.Height(200));

        GUILayout.BeginVertical();

        foreach (SpawnableRef ar in allActors)
        {
			if(objRef.objectID == ar.id)
				GUI.color = selectedEventColor;
			
            if (GUILayout.Button(ar.id, "boxbg", GUILayout.Width(150)))
            {
                objRef.objectID = ar.id;
            }
			GUI.color = Color.white;
        }

        GUILayout.EndVertical();

        GUILayout.EndScrollView();
    }

    public static void DoGUIAudioReference(string title, ref string clipID)
    {
        GUILayout.Label(title);

        AudioRef[] allClips = GameState.Instance().mAssetLibrary.mAudioClips;
        
        audioRefPickerOffset = GUILayout.BeginScrollView(audioRefPickerOffset, GUILayout.Height(200));

        GUILayout.BeginVertical();

        foreach (AudioRef ar in allClips)
        {		
			if(clipID == ar.id)
				GUI.color = selectedEventColor;
			
            // The button is evaluated first so it is always drawn; when clipID is "" the first
            // clip is taken on the first iteration, giving an empty reference a default.
            if (GUILayout.Button(ar.id, "boxbg", GUILayout.Width(150)) || clipID == "")
            {
                clipID = ar.id;
            }
			GUI.color = Color.white;
        }

        GUILayout.EndVertical();

        GUILayout.EndScrollView();

    }

    public static void DoGUIMusicReference(string title, ref string clipID)
    {
        GUILayout.Label(title);

        AudioRef[] allClips = GameState.Instance().mAssetLibrary.mMusicClips;
        
        musicRefPickerOffset = GUILayout.BeginScrollView(musicRefPickerOffset, GUILayout.Height(200));

        GUILayout.BeginVertical();

        foreach (AudioRef ar in allClips)
        {		
			if(clipID == ar.id)
				GUI.color = selectedEventColor;
			
            if (GUILayout.Button(ar.id, "boxbg", GUILayout.Width(150)) || clipID == "")
            {
                clipID = ar.id;
            }
			GUI.color = Color.white;
        }

        GUILayout.EndVertical();

        GUILayout.EndScrollView();

    }


    public static void DoGUIGameObjectLink(string title, ref GameObjectLink link)
    {
        if (link.optionalObjectName == null)
        {
            Debug.LogWarning("Warning: GameObjectLink.optionalObjectName was null!");
            link.optionalObjectName = "";
        }

        GUILayout.BeginVertical();
        // DoGUIEnum edits a position among the enum's names, so this round trip relies on
        // GameObjectType values running 0, 1, 2 in declaration order.
        int val = (int)link.type;
        DoGUIEnum(title, ref val, typeof(GameObjectType));
        link.type = (GameObjectType)val;

        GUIContent content = new GUIContent("");
        GUILayoutUtility.GetRect( content, GUIStyle.none, GUILayout.Width(200));

        if (link.type == GameObjectType.NamedObject)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Object ID:");
            link.optionalObjectName = GUILayout.TextField(link.optionalObjectName, GUILayout.MinWidth(200));
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Draws one button per enum name, labelled with its Description text or name; a click sets val
    /// to that index, e.g. with val 1 the second button is tinted.
    /// </summary>
    public static void DoGUIEnum(string title, ref int val, Type enumType, bool displayVertical = false)
    {
        GUILayout.BeginVertical();
        GUILayout.Label(title);

        var names = Enum.GetNames(enumType);

        for (int i = 0; i < names.Length; ++i)
        {
            if (val == i)
                GUI.color = selectedEventColor;

            if (GUILayout.Button(EnumHelper.GetDescription((Enum)Enum.ToObject(enumType, i)), "boxBG"))
            {
                val = i;
            }
            GUI.color = Color.white;
        }

        GUILayout.EndVertical();

    }

    public static bool DrawingOverlay()
    {
        return SelectedColorPropertyTitle != "";
    }

    /// <summary>
    /// Draws the picker as window 0, centred in w by h and then shifted by the editor window's x;
    /// e.g. w 800 and h 600 give 275, 50 before the shift.
    /// </summary>
    public static void DoColorPicker(float w, float h)
    {
        if (SelectedColorPropertyTitle != "")
        {
            float boxWidth = 250;
            float boxHeight = 500;
                        
            Rect r = new Rect(w / 2 - boxWidth / 2, h / 2 - boxHeight / 2, boxWidth, boxHeight);
            r.x += WorldEditor.GetEditorWindowRect().x;


            GUI.Window(0, r, DrawColorPickerWindow, "", "boxbg");
        }
    }

    /// <summary>
    /// Shows a 250 pixel swatch tinted with colorPickerValue, then R, G, B and A sliders over 0 to
    /// 255; the int casts truncate, so 127.9 becomes 127. Ok only clears the title, leaving the
    /// field with what DoGUIColor last copied.
    /// </summary>
    static void DrawColorPickerWindow(int windowID)
    {
        Rect r = new Rect(0, 0, 250, 500);
        GUI.Box(r, "", "boxbg");

        GUILayout.BeginArea(r);

        GUILayout.BeginVertical();
        GUILayout.Label(SelectedColorPropertyTitle);

        Texture texture = RaceTheSunHUD.Instance().mFadeWhite;

        Rect tr = GUILayoutUtility.GetRect(250,250);

        GUI.color = colorPickerValue.ToColor();
        GUI.DrawTexture(tr, texture);
        GUI.color = Color.white;

        GUILayout.BeginHorizontal();
        GUILayout.Label("R");
        colorPickerValue.r = (int)GUILayout.HorizontalSlider(colorPickerValue.r, 0, 255, GUILayout.Width(150));
        GUILayout.Label("" + colorPickerValue.r);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("G");
        colorPickerValue.g = (int)GUILayout.HorizontalSlider(colorPickerValue.g, 0, 255, GUILayout.Width(150));
        GUILayout.Label("" + colorPickerValue.g);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("B");
        colorPickerValue.b = (int)GUILayout.HorizontalSlider(colorPickerValue.b, 0, 255, GUILayout.Width(150));
        GUILayout.Label("" + colorPickerValue.b);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("A");
        colorPickerValue.a = (int)GUILayout.HorizontalSlider(colorPickerValue.a, 0, 255, GUILayout.Width(150));
        GUILayout.Label("" + colorPickerValue.a);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        if (GUILayout.Button("Ok"))
        {
            SelectedColorPropertyTitle = "";
        }

        GUILayout.EndArea();

    }

    /// <summary>
    /// Buffers each component's text under the title plus x, y or z and this vector instance, and
    /// returns true when any component differs from its value on entry.
    /// </summary>
    public static bool DoGUIVector(string title, ref Vector3Serialized val)
    {
        GUILayout.Label(title);

        GUILayout.BeginHorizontal();

        float oldX = val.x;
        float oldY = val.y;
        float oldZ = val.z;
        string ctrlNameX = title + "x";
        string ctrlNameY = title + "y";
        string ctrlNameZ = title + "z";
        string vx = GetPropertyStringValue(ctrlNameX, val.x.ToString(), val);
        string vy = GetPropertyStringValue(ctrlNameY, val.y.ToString(), val);
        string vz = GetPropertyStringValue(ctrlNameZ, val.z.ToString(), val);

        // All three are parsed every call; if any fails, every component is zeroed and the row
        // turns red while the typed text stays buffered, e.g. "abc" in y gives 0, 0, 0.
        if (!float.TryParse(vx, out val.x) ||
            !float.TryParse(vy, out val.y) ||
            !float.TryParse(vz, out val.z)
            )
        {
            val.x = 0; val.y = 0; val.z = 0;
            GUI.color = Color.red;
        }

        GUI.contentColor = Color.red * 2;
        GUI.SetNextControlName(ctrlNameX + val.GetHashCode());
        SetPropertyStringValue(ctrlNameX, val, GUILayout.TextField(vx, GUILayout.MinWidth(60)));

        GUI.contentColor = Color.green * 2;
        GUI.SetNextControlName(ctrlNameY + val.GetHashCode());
        SetPropertyStringValue(ctrlNameY, val, GUILayout.TextField(vy, GUILayout.MinWidth(60)));

        GUI.contentColor = Color.blue * 2;
        GUI.SetNextControlName(ctrlNameZ + val.GetHashCode());
        SetPropertyStringValue(ctrlNameZ, val, GUILayout.TextField(vz, GUILayout.MinWidth(60)));

        GUI.color = Color.white;
        GUI.contentColor = Color.white;

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        return (oldX != val.x || oldY != val.y || oldZ != val.z);
    }

    /// <summary>
    /// A 30 pixel swatch button tinted with val; a click opens the picker for this title and index
    /// and seeds it with val.
    /// </summary>
    public static void DoGUIColor(string title, ref ColorSerialized val, int optionalPropertyArrayIndex = -1)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(title);

        Rect r = GUILayoutUtility.GetRect(30, 30);
        GUI.Box(r, "", "boxbg");
        
        GUI.color = val.ToColor();

        GUIContent content = new GUIContent(RaceTheSunHUD.Instance().mFadeWhite);

        if (GUI.Button(r, content, "colorpickbutton"))
        {
            SelectedColorPropertyTitle = title;
            SelectedColorPropertyArrayIndex = optionalPropertyArrayIndex;
            colorPickerValue = val;
        }

        GUI.color = Color.white;


        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        // While the picker targets this title and index, every call copies its colour into val,
        // which is how slider edits reach the field; the index separates array elements sharing a
        // title.
        if (SelectedColorPropertyTitle == title && SelectedColorPropertyArrayIndex == optionalPropertyArrayIndex)
            val = colorPickerValue;
    }

    /// <summary>
    /// The buffered text is parsed every call; on failure val becomes 0 and the field turns red,
    /// and because this buffer is never cleared here, "2.5x" stays shown until SelectEvent empties
    /// it.
    /// </summary>
    public static void DoGUIFloat(string title, ref float val, object parentObject)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(title, GUILayout.ExpandWidth(true));

        string valStr = GetPropertyStringValue(title, val.ToString(), parentObject);

        if (!float.TryParse(valStr, out val))
        {
            GUI.color = Color.red;
            val = 0;
        }

        valStr = GUILayout.TextField(valStr, GUILayout.MinWidth(60));

        SetPropertyStringValue(title, parentObject, valStr.ToString());

        GUI.color = Color.white;

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

    }

    /// <summary>
    /// Shows the main texture of the material found by id, or none, and on a click asks the editor
    /// to start a pick naming OnMaterialChanged on optionalCallbackObj.
    /// </summary>
    public static void DoGUIMaterial(string title, ref MaterialRef materialRef, UnityEngine.Component optionalCallbackObj = null)
    {
        GUILayout.BeginHorizontal();

        MaterialRefSerialized matRef = GameState.Instance().mAssetLibrary.FindMaterialRef(materialRef.id);
        Texture texture = null;

        if (matRef != null && matRef.material)
        {
            texture = matRef.material.GetTexture(matRef.mainTextureID);
        }

        if (GetEditor().DrawPickerIcon(texture, materialRef.id, title, false))
        {
            GetEditor().DoMaterialPick(optionalCallbackObj, "OnMaterialChanged", materialRef);
        }
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
    }

    //value type version (editing within a collection)
    public static bool DoGUIInt(string title, ref int val, object forObject, int minVal = -1000000, int maxVal = 1000000)
    {
        // Text is buffered only while it fails to parse; unchanged or valid text clears the entry
        // so val is shown on the next pass. E.g. editing 5 to 5a sets val 0 and buffers 5a; a
        // later pass that returns 5a unchanged clears it, and the field then shows 0. Returns true
        // when val changed.
        int oldVal = val;

        GUILayout.BeginHorizontal();

        GUILayout.Label(title);

        GUI.SetNextControlName(title + forObject.GetHashCode());

        string strVal = val.ToString();
        strVal = GetPropertyStringValue(title, strVal, forObject);
        string newStrVal = GUILayout.TextField(strVal, GUILayout.Width(50));
                
        if (newStrVal != strVal)
        {
            if (!int.TryParse(newStrVal, out val))
            {
                GUI.color = Color.red;
                val = 0;
                SetPropertyStringValue(title, forObject, newStrVal.ToString());
            }
            else
            {
                ClearPropertyStringValue(title, forObject);
            }
        }
        else
        {
            ClearPropertyStringValue(title, forObject);
        }

        GUI.color = Color.white;


        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        return (val != oldVal);
    }

    public static bool DoGUIBool(string title, ref bool val)
    {
        bool oldVal = val;

        GUILayout.BeginHorizontal();

        val = GUILayout.Toggle(val, title);

        GUILayout.EndHorizontal();

        return (val != oldVal);
    }

    /// <summary>
    /// A null val is shown as empty and comes back as "", so that call returns true without any
    /// typing.
    /// </summary>
    public static bool DoGUIString(string title, ref string val, float minWidth = 150.0f)
    {
        string previous = val;

        GUILayout.BeginHorizontal();

        GUILayout.Label(title);

        string str = val != null ? val : "";

        val = GUILayout.TextField(str, GUILayout.MinWidth(minWidth));

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        return val != previous;
    }

    /// <summary>
    /// The first call for an object and property stores defaultValue, so later calls return that
    /// text even after the value changes, until it is cleared or overwritten.
    /// </summary>
    public static string GetPropertyStringValue(string propertyName, string defaultValue, object forObject)
    {
        ObjectPropertyKey propKey = new ObjectPropertyKey(forObject, propertyName);

        if (mStringEditValues.ContainsKey(propKey))
            return mStringEditValues[propKey];

        mStringEditValues.Add(propKey, defaultValue);

        return defaultValue;
    }

    public static void ClearPropertyStringValue(string propertyName, object forObject)
    {
        ObjectPropertyKey propKey = new ObjectPropertyKey(forObject, propertyName);

        if (mStringEditValues.ContainsKey(propKey))
            mStringEditValues.Remove(propKey);
    }

    public static void SetPropertyStringValue(string propertyName, object forObject, string val)
    {
        ObjectPropertyKey propKey = new ObjectPropertyKey(forObject, propertyName);

        if (mStringEditValues.ContainsKey(propKey))
        {
            mStringEditValues[propKey] = val;
            return;
        }

        mStringEditValues.Add(propKey, val);
    }

    public static void DrawHeaderTitle(string title)
    {
        GUILayout.Box(title, "AreaHeader", GUILayout.ExpandWidth(true));
    }

    /// <summary>
    /// HideAndDontSave keeps this object out of the hierarchy, out of saved scenes and from being
    /// unloaded as unused.
    /// </summary>
    private void OnEnable()
    {
        this.hideFlags = HideFlags.HideAndDontSave;
    }
}

public static class EnumHelper
{
    /// <summary>
    /// Returns the DescriptionAttribute text on the member's field, else the member name, and null
    /// when no member has the value, e.g. 7 in an enum numbered 0 to 2.
    /// </summary>
    public static string GetDescription(this Enum value)
    {
        Type type = value.GetType();
        string name = Enum.GetName(type, value);
        if (name != null)
        {
            FieldInfo field = type.GetField(name);
            if (field != null)
            {
                DescriptionAttribute attr =
                       Attribute.GetCustomAttribute(field,
                         typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attr != null)
                {
                    return attr.Description;
                }
            }
            return name;
        }
        return null;
    }
}
