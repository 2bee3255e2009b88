namespace Base
{
    public interface IAsyncResult
    {
        int ResponseCode { get; set; }
        object AsyncState { get; set; }
    }

    public static class ResponseStatus
    {
        public const int OK = 0;
    }

    /// <summary>
    /// Handle of a running operation; the operation sets Progress and IsDone.
    /// </summary>
    public class AsyncRequest
    {
        public bool IsDone { get; set; }
        public float Progress { get; set; }
    }

    public class AsyncResult : IAsyncResult
    {
        public int ResponseCode { get; set; }
        public object AsyncState { get; set; }
    }
}
