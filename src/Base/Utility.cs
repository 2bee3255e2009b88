/*
 * Keeps a list of one-shot timers that UpdateTimers fires once their time and frame are both
 * reached, each passing its own AsyncResult that carries the caller's state. It also turns objects
 * into UTF-8 JSON and back, and saves or loads them as one file per key. Two helpers build child
 * objects with a reset local pose and set a layer on a whole hierarchy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Base
{
    public static class Utility
    {
        /// <summary>
        /// A timer is due only when both its DueTime and its DueFrame are reached; each wait method
        /// makes one of the two always true.
        /// </summary>
        private class Timer
        {
            public float DueTime;
            public int DueFrame;
            public Action<AsyncResult> Callback;
            public AsyncResult Result;
        }

        private static List<Timer> _timers = new List<Timer>();
        /// <summary>
        /// IncludeFields makes System.Text.Json write and read public fields, not just properties,
        /// so field-only classes keep their data.
        /// </summary>
        private static JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { IncludeFields = true };

        public static string AppDataScriptUrl
        {
            get { return Application.streamingAssetsPath + "/Script/"; }
        }

        public static void WaitForTime(float seconds, Action<AsyncResult> callback, object state)
        {
            // DueFrame 0 always passes, so only time counts: at Time.time 10 with seconds 2, it
            // fires on the first update at or after 12.
            AddTimer(Time.time + seconds, 0, callback, state);
        }

        public static void WaitForFrames(int frames, Action<AsyncResult> callback, object state)
        {
            // DueTime float.MinValue always passes, so only frames count: at frame 100 with frames
            // 3, it fires on frame 103 or later.
            AddTimer(float.MinValue, Time.frameCount + frames, callback, state);
        }

        private static void AddTimer(float dueTime, int dueFrame, Action<AsyncResult> callback, object state)
        {
            Timer timer = new Timer();
            timer.DueTime = dueTime;
            timer.DueFrame = dueFrame;
            timer.Callback = callback;
            timer.Result = new AsyncResult();
            timer.Result.AsyncState = state;
            _timers.Add(timer);
        }

        /// <summary>
        /// Called by Core.Update each frame: fires the timers that are due.
        /// </summary>
        internal static void UpdateTimers()
        {
            // Taking a snapshot first lets callbacks add or remove timers safely; a timer added by
            // a callback is not fired until a later call.
            List<Timer> due = _timers.FindAll(t => Time.time >= t.DueTime && Time.frameCount >= t.DueFrame);
            for (int i = 0; i < due.Count; i++)
            {
                // The timer is removed before its callback runs; if a callback throws, the due
                // timers after it in this pass stay queued for the next call.
                _timers.Remove(due[i]);
                if (due[i].Callback != null)
                {
                    due[i].Callback(due[i].Result);
                }
            }
        }

        public static byte[] Serialize<T>(T instance)
        {
            return JsonSerializer.SerializeToUtf8Bytes(instance, _jsonOptions);
        }

        public static T UnSerialize<T>(byte[] bytes)
        {
            return JsonSerializer.Deserialize<T>(bytes, _jsonOptions);
        }

        /// <summary>
        /// One file per key under Application.persistentDataPath.
        /// </summary>
        public static void SaveData<T>(string key, T instance)
        {
            // An existing file for the key is overwritten.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, key), Serialize(instance));
        }

        public static T LoadData<T>(string key)
        {
            string path = Path.Combine(Application.persistentDataPath, key);
            if (!File.Exists(path))
            {
                // A missing file gives default(T), which is null for class types; a file that is
                // present but not valid JSON makes the deserializer throw.
                return default(T);
            }

            return UnSerialize<T>(File.ReadAllBytes(path));
        }

        public static GameObject CreateGameObject(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            // Setting parent this way keeps the world pose, so the next three lines put the object
            // at the parent's origin with no rotation and unit scale.
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            return go;
        }

        /// <summary>
        /// Sets the layer of the object and of all its children.
        /// </summary>
        public static void SetLayer(this GameObject go, int layer)
        {
            go.layer = layer;
            Transform tf = go.transform;
            for (int i = 0; i < tf.childCount; i++)
            {
                SetLayer(tf.GetChild(i).gameObject, layer);
            }
        }
    }
}
