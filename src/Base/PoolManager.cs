/*
 * Keeps, for each asset name, a free list of inactive copies and a list of every copy made.
 * CreatePool loads the asset, either at once or through AssetManager on a later frame, and fills
 * the pool. Get takes a copy from the free list and makes a new one when the list is empty. Return
 * puts a copy back. A pool must exist before Get or Return, and an async pool exists only after
 * its load completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Base
{
    /// <summary>
    /// Pools of inactive copies of an asset, by the asset's name.
    /// </summary>
    public class PoolManager
    {
        private class Pool
        {
            public Object Asset;
            public List<GameObject> Free = new List<GameObject>();
            /// <summary>
            /// Every copy ever made, free or handed out, so DestoryPool also destroys copies still
            /// in use.
            /// </summary>
            public List<GameObject> All = new List<GameObject>();
        }

        private Dictionary<string, Pool> _pools = new Dictionary<string, Pool>();

        public void CreatePool(string dataName, AssetPriorityLevel level, AssetType type, int count, Action onCompleted)
        {
            if (type == AssetType.Synchronized)
            {
                FillPool(dataName, Resources.Load(dataName), count);
                if (onCompleted != null)
                {
                    onCompleted();
                }
                return;
            }

            Core.AssetMgr.LoadResourcesAsync(level, dataName, (lor) =>
            {
                FillPool(dataName, lor.Obj, count);
                if (onCompleted != null)
                {
                    onCompleted();
                }
            }, null);
        }

        public GameObject GetObjectFromPool(string dataName)
        {
            // Throws KeyNotFoundException for a name that has no pool.
            Pool pool = _pools[dataName];
            if (pool.Free.Count == 0)
            {
                pool.Free.Add(CreateObject(pool));
            }

            // Takes from the end, so the most recently returned copy comes back first.
            GameObject obj = pool.Free[pool.Free.Count - 1];
            pool.Free.RemoveAt(pool.Free.Count - 1);
            obj.SetActive(true);
            return obj;
        }

        public void ReturnObjectToPool(string dataName, GameObject obj)
        {
            obj.SetActive(false);
            // Back to the scene root, where the pool made it.
            obj.transform.parent = null;
            _pools[dataName].Free.Add(obj);
        }

        public void DestoryPool(string dataName)
        {
            Pool pool;
            if (_pools.TryGetValue(dataName, out pool))
            {
                _pools.Remove(dataName);
                for (int i = 0; i < pool.All.Count; i++)
                {
                    Object.Destroy(pool.All[i]);
                }
            }
        }

        private void FillPool(string dataName, Object asset, int count)
        {
            Pool pool;
            if (!_pools.TryGetValue(dataName, out pool))
            {
                pool = new Pool();
                _pools[dataName] = pool;
            }

            // Calling CreatePool again for the same name replaces the asset and adds count more
            // copies to the existing lists.
            pool.Asset = asset;
            for (int i = 0; i < count; i++)
            {
                pool.Free.Add(CreateObject(pool));
            }
        }

        private GameObject CreateObject(Pool pool)
        {
            // The asset must be a GameObject, or the as cast gives null; if the load found
            // nothing, Instantiate receives null and throws.
            GameObject obj = Object.Instantiate(pool.Asset) as GameObject;
            // Copies keep the asset's name (no "(Clone)"), so they can be told apart by name.
            obj.name = pool.Asset.name;
            obj.SetActive(false);
            pool.All.Add(obj);
            return obj;
        }
    }
}
