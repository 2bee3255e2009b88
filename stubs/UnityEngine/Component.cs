// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        // Lifecycle: Awake done, Start done, OnEnable called without a matching OnDisable.
        internal bool _awoken;
        internal bool _started;
        internal bool _live;

        public Transform transform => _gameObject.transform;
        public GameObject gameObject => _gameObject;
        public override string name { get => _gameObject == null ? _name : _gameObject.name; set => _gameObject.name = value; }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool _enabled = true;

        // OnEnable/OnDisable follow a change while the object is live.
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (value == _enabled)
                {
                    return;
                }
                _enabled = value;
                if (_awoken && _gameObject != null && _gameObject.IsLive)
                {
                    if (value)
                    {
                        PlayerLoop.Activate(this);
                    }
                    else
                    {
                        PlayerLoop.Deactivate(this);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour()
        {
        }
    }
}
