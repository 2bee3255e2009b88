// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        // Lifecycle: Awake done, Start done, OnEnable called without a matching OnDisable.
        internal bool _awoken;
        internal bool _started;
        internal bool _live;

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public override string name
        {
            get { return _gameObject == null ? _name : _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool _enabled = true;

        // OnEnable/OnDisable follow a change while the object is live.
        public bool enabled
        {
            get { return _enabled; }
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
