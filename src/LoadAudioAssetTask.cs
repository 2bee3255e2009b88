/*
 * Loads an audio asset from resources as a task, at the priority given by the caller. The result
 * carries the caller's root transform and state along with the loaded object. The loader is given
 * the task as state, so its callback can call OnLoadAssetAsyncCompleted, which invokes the
 * callback and then marks the request done.
 */
using UnityEngine;
using Base;

public class LoadAudioAssetResult : IAsyncResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }
    public Transform Root { get; set; }
    public string AssetName { get; set; }
    public Object Obj { get; set; }
}

public class LoadAudioAssetTask : Task
{
    private AsyncRequest _loadRequest;
    private LoadAudioAssetResult _result = new LoadAudioAssetResult();
    private System.Action<LoadAudioAssetResult> _callback;
    private Base.AssetPriorityLevel _level;

    public LoadAudioAssetTask(AssetPriorityLevel level, Transform root, string assetName, System.Action<LoadAudioAssetResult> callback, object state)
    {
        _level = level;
        _callback = callback;
        _result.AsyncState = state;
        _result.Root = root;
        _result.AssetName = assetName;
    }
    public override void Start()
    {
        _loadRequest = Core.AssetMgr.LoadResourcesAsync(_level,_result.AssetName, (LoadObjectResult lor) =>
        {
            var task = (lor.AsyncState as LoadAudioAssetTask);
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
