/// <summary>
/// Area creation's error codes, only Success, and its result with the caller's state.
/// </summary>
public enum AreaCreateErrorCode
{
    Success,
}

public class CreateAreaResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }
}
