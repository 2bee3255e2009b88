// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Resources (a table a host fills), AsyncOperation, scenes (none exist).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        // Gives an asset for a path. A GameObject leaves the scene: it is an asset from now on
        // (GameObject.Find never sees it, Instantiate gives a scene copy).
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                Transform t = go.transform;
                if (t._parent != null)
                {
                    t._parent._children.Remove(t);
                    t._parent = null;
                }
                PlayerLoop.RemoveRoot(go);
                go._isAsset = true;
            }
            _assets[path] = asset;
        }

        // The registered asset, else a blank placeholder GameObject named after the path's last part.
        public static Object Load(string path)
        {
            if (!_assets.TryGetValue(path, out Object asset))
            {
                GameObject placeholder = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
                placeholder._isAsset = true;
                _assets[path] = asset = placeholder;
            }
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(true);
        }

        internal static void Clear()
        {
            _assets.Clear();
        }
    }

    public class AsyncOperation
    {
        internal AsyncOperation(bool done)
        {
            isDone = done;
            progress = done ? 1 : 0;
        }

        public bool isDone { get; }
        public float progress { get; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    // No scene is built into this player: loading logs Unity's error and loads nothing.
    public class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            return null;
        }
    }
}
