using Base;

/// <summary>
/// The current car's archive.
/// </summary>
public class CarData : Data
{
    public static int ID = 652290163;

    public CarArchive Archive;

    public CarData() : base(ID)
    {
    }
}
