public enum AreaCreateErrorCode
{
    Success,
    Failed,
}

public class CreateAreaResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }
}
