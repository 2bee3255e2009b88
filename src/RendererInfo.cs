/*
 * One renderer's saved lightmap index and scale-offset, keyed by its hierarchy path.
 */
using System;
using UnityEngine;

[Serializable]
public class RendererInfo
{
    public int LightmapIndex;
    public string Name = string.Empty;
    public Vector4 LightmapScaleOffset = Vector4.zero;
}
