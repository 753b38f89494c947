using UnityEngine;

// A material of the asset library: its material and the name of its main texture.
[System.Serializable]
public class MaterialRefSerialized
{
    public Material material;
    public string mainTextureID = "_MainTex";
}
