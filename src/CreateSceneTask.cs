/*
 * Loads a scene by name unless an object named after it already exists, and reports completion
 * through the request and SceneCreatedEvent. Start finishes at once when the object is found;
 * otherwise it starts the load and finishes one frame later. Update copies progress from
 * _loadAsyncRequest until the task is done.
 */
using UnityEngine;
using System;

using Base;


public class CreateSceneTask : Base.Task
{
    public System.Action<string> SceneCreatedEvent;

    public Base.AsyncRequest _loadAsyncRequest;
    public string SceneName = string.Empty;

    /// <summary>
    /// Two tasks for the same scene name are equal, and the hash code is the name's, so hash-based
    /// sets and lookups see them as the same.
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as CreateSceneTask;
        return other != null && other.SceneName == SceneName;
    }

    public override int GetHashCode()
    {
        return SceneName.GetHashCode();
    }

    public override void Start()
    {
        base.Start();

        // The object looked for is the last path segment, e.g. "Levels/City" looks for an object
        // named "City".
        int index = SceneName.LastIndexOf('/');
        string name = index != -1 ? SceneName.Substring(index + 1) : SceneName;
        if (GameObject.Find(name) != null)
        {
            Request.Progress = 1;
            Request.IsDone = true;

            if (SceneCreatedEvent != null)
            {
                SceneCreatedEvent(SceneName);
            }
        }
        else
        {
            Core.AssetMgr.LoadScene(SceneName, false);

            // Completion comes one frame after the load call. A nonzero response code is only
            // logged, and the task still ends with progress 1 and the event raised.
            Base.Utility.WaitForFrames(1, (ar) =>
            {
                var task = (CreateSceneTask)ar.AsyncState;

                if (ar.ResponseCode != 0)
                {
                    Debug.LogWarning("Create Scene : " + task.SceneName + "  failed !");
                }

                task.Request.Progress = 1;
                task.Request.IsDone = true;

                if (task.SceneCreatedEvent != null)
                {
                    task.SceneCreatedEvent(task.SceneName);
                }
            }, this);
        }
    }

    public override void Update()
    {
        if (!_start)
            return;

        if (_loadAsyncRequest != null && !Request.IsDone)
        {
            Request.Progress = _loadAsyncRequest.Progress;
        }
    }
}
