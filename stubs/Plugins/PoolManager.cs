// Stand-in for the PoolManager plug-in (PathologicalGames): pools of copies of named prefabs that
// the scene holds. Spawn re-activates a despawned copy or makes a new one, so a copy's OnEnable is
// its spawn; Despawn deactivates it for reuse.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        private readonly List<Transform> prefabs = new List<Transform>();
        private readonly List<(Transform prefab, Transform copy)> copies = new List<(Transform, Transform)>();

        /// <summary>The copies out of the pool, oldest first.</summary>
        public readonly List<Transform> Spawned = new List<Transform>();

        /// <summary>Host: a prefab this pool makes copies of; it leaves the scene.</summary>
        public void AddPrefab(GameObject prefab)
        {
            Engine.MakeAsset(prefab);
            prefabs.Add(prefab.transform);
        }

        private void Awake()
        {
            PoolManager.Pools[name] = this;
        }

        private void OnDestroy()
        {
            if (PoolManager.Pools.TryGetValue(name, out SpawnPool pool) && pool == this)
            {
                PoolManager.Pools.Remove(name);
            }
        }

        public Transform Spawn(string prefabName)
        {
            Transform prefab = prefabs.First(p => p.name == prefabName);
            Transform copy = copies.Where(c => c.prefab == prefab && c.copy != null && !c.copy.gameObject.activeSelf).Select(c => c.copy).FirstOrDefault();
            if (copy == null)
            {
                copy = Instantiate(prefab, transform);
                copies.Add((prefab, copy));
                Spawned.Add(copy);
            }
            else
            {
                Spawned.Add(copy);
                copy.gameObject.SetActive(true);
            }
            return copy;
        }

        public void Despawn(Transform instance)
        {
            if (Spawned.Remove(instance))
            {
                instance.gameObject.SetActive(false);
            }
        }
    }
}
