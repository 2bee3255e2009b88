/*
 * Queues resource and scene loads and completes them in Update, which Core runs once per frame.
 * Each caller gets an AsyncRequest whose Progress and IsDone are filled in there. A resource load
 * waits until a frame later than the one it was asked in. It is then loaded through Resources and
 * reported by callback, with higher priority levels first among the loads due together. Scene
 * loads wrap Unity's async operation and finish once it reports done. Callbacks therefore run
 * inside Update, not inside the Load call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Base
{
    /// <summary>
    /// Load priority, lowest first.
    /// </summary>
    public enum AssetPriorityLevel
    {
        /// <summary>
        /// INVALID has the lowest value, so Update's descending order serves it last.
        /// </summary>
        INVALID,
        Low,
        Normal,
        Middle,
        High
    }

    public enum AssetType
    {
        Bundle,
        Resource,
        GameObject,
        Synchronized
    }

    /// <summary>
    /// Obj is whatever Resources.Load returned, which is null when nothing exists at that path.
    /// </summary>
    public class LoadObjectResult
    {
        public UnityEngine.Object Obj { get; set; }
        public object AsyncState { get; set; }
    }

    public class LoadSceneResult : IAsyncResult
    {
        public int ResponseCode { get; set; }
        public object AsyncState { get; set; }
    }

    /// <summary>
    /// Asset and scene loading. No bundles are built, so bundle loads also go through Resources.
    /// Async loads complete on a later frame, in Core.Update.
    /// </summary>
    public class AssetManager
    {
        private class LoadRequest
        {
            public AssetPriorityLevel Level;
            public string AssetName;
            public Action<LoadObjectResult> Callback;
            public object State;
            public AsyncRequest Request;
            /// <summary>
            /// Frame count at request time; Update serves only requests from earlier frames.
            /// </summary>
            public int Frame;
        }

        private class SceneRequest
        {
            public AsyncOperation Operation;
            public Action<LoadSceneResult> Callback;
            public object State;
            public AsyncRequest Request;
        }

        private List<LoadRequest> _loads = new List<LoadRequest>();
        private List<SceneRequest> _sceneLoads = new List<SceneRequest>();

        /// <summary>
        /// Returns at once; the asset arrives by callback on a later frame, with state passed back
        /// as AsyncState.
        /// </summary>
        public AsyncRequest LoadResourcesAsync(AssetPriorityLevel level, string assetName, Action<LoadObjectResult> callback, object state)
        {
            LoadRequest load = new LoadRequest();
            load.Level = level;
            load.AssetName = assetName;
            load.Callback = callback;
            load.State = state;
            load.Request = new AsyncRequest();
            load.Frame = Time.frameCount;
            _loads.Add(load);
            return load.Request;
        }

        /// <summary>
        /// Takes the same path as a resource load, so assetName is a Resources path.
        /// </summary>
        public AsyncRequest LoadBundleAsync(AssetPriorityLevel level, string assetName, Action<LoadObjectResult> callback, object state)
        {
            return LoadResourcesAsync(level, assetName, callback, state);
        }

        /// <summary>
        /// Synchronous, with no callback, and not tracked in the scene list.
        /// </summary>
        public void LoadScene(string sceneName, bool additive)
        {
            SceneManager.LoadScene(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }

        public AsyncRequest LoadSceneAsync(string sceneName, bool additive, Action<LoadSceneResult> callback, object state)
        {
            SceneRequest load = new SceneRequest();
            // Unity starts the load here; Update only polls it.
            load.Operation = SceneManager.LoadSceneAsync(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            load.Callback = callback;
            load.State = state;
            load.Request = new AsyncRequest();
            _sceneLoads.Add(load);
            return load.Request;
        }

        /// <summary>
        /// Called by Core.Update: completes the loads asked for in an earlier frame, higher
        /// priority first, and the scene loads whose operation is done (or was never started).
        /// </summary>
        internal void Update()
        {
            // Loads requested in the current frame stay queued. Example: High and Low requested at
            // frame 10 are served at frame 11, High first, while a Normal load requested at frame
            // 11 waits for frame 12. OrderByDescending is stable, so equal levels keep their
            // request order.
            List<LoadRequest> ready = _loads.Where(l => l.Frame < Time.frameCount).OrderByDescending(l => l.Level).ToList();
            for (int i = 0; i < ready.Count; i++)
            {
                LoadRequest load = ready[i];
                // Removed before its callback runs. A load queued from inside a callback lands in
                // _loads with the current frame, so this batch skips it and a later Update serves
                // it.
                _loads.Remove(load);
                LoadObjectResult result = new LoadObjectResult();
                result.Obj = Resources.Load(load.AssetName);
                result.AsyncState = load.State;
                load.Request.Progress = 1f;
                load.Request.IsDone = true;
                if (load.Callback != null)
                {
                    load.Callback(result);
                }
            }

            // A copy, so callbacks may start new scene loads; those are checked on the next
            // Update.
            List<SceneRequest> sceneLoads = new List<SceneRequest>(_sceneLoads);
            for (int i = 0; i < sceneLoads.Count; i++)
            {
                SceneRequest load = sceneLoads[i];
                if (load.Operation != null && !load.Operation.isDone)
                {
                    // Progress mirrors Unity's value while the operation runs.
                    load.Request.Progress = load.Operation.progress;
                    continue;
                }

                _sceneLoads.Remove(load);
                LoadSceneResult result = new LoadSceneResult();
                // A null operation means there is no such scene.
                result.ResponseCode = load.Operation != null ? ResponseStatus.OK : 1;
                result.AsyncState = load.State;
                load.Request.Progress = 1f;
                load.Request.IsDone = true;
                if (load.Callback != null)
                {
                    load.Callback(result);
                }
            }
        }
    }
}
