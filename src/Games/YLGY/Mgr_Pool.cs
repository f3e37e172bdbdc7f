/*
 * Pools MonoBehaviour prefabs so instances are reused instead of re-created. Spawn keeps one Pool
 * per prefab, keyed by the prefab GameObject's instance ID and created on first use under a shared
 * "[Pool]" root. It takes the first despawned instance or instantiates a new one tagged with
 * PooledObject, and moves it into the pool's spawns list. Despawn reverses this and notifies the
 * optional IPooledCallback. Init must run before the first Spawn because it sets the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class Mgr_Pool : MgrBase
    {
        public Dictionary<int, Pool> map = new Dictionary<int, Pool>();
        public Transform root;

        public override void Init()
        {
            // Reuses an existing "[Pool]" child of gm's transform, otherwise creates one and
            // attaches it there.
            root = gm.transform.Find("[Pool]") ?? new GameObject("[Pool]").transform;
            root.SetParent(gm.transform);
        }

        public T Spawn<T>(T pfb, Transform parent = null) where T : MonoBehaviour
        {
            // Keying by the prefab's instance ID sends every Spawn of the same prefab to the same
            // pool.
            if (!map.TryGetValue(pfb.gameObject.GetInstanceID(), out var pool))
            {
                pool = new GameObject("Pool - " + pfb.name).AddComponent<Pool>();
                pool.transform.SetParent(root);
                pool.pfb = pfb.gameObject;
                map[pfb.gameObject.GetInstanceID()] = pool;
            }

            PooledObject spawn;
            bool newSpawn = false;
            if (pool.despawns.Count == 0)
            {
                // The callback is looked up once at creation and cached, so an IPooledCallback
                // added to the instance later is never called.
                spawn = UnityEngine.Object.Instantiate(pool.pfb, parent).AddComponent<PooledObject>();
                spawn.pool = pool;
                spawn.callback = spawn.GetComponent<IPooledCallback>();
                newSpawn = true;
            }
            else
            {
                // Reuses the earliest despawned instance.
                spawn = pool.despawns[0];
                pool.despawns.RemoveAt(0);
            }

            pool.spawns.Add(spawn);

            // Transform is reset relative to the new parent on every spawn, so reused objects come
            // back like fresh ones.
            spawn.transform.SetParent(parent);
            spawn.transform.localPosition = Vector3.zero;
            spawn.transform.localRotation = Quaternion.identity;
            spawn.transform.localScale = Vector3.one;
            spawn.gameObject.SetActive(true);
            // On first creation pobj is assigned and OnInstantiated runs before OnSpawned; later
            // reuses only call OnSpawned.
            if (spawn.callback != null)
            {
                if (newSpawn)
                {
                    spawn.callback.pobj = spawn;
                }

                if (newSpawn)
                {
                    spawn.callback.OnInstantiated();
                }

                spawn.callback.OnSpawned();
            }

            // T must be a component on the root of the prefab, or this returns null.
            return spawn.GetComponent<T>();
        }

        public void Despawn<T>(T go) where T : MonoBehaviour
        {
            if (go == null)
            {
                return;
            }

            // Only objects created by Spawn carry PooledObject; anything else is logged and left
            // untouched.
            if (!go.TryGetComponent<PooledObject>(out var pool))
            {
                Debug.LogError($"回收错误:{go.name}" + "缺少脚本PooledObject; 只能回收由对象池派生的对象");
                return;
            }

            Despawn(pool);
        }


        public void Despawn(PooledObject pobj)
        {
            // A second Despawn of the same object finds it missing from spawns and is ignored, so
            // it never enters despawns twice.
            if (!pobj.pool.spawns.Contains(pobj))
            {
                Debug.Log($"回收失败:{pobj.name}" + "对象不在pool的激活列表中,忽略本次操作; 可能了出现重复回收的情况; ");
                return;
            }

            // The object is deactivated and parked under its pool before OnDespawned runs.
            pobj.gameObject.SetActive(false);
            pobj.pool.spawns.Remove(pobj);
            pobj.pool.despawns.Add(pobj);
            pobj.transform.SetParent(pobj.pool.transform);
            pobj.callback?.OnDespawned();
        }
    }

    public class Pool : MonoBehaviour
    {
        public GameObject pfb { get; set; }
        public List<PooledObject> despawns = new List<PooledObject>();
        public List<PooledObject> spawns = new List<PooledObject>();
    }

    public class PooledObject : MonoBehaviour
    {
        public Pool pool { get; set; }
        public IPooledCallback callback { get; set; }
    }
}
