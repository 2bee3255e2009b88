/// <summary>
/// One pass point of a level: its kind, its mileage and the countdown it grants.
/// </summary>
public class PassCfgInfo
{
    public enum PointType
    {
        NullPoint,
        CheckPoint,
        TerminalPoint
    }

    public PointType Type;
    public float Mileage;
    public float CountDown;
}
