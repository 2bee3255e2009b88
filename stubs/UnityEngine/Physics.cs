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
            lock (_layers)
            {
                if (!_layers.TryGetValue(layerName, out int layer))
                {
                    layer = _nextLayer++;
                    _layers[layerName] = layer;
                }
                return layer;
            }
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

        public bool enabled { get => _enabled; set => _enabled = value; }

        // World-space box around the collider.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 _center;
        [SerializeField]
        private Vector3 _size = Vector3.one;

        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 size { get => _size; set => _size = value; }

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
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public float distance { get; }
        public Transform transform => collider.transform;
    }

    public class Physics
    {
        // The swept box is approximated by the axis-aligned box around its start and end; a hit is
        // an enabled collider on a live object in layerMask whose bounds touch it. distance is where
        // the moving box's bounds first reach the collider's, point the collider's nearest point there.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            Vector3 dir = direction.normalized;
            float reach = Math.Min(maxDistance, 1e6f);
            Vector3 ax = orientation * new Vector3(halfExtents.x, 0, 0);
            Vector3 ay = orientation * new Vector3(0, halfExtents.y, 0);
            Vector3 az = orientation * new Vector3(0, 0, halfExtents.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            Bounds sweep = new Bounds(center, ext * 2);
            sweep.Encapsulate(new Bounds(center + dir * reach, ext * 2));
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
                            float t = Math.Min(Math.Max(Math.Max(Entry(center.x, ext.x, dir.x, b.min.x, b.max.x), Entry(center.y, ext.y, dir.y, b.min.y, b.max.y)), Entry(center.z, ext.z, dir.z, b.min.z, b.max.z)), reach);
                            Vector3 at = center + dir * t;
                            Vector3 point = Vector3.Min(Vector3.Max(at, b.min), b.max);
                            hits.Add(new RaycastHit(collider, point, t));
                        }
                    }
                }
            }
            return hits.ToArray();
        }

        private static float Entry(float c, float e, float d, float min, float max)
        {
            if (d > 0)
            {
                return Math.Max(0, (min - e - c) / d);
            }
            if (d < 0)
            {
                return Math.Max(0, (max + e - c) / d);
            }
            return 0;
        }
    }
}
