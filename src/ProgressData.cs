using Base;

/// <summary>
/// Loading progress, 0 to 1, told to observers through Notify.
/// </summary>
public class ProgressData : Data
{
    public static int ID = 652290179;

    public float ProgressValue;

    public ProgressData() : base(ID)
    {
    }
}
