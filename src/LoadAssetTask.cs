/*
 * Loads one named asset asynchronously as a task and hands it to a callback. Start picks the
 * bundle or resources loader by asset type. The loader gets the task itself as state; its callback
 * casts that back and calls OnLoadAssetAsyncCompleted.
 */
using UnityEngine;
using Base;

public class LoadAssetTask:Task
{
    private AsyncRequest _loadRequest;
    private LoadAssetResult _result = new LoadAssetResult();
    private System.Action<LoadAssetResult> _callback;
    private AssetType _type;
    private AssetPriorityLevel _level;

    /// <summary>
    /// The caller's state, name and optional id are stored on the result so the callback can tell
    /// requests apart.
    /// </summary>
    public LoadAssetTask(string assetName,AssetPriorityLevel level, AssetType type, System.Action<LoadAssetResult> callback, object state,string id = "")
    {
        _level = level;
        _type = type;
        _callback = callback;
        _result.AsyncState = state;
        _result.AssetName = assetName;
        _result.Id = id;
    }
    public override void Start()
    {
        switch (_type)
        {
            case AssetType.Bundle:
                _loadRequest = Core.AssetMgr.LoadBundleAsync(_level,_result.AssetName, (LoadObjectResult lor) =>
                 {
                     var task = (lor.AsyncState as LoadAssetTask);
                     task.OnLoadAssetAsyncCompleted(lor.Obj);
                 }, this);
                break;
            // A GameObject asset is loaded the way a Resource is; Synchronized starts no load, so
            // such a task never completes.
            case AssetType.Resource:
            case AssetType.GameObject:
                _loadRequest = Core.AssetMgr.LoadResourcesAsync(_level,_result.AssetName, (LoadObjectResult lor) =>
                 {
                     var task = (lor.AsyncState as LoadAssetTask);
                     task.OnLoadAssetAsyncCompleted(lor.Obj);
                 }, this);
                break;
        }
    }
    /// <summary>
    /// The callback runs before Request.IsDone is set.
    /// </summary>
    public void OnLoadAssetAsyncCompleted(Object obj)
    {
        _result.Obj = obj;
        if (_callback != null)
            _callback.Invoke(_result);
        Request.IsDone = true;
    }

}
