/// <summary>
/// Serializable local settings with defaults: English, all audio unmuted at full volume except
/// music, which starts muted, automatic graphics, control type 0 with sensitivity 1, and view 0.
/// </summary>
[System.Serializable]
public class LocalArchive
{
    // about Language
    public LocalizationCfg.Key Language = LocalizationCfg.Key.English;

    // about Audio
    public bool AudioTotalMute = false;
    public float AudioTotalVolume = 1.0f;
    public bool AudioSFXMute = false;
    public float AudioSFXVolume = 1.0f;
    public bool AudioMusicMute = true;
    public float AudioMusicVolume = 1.0f;

    // about Graphic
    public bool GraphicsAuto = true;
    public int GraphicsQuality = 0;

    //about Control
    public int ControlType = 0;
    public float ControlSteerSensitivity = 1.0f;

    //about view
    public int ViewIndex = 0;
}
