// Stand-in for the Unity engine (UnityEngine): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        // Set on assets (Resources): they and their children are not in the scene.
        internal bool _isAsset;
        private readonly Transform _transform;

        // A new object is an active root of the scene.
        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            _name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (inScene)
            {
                PlayerLoop.AddRoot(this);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        /// <summary>
        /// Any value is stored here, while Unity only takes layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted in this stub, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        /// <summary>
        /// Internal in this stub, while Unity makes activeInHierarchy public.
        /// </summary>
        internal bool activeInHierarchy
        {
            get { return _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy); }
        }

        // Active in the hierarchy, not destroyed, and under a scene root (not an asset).
        internal bool IsLive
        {
            get
            {
                for (GameObject g = this; ; g = g._transform._parent._gameObject)
                {
                    if (!g._activeSelf || g._destroyed)
                    {
                        return false;
                    }
                    if (g._transform._parent == null)
                    {
                        return !g._isAsset;
                    }
                }
            }
        }

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
            {
                return;
            }
            bool wasLive = IsLive;
            _activeSelf = value;
            if (IsLive != wasLive)
            {
                PlayerLoop.Activation(this, !wasLive);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Internal in this stub, while Unity's GetComponentInChildren is public.
        /// </summary>
        internal T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        // Depth first, this object first; inactive objects are skipped.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy)
            {
                Collect(this, found);
            }
            return found.ToArray();
        }

        private static void Collect<T>(GameObject g, List<T> found)
        {
            foreach (Component c in g._components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in g._transform._children)
            {
                if (child._gameObject._activeSelf)
                {
                    Collect(child._gameObject, found);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Awake and OnEnable run at once when the object is live, else when it first becomes live. Main.lua
        // calls this one.
        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            if (IsLive)
            {
                PlayerLoop.Activate(c);
            }
            return c;
        }

        // Active scene objects only; the path matches the end of an object's path
        // ("Canvas/Panels" finds "Startup/GUIRoot/Canvas/Panels").
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject g in PlayerLoop.LiveObjects())
            {
                if (g.name == parts[parts.Length - 1] && PathMatches(g._transform, parts))
                {
                    return g;
                }
            }
            return null;
        }

        private static bool PathMatches(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
                t = t._parent;
            }
            return true;
        }
    }
}
