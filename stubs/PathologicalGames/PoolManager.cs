// Stand-in for PoolManager (PathologicalGames): named pools of prefab instances, spawned and despawned for reuse.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        // Pools by name, registered when they awake.
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();

        static PoolManager()
        {
            PluginLoop.Reset += Pools.Clear;
        }

        public static SpawnPool TilePool
        {
            get { return Get("TilePool"); }
        }

        public static SpawnPool ObjectPool
        {
            get { return Get("ObjectPool"); }
        }

        private static SpawnPool Get(string name)
        {
            SpawnPool pool;
            return Pools.TryGetValue(name, out pool) ? pool : null;
        }
    }

    // The host names the pool (poolName, or the GameObject's name when empty) and fills prefabs.
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = string.Empty;
        public List<GameObject> prefabs = new List<GameObject>();

        private readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();
        private readonly List<Transform> despawned = new List<Transform>();

        private string Key
        {
            get { return string.IsNullOrEmpty(poolName) ? gameObject.name : poolName; }
        }

        private void Awake()
        {
            PoolManager.Pools[Key] = this;
        }

        private void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(Key, out registered) && registered == this)
                PoolManager.Pools.Remove(Key);
        }

        // A despawned instance of that prefab comes back active under the pool; otherwise a new copy is made there.
        public Transform Spawn(string prefabName)
        {
            GameObject prefab = prefabs.Find(p => p != null && p.name == prefabName);
            if (prefab == null)
            {
                Debug.LogError("SpawnPool " + Key + ": no prefab named " + prefabName);
                return null;
            }
            despawned.RemoveAll(t => t == null);
            Transform instance = despawned.Find(t => prefabOf[t] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
                instance.SetParent(transform, false);
                instance.gameObject.SetActive(true);
                return instance;
            }
            instance = Instantiate(prefab, transform).transform;
            prefabOf[instance] = prefab;
            return instance;
        }

        // Sends OnDespawned to the instance's components (and its children's), then deactivates it.
        public void Despawn(Transform instance)
        {
            if (instance == null || !prefabOf.ContainsKey(instance) || despawned.Contains(instance))
            {
                Debug.LogError("SpawnPool " + Key + ": " + (instance == null ? "null" : instance.name) + " is not spawned here");
                return;
            }
            foreach (MonoBehaviour behaviour in instance.GetComponentsInChildren<MonoBehaviour>(true))
            {
                MethodInfo method = behaviour.GetType().GetMethod("OnDespawned", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null)
                    method.Invoke(behaviour, null);
            }
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        private IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (instance != null && !despawned.Contains(instance))
                Despawn(instance);
        }
    }
}
