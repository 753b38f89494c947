using UnityEngine;

// A material of the asset library: its id, material and the name of its main texture.
[System.Serializable]
public class MaterialRefSerialized
{
    public string id;
    public Material material;
    public string mainTextureID = "_MainTex";
}
