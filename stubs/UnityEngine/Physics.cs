// Stand-in for the Unity engine (UnityEngine): layers, colliders and box casts against collider bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        private static int _nextLayer = 8;

        // Built-in layers keep Unity's numbers; any other name gets the next number from 8 on first use.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name that is not a defined layer; here every unknown name
            // gets a number instead.
            if (!_layers.TryGetValue(layerName, out int layer))
            {
                layer = _nextLayer++;
                _layers[layerName] = layer;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                mask |= 1 << NameToLayer(layerName);
            }
            return mask;
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        // World-space box around the collider.
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 _center;
        [SerializeField]
        private Vector3 _size = Vector3.one;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(_center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    b.Encapsulate(transform.TransformPoint(_center + Vector3.Scale(_size, corner)));
                }
                return b;
            }
        }
    }

    public sealed class Rigidbody : Component
    {
    }

    public struct RaycastHit
    {
        private readonly Collider _collider;

        internal RaycastHit(Collider collider, Vector3 point)
        {
            _collider = collider;
            this.point = point;
        }

        public Vector3 point { get; }

        public Transform transform
        {
            // Always the collider's own transform; Unity's RaycastHit.transform gives the attached
            // Rigidbody's transform when there is one, and null rather than an exception for a hit
            // with no collider.
            get { return _collider.transform; }
        }
    }

    public class Physics
    {
        // The swept box is approximated by the axis-aligned box around its start and end; a hit is
        // an enabled collider on a live object in layerMask whose bounds touch it. point is the
        // collider's nearest point to the box's starting centre.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            Vector3 ax = orientation * new Vector3(halfExtents.x, 0, 0);
            Vector3 ay = orientation * new Vector3(0, halfExtents.y, 0);
            Vector3 az = orientation * new Vector3(0, 0, halfExtents.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            Bounds sweep = new Bounds(center, ext * 2);
            sweep.Encapsulate(new Bounds(center + direction.normalized * Math.Min(maxDistance, 1e6f), ext * 2));
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject g in PlayerLoop.LiveObjects())
            {
                if ((layerMask & (1 << g.layer)) == 0)
                {
                    continue;
                }
                foreach (Component c in g._components)
                {
                    if (c is Collider collider && collider.enabled)
                    {
                        Bounds b = collider.bounds;
                        if (b.Intersects(sweep))
                        {
                            hits.Add(new RaycastHit(collider, Vector3.Min(Vector3.Max(center, b.min), b.max)));
                        }
                    }
                }
            }
            return hits.ToArray();
        }
    }
}
