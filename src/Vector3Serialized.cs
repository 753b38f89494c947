/*
 * Stores a vector as three public floats that XML serialization writes as x, y and z attributes,
 * convertible to Unity's Vector3 or to strings.
 */
using System;
using UnityEngine;

[Serializable]
public class Vector3Serialized
{
    [System.Xml.Serialization.XmlAttribute("x")]
    public float x;
    [System.Xml.Serialization.XmlAttribute("y")]
    public float y;
    [System.Xml.Serialization.XmlAttribute("z")]
    public float z;

    public Vector3Serialized()
    {
        x = 0.0f;
        y = 0.0f;
        z = 0.0f;
    }

    public Vector3Serialized(float X, float Y, float Z)
    {
        x = X;
        y = Y;
        z = Z;
    }

    public Vector3 ToVector()
    {
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// target must hold at least three elements; its first three are overwritten with the
    /// components' default string forms.
    /// </summary>
    public static void ToStrings(Vector3Serialized source, string[] target)
    {
        target[0] = "" + source.x;
        target[1] = "" + source.y;
        target[2] = "" + source.z;
    }
}
