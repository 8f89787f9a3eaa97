/*
 * Recycles prefab instances. GetObjectFromPool picks a prefab by its index in the list passed to
 * SetUnits, so SetUnits must be called first. It then reuses a pooled copy or instantiates one
 * marked with its prefab. AddObjectToPool deactivates an object and stacks it under that prefab
 * for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ToolScripts
{
    public class PoolManager
    {
        private List<GameObject> _units;
        private readonly Dictionary<GameObject, Stack<GameObject>> _pools = new Dictionary<GameObject, Stack<GameObject>>();

        public void SetUnits(List<GameObject> units)
        {
            _units = units;
        }

        public GameObject GetObjectFromPool(int index)
        {
            var prefab = _units[index];
            GameObject obj;
            if (_pools.TryGetValue(prefab, out var pool) && pool.Count > 0)
            {
                obj = pool.Pop();
            }
            else
            {
                obj = Object.Instantiate(prefab);
                obj.AddComponent<PoolObjectFlag>().Spawner = prefab;
            }

            obj.SetActive(true);
            return obj;
        }

        public void AddObjectToPool(GameObject obj)
        {
            obj.SetActive(false);
            // The object must come from GetObjectFromPool, which adds the PoolObjectFlag read
            // here.
            var spawner = obj.GetComponent<PoolObjectFlag>().Spawner;
            if (!_pools.TryGetValue(spawner, out var pool))
            {
                pool = new Stack<GameObject>();
                _pools[spawner] = pool;
            }

            pool.Push(obj);
        }
    }
}
