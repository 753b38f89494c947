// Stand-in for the Unity engine's assets: ScriptableObject, Resources (text files beside the assembly), TextAsset,
// Texture, Texture2D (a blank image; EncodeToPNG writes a real PNG), Material.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine;

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type type)
    {
        var so = (ScriptableObject)Activator.CreateInstance(type, true);
        EngineHost.Call(so, "Awake");
        EngineHost.Call(so, "OnEnable");
        return so;
    }
}

// Load("a/b") gives the TextAsset of Resources/a/b.txt|.xml|.json|.bytes beside the assembly; art is not there, so null.
public static class Resources
{
    static readonly Dictionary<string, TextAsset> s_Loaded = new();
    public static Object Load(string path)
    {
        if (s_Loaded.TryGetValue(path, out TextAsset a)) return a;
        foreach (string ext in new[] { ".txt", ".xml", ".json", ".bytes" })
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
            if (File.Exists(file)) return s_Loaded[path] = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        return null;
    }
    public static Object Load(string path, Type systemTypeInstance) => Load(path) is Object o && systemTypeInstance.IsInstanceOfType(o) ? o : null;
}

public class TextAsset : Object
{
    readonly byte[] m_Bytes;
    internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
    public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
}

public class Texture : Object
{
    public virtual int width { get; set; }
    public virtual int height { get; set; }
}

public class Texture2D : Texture
{
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
    public void ReadPixels(Rect source, int destX, int destY) { } // nothing is drawn: the screen stays blank
    public void Apply() { }

    // A PNG of the blank (transparent) image: signature, IHDR, IDAT (zlib), IEND, each with its CRC-32.
    public byte[] EncodeToPNG()
    {
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8; // bits per channel
        header[9] = 6; // RGBA
        Chunk(png, "IHDR", header);
        var data = new MemoryStream();
        // The pixels are always zero, whatever the size. Each row is a filter byte 0 followed by
        // width*4 zero RGBA bytes, so an 8 by 8 image compresses 264 zero bytes.
        using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) z.Write(new byte[(width * 4 + 1) * height]);
        Chunk(png, "IDAT", data.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var b = new byte[data.Length + 12];
        BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
        data.CopyTo(b, 8);
        uint crc = ~0u;
        for (int i = 4; i < b.Length - 4; i++)
        {
            crc ^= b[i];
            for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
        }
        BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(b.Length - 4), ~crc);
        s.Write(b);
    }
}

public class Material : Object
{
    readonly Dictionary<string, Texture> m_Textures = new();
    /// <summary>
    /// Nothing ever fills m_Textures, so GetTexture always gives null here. Unity returns the
    /// texture the material holds under that name.
    /// </summary>
    public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
}
