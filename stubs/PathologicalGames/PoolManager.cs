// Stand-in for PoolManager (PathologicalGames): named pools of prefab instances, spawned and despawned for reuse.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        // Pools by name, registered when they awake.
        internal static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();

        static PoolManager()
        {
            EngineHost.ResetHooks += Pools.Clear;
        }

        public static SpawnPool TilePool
        {
            get { return Pools.GetValueOrDefault("TilePool"); }
        }

        public static SpawnPool ObjectPool
        {
            get { return Pools.GetValueOrDefault("ObjectPool"); }
        }
    }

    // The host names the pool and fills prefabs.
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = string.Empty;
        public List<GameObject> prefabs = new List<GameObject>();

        private readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();
        private readonly List<Transform> despawned = new List<Transform>();

        private void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        private void OnDestroy()
        {
            if (PoolManager.Pools.GetValueOrDefault(poolName) == this)
                PoolManager.Pools.Remove(poolName);
        }

        // A despawned instance of that prefab comes back active under the pool; otherwise a new copy is made there.
        public Transform Spawn(string prefabName)
        {
            GameObject prefab = prefabs.Find(p => p.name == prefabName);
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

        // Sends OnDespawned to the instance's components (and its children's), then deactivates it; an instance already
        // despawned stays as it is.
        public void Despawn(Transform instance)
        {
            if (despawned.Contains(instance))
                return;
            foreach (MonoBehaviour behaviour in instance.GetComponentsInChildren<MonoBehaviour>(true))
                Engine.Call(behaviour, "OnDespawned");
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
            if (instance != null)
                Despawn(instance);
        }
    }
}
