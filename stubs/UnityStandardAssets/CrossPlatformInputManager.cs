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
                Debug.LogError("Virtual axis '" + axis.Name + "' is taken; the axis registered first keeps the name.");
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
            return _axes.TryGetValue(name, out axis) ? axis.Value : 0f;
        }

        public class VirtualAxis
        {
            public VirtualAxis(string name)
            {
                Name = name;
            }

            internal string Name { get; private set; }

            internal float Value { get; private set; }

            public void Update(float value)
            {
                Value = value;
            }
        }
    }
}
