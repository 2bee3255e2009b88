/*
 * Destroys the given scene object if there is one, then asks Unity to unload unused assets and
 * marks the request done, all within Start.
 */
using System;
using UnityEngine;

using Base;


public class DestroySceneTask : Base.Task
{
    public System.Action<string, Transform> SceneCreatedEvent;

    Transform _sceneObj;

    public DestroySceneTask(Transform sceneObj)
    {
        _sceneObj = sceneObj;
    }


    public override void Start()
    {
        base.Start();

        if (_sceneObj != null)
        {
            GameObject.Destroy(_sceneObj.gameObject);
        }

        Resources.UnloadUnusedAssets();

        Request.IsDone = true;
    }
}
