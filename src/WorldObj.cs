/*
 * Defines the XML-serializable data for spawn patterns: each ChunkSpawnPattern holds stage limits,
 * a frequency, a link to a next pattern and a list of WorldObj entries that place an object class
 * at a grid index, and SpawnPatternCollection groups the patterns. ColorSerialized stores a color
 * as integer channels and converts it to a Unity Color.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class WorldObj
{
    [XmlAttribute("loc")]
    public int gridIdx;
    [XmlAttribute("class")]
    public int classIdx;
    
    // Cannot use Is-prefix because it is automatically detected by XML serializer.
    [XmlIgnoreAttribute]
    public bool disabled;

    public WorldObj(int GridIndex, int ClassIdx)
    {
        gridIdx = GridIndex;
        classIdx = ClassIdx;
    }

    //Empty constructor for XML (De)serialization
    public WorldObj()
    {
        gridIdx = 0;
        classIdx = 0;
    }
}

[System.Serializable]
public class ColorSerialized
{
	[XmlAttribute("r")]
	public int r;
	[XmlAttribute("g")]
	public int g;
	[XmlAttribute("b")]
	public int b;
	[XmlAttribute("a")]
	public int a;

	public ColorSerialized(int R, int G, int B, int A)
	{
		r = R;
		g = G;
		b = B;
		a = A;
	}

	//Empty constructor for XML (De)serialization
	public ColorSerialized()
	{
		r = 0;
		g = 0;
		b = 0;
		a = 0;
	}

	public Color ToColor()
	{
		// Each channel is divided by 255, so 255 becomes 1.0 and 128 about 0.502; values above 255
		// are not clamped here.
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}
}





[System.Serializable]
public class ChunkSpawnPattern
{
    public static int SPAWNPATTERN_WIDTH = 64;
    /// <summary>
    /// A 64 by 64 grid, giving 4096 cells.
    /// </summary>
    public static int SPAWNPATTERN_COUNT = SPAWNPATTERN_WIDTH * SPAWNPATTERN_WIDTH;

    [XmlAttribute("mMinStage")]
    public int mMinStage = 0;
    
    [XmlAttribute("mMaxStage")]
    public int mMaxStage = -1;

    [XmlAttribute("StageFrequency")]
    public float mStageFrequency = 1.0f;

    [XmlAttribute("NextPattern")]
    public int mNextPatternUserInput = -1;

    /// <summary>
    /// Excluded from both XML and binary serialization, so a loaded pattern starts with null here.
    /// </summary>
    [XmlIgnore]
    [System.NonSerialized()]
    public int[] mClassCounts = null;

    public int nextPatternIdx
    {
        // The stored value is one-based: an input of 3 gives index 2, and the default -1 gives -2.
        get { return mNextPatternUserInput - 1; }
    }

    [XmlIgnore]
    [System.NonSerialized()]
    public byte[] mSpawnFootprint = new byte[SPAWNPATTERN_COUNT];

    /// <summary>
    /// Public and without attributes, so the XML serializer writes it as a list of child elements.
    /// </summary>
    public List<WorldObj> spawnObjects = new List<WorldObj>();

    public ChunkSpawnPattern()
    {                
    }
}

[System.Serializable]
public class SpawnPatternCollection
{
    /// <summary>
    /// Null after construction unless deserialization fills it.
    /// </summary>
    public List<ChunkSpawnPattern> mPatterns;

    public SpawnPatternCollection()
    {
    }
}
