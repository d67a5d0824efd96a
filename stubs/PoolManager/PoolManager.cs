// Stand-in for the Pool Manager add-on (PathologicalGames), a plain stand-in: real pooling of instances on the engine stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

        // Host hook: counts down delayed despawns on scaled time.
        public static void HostStep(float deltaTime)
        {
            foreach (var pool in new List<SpawnPool>(Pools.all.Values)) pool.Step(deltaTime);
        }

        public static void HostReset() { Pools.all.Clear(); }
    }

    // Pools by name; a pool is made on first use.
    public class SpawnPoolsDict
    {
        internal readonly Dictionary<string, SpawnPool> all = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                if (!all.TryGetValue(poolName, out var pool)) all[poolName] = pool = new SpawnPool();
                return pool;
            }
        }
    }

    public class SpawnPool
    {
        readonly Dictionary<GameObject, List<Transform>> free = new Dictionary<GameObject, List<Transform>>();
        readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();
        readonly HashSet<Transform> idle = new HashSet<Transform>();
        readonly List<KeyValuePair<Transform, float>> timed = new List<KeyValuePair<Transform, float>>();

        internal SpawnPool() { }

        // Reuses a despawned instance of the prefab or makes one; activates it and sends OnSpawned.
        public Transform Spawn(GameObject prefab) { return Spawn(prefab, null, null); }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab, (Vector3?)pos, rot); }

        Transform Spawn(GameObject prefab, Vector3? pos, Quaternion? rot)
        {
            if (!free.TryGetValue(prefab, out var list)) free[prefab] = list = new List<Transform>();
            list.RemoveAll(t => t == null);
            Transform inst;
            if (list.Count > 0) { inst = list[list.Count - 1]; list.RemoveAt(list.Count - 1); idle.Remove(inst); }
            else
            {
                inst = Object.Instantiate(prefab).transform;
                prefabOf[inst] = prefab;
            }
            if (pos.HasValue) { inst.position = pos.Value; inst.rotation = rot.Value; }
            inst.gameObject.SetActive(true);
            EngineHost.BroadcastMessage(inst.gameObject, "OnSpawned");
            return inst;
        }

        // Sends OnDespawned and deactivates; an instance this pool made goes back to its prefab's free list.
        public void Despawn(Transform instance)
        {
            timed.RemoveAll(p => p.Key == (object)instance);
            if (instance == null || idle.Contains(instance)) return;
            bool ours = prefabOf.TryGetValue(instance, out var prefab);
            if (!ours && !instance.gameObject.activeSelf) return;
            EngineHost.BroadcastMessage(instance.gameObject, "OnDespawned");
            instance.gameObject.SetActive(false);
            if (ours) { idle.Add(instance); free[prefab].Add(instance); }
        }

        public void Despawn(Transform instance, float seconds)
        {
            timed.RemoveAll(p => p.Key == (object)instance);
            timed.Add(new KeyValuePair<Transform, float>(instance, seconds));
        }

        internal void Step(float dt)
        {
            var due = new List<Transform>();
            for (int i = 0; i < timed.Count; i++)
            {
                float left = timed[i].Value - dt;
                if (left <= 0) due.Add(timed[i].Key);
                else timed[i] = new KeyValuePair<Transform, float>(timed[i].Key, left);
            }
            foreach (var t in due) Despawn(t);
        }
    }
}
