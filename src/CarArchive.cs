/*
 * Plain data records for a car. CarArchive is the serializable saved form, with upgrade level
 * indexes, a preset paint index, custom RGB floats and an int list PaintColorHads;
 * CarArchiveObject holds similar fields plus UID and AssetName.
 */
using System.Collections.Generic;

[System.Serializable]
public class CarArchive
{
    public int ValidFromTime = 0;
    public int ValidDuration;

    public int AssetID;
    public int PowerIndex = 0;
    public int TopSpeedIndex = 0;
    public int BrakeIndex = 0;
    public int PaintColorIndex = 0;
    // Custom paint color
    public float PaintColor_r = 0;
    public float PaintColor_g = 0;
    public float PaintColor_b = 0;
    // Custom paint color have
    public List<int> PaintColorHads = new List<int>();
}

public class CarArchiveObject
{
    public int AssetID;
    public int PowerIndex;
    public int TopSpeedIndex;
    public int BrakeIndex;
    public int PaintColorIndex;

    // Custom paint color
    public float PaintColor_r = 0;
    public float PaintColor_g = 0;
    public float PaintColor_b = 0;

    public int UID;
    public string AssetName = string.Empty;
}
