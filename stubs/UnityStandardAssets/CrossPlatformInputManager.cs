// Stand-in for Unity's Standard Assets (UnityStandardAssets.CrossPlatformInput): virtual axes kept by name.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> _axes = new Dictionary<string, VirtualAxis>();

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            // A name already taken keeps its first axis.
            if (_axes.ContainsKey(axis.Name))
            {
                Debug.LogError("There is already a virtual axis named " + axis.Name + " registered.");
                return;
            }
            _axes.Add(axis.Name, axis);
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            _axes.Remove(name);
        }

        public static bool AxisExists(string name)
        {
            return _axes.ContainsKey(name);
        }

        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            return _axes.TryGetValue(name, out axis) ? axis.GetValue : 0f;
        }

        public class VirtualAxis
        {
            private float _value;

            public VirtualAxis(string name)
            {
                Name = name;
            }

            internal string Name { get; private set; }

            public float GetValue
            {
                get { return _value; }
            }

            public void Update(float value)
            {
                _value = value;
            }
        }
    }
}
