/*
 * Loads an effect-light asset from resources as a task. The result carries a root name as a
 * string, the caller's state and the loaded object. On completion the callback is invoked, then
 * the request is marked done.
 */
using UnityEngine;
using Base;

public class LoadFxLightAssetResult : IAsyncResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }
    public string RootName { get; set; }
    public string AssetName { get; set; }
    public Object Obj { get; set; }
}

public class LoadFxLightAssetTask : Task
{
    private AsyncRequest _loadRequest;
    private LoadFxLightAssetResult _result = new LoadFxLightAssetResult();
    private System.Action<LoadFxLightAssetResult> _callback;

    public LoadFxLightAssetTask(string rootName, string assetName, System.Action<LoadFxLightAssetResult> callback, object state)
    {
        _callback = callback;
        _result.AsyncState = state;
        _result.RootName = rootName;
        _result.AssetName = assetName;
    }
    public override void Start()
    {
        // Priority is fixed at Normal here, unlike the other load tasks, which take it from the
        // caller.
        _loadRequest = Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Normal, _result.AssetName, (LoadObjectResult lor) =>
        {
            var task = (lor.AsyncState as LoadFxLightAssetTask);
            task.OnLoadAssetAsyncCompleted(lor.Obj);
        }, this);
    }
    public void OnLoadAssetAsyncCompleted(Object obj)
    {
        _result.Obj = obj;
        if (_callback != null)
            _callback.Invoke(_result);
        Request.IsDone = true;
    }

}
