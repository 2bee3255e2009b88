/*
 * Keeps the device's settings in Archive and persists them. Each Refresh method writes its values
 * into Archive, saves the whole archive under SaveKey through Utility.SaveData, then calls Notify,
 * in that order.
 */
using Base;

/// <summary>
/// The device's settings archive (language, audio, graphics, control, view).
/// </summary>
public class LocalData : Data
{
    public enum GraphicsQuality
    {
        Low = 0,
        Medium = 1,
        High = 2,
        // The range the automatic quality may step down in.
        StartQuality = Low,
        EndQuality = High
    }

    public class Resolution
    {
        public static Resolution QualityDefault = new Resolution();

        public int Width;
        public int Height;
        public float Ratio;
    }

    public static int ID = 652290147;

    public string SaveKey = "LocalData";
    public LocalArchive Archive;

    public LocalData() : base(ID)
    {
    }

    public void RefreshLanguage(LocalizationCfg.Key language)
    {
        // Archive is not created in this class, so it must be assigned before any Refresh call.
        Archive.Language = language;
        Utility.SaveData(SaveKey, Archive);
        Notify();
    }

    public void RefreshGraphics(int graphicsQuality, bool graphicsAuto)
    {
        Archive.GraphicsQuality = graphicsQuality;
        Archive.GraphicsAuto = graphicsAuto;
        Utility.SaveData(SaveKey, Archive);
        Notify();
    }
}
