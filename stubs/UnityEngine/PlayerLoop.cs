// Stand-in for the Unity engine (UnityEngine): the player loop (scene roots, script messages) and Time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The host calls Frame once per frame; Clear starts over.
    public static class PlayerLoop
    {
        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly string[] _messages = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI", "OnDisable", "OnDestroy" };
        private const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, OnGUI = 6, OnDisable = 7, OnDestroy = 8;
        private static readonly Dictionary<Type, MethodInfo[]> _methods = new Dictionary<Type, MethodInfo[]>();

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            GUI.BeginFrame();
            // Start of behaviours that became live during another Start runs in the same frame.
            for (List<MonoBehaviour> pending = Behaviours(false); pending.Count > 0; pending = Behaviours(false))
            {
                foreach (MonoBehaviour b in pending)
                {
                    if (IsRunning(b) && !b._started)
                    {
                        b._started = true;
                        Send(b, Start);
                    }
                }
            }
            List<MonoBehaviour> all = Behaviours(true);
            // FixedUpdate and OnGUI run exactly once per frame here; Unity runs FixedUpdate zero
            // or more times per frame on a fixed timestep and OnGUI once per GUI event, several
            // times a frame.
            for (int message = FixedUpdate; message <= OnGUI; message++)
            {
                foreach (MonoBehaviour b in all)
                {
                    if (IsRunning(b) && b._started)
                    {
                        Send(b, message);
                    }
                }
            }
            GUI.EndFrame();
        }

        // Destroys every scene object, empties the Resources table, resets Time and Input.
        public static void Clear()
        {
            foreach (GameObject root in _roots.ToArray())
            {
                DestroyGameObject(root);
            }
            _roots.Clear();
            Resources.Clear();
            Time.Reset();
            Input.Reset();
        }

        private static bool IsRunning(MonoBehaviour b)
        {
            return !b._destroyed && b.enabled && b._gameObject.IsLive;
        }

        private static List<MonoBehaviour> Behaviours(bool started)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in LiveObjects())
            {
                foreach (Component c in g._components)
                {
                    if (c is MonoBehaviour b && b.enabled && (started || !b._started))
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        internal static void AddRoot(GameObject g)
        {
            _roots.Add(g);
        }

        internal static void RemoveRoot(GameObject g)
        {
            _roots.Remove(g);
        }

        // Active scene objects, depth first in hierarchy order.
        internal static IEnumerable<GameObject> LiveObjects()
        {
            Stack<GameObject> stack = new Stack<GameObject>();
            for (int i = _roots.Count - 1; i >= 0; i--)
            {
                stack.Push(_roots[i]);
            }
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                if (!g._activeSelf || g._destroyed)
                {
                    continue;
                }
                yield return g;
                List<Transform> children = g.transform._children;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    stack.Push(children[i]._gameObject);
                }
            }
        }

        // g became live (or stopped being live): Awake/OnEnable (or OnDisable) through its active subtree.
        internal static void Activation(GameObject g, bool live)
        {
            foreach (Component c in g._components.ToArray())
            {
                if (live)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                }
            }
            foreach (Transform child in g.transform._children.ToArray())
            {
                if (child._gameObject._activeSelf)
                {
                    Activation(child._gameObject, live);
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (c._destroyed || !c._gameObject.IsLive)
            {
                return;
            }
            if (!c._awoken)
            {
                c._awoken = true;
                Send(c, Awake);
            }
            if (c is Behaviour b && b.enabled && !c._live && !c._destroyed && c._gameObject.IsLive)
            {
                c._live = true;
                Send(c, OnEnable);
            }
        }

        internal static void Deactivate(Component c)
        {
            if (c._live)
            {
                c._live = false;
                Send(c, OnDisable);
            }
        }

        internal static void DestroyGameObject(GameObject g)
        {
            if (g._destroyed)
            {
                return;
            }
            if (g.IsLive)
            {
                Activation(g, false);
            }
            Finish(g);
            Transform parent = g.transform._parent;
            if (parent != null)
            {
                parent._children.Remove(g.transform);
            }
            else
            {
                _roots.Remove(g);
            }
        }

        private static void Finish(GameObject g)
        {
            foreach (Component c in g._components.ToArray())
            {
                Finish(c);
            }
            foreach (Transform child in g.transform._children.ToArray())
            {
                Finish(child._gameObject);
            }
            g._destroyed = true;
        }

        // OnDestroy for a component that had its Awake, then it is marked destroyed.
        private static void Finish(Component c)
        {
            if (c._awoken)
            {
                c._awoken = false;
                Send(c, OnDestroy);
            }
            c._destroyed = true;
        }

        internal static void DestroyComponent(Component c)
        {
            if (c._destroyed || c is Transform)
            {
                return;
            }
            Deactivate(c);
            Finish(c);
            c._gameObject._components.Remove(c);
        }

        // Messages are found by name (public or not, declared anywhere below Component), cached per type.
        private static void Send(Component c, int message)
        {
            Type type = c.GetType();
            if (!_methods.TryGetValue(type, out MethodInfo[] methods))
            {
                methods = new MethodInfo[_messages.Length];
                for (int i = 0; i < _messages.Length; i++)
                {
                    for (Type t = type; t != typeof(Component) && methods[i] == null; t = t.BaseType)
                    {
                        methods[i] = t.GetMethod(_messages[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                }
                _methods[type] = methods;
            }
            if (methods[message] == null)
            {
                return;
            }
            try
            {
                methods[message].Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    // Simulated: the values advance only through PlayerLoop.Frame.
    public class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            // Unity caps deltaTime at Time.maximumDeltaTime and scales it by timeScale; here any
            // dt is taken as given.
            deltaTime = dt;
            time += dt;
            // Unity reads realtimeSinceStartup from the real clock, so it also moves within a
            // frame; here it equals time.
            realtimeSinceStartup += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            time = 0;
            realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }
}
