// Stand-in for Lean Pool (Lean.Pool): a GameObject pool with preload, capacity, recycling of the
// oldest live clone, and IPoolable spawn/despawn notifications.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public interface IPoolable
    {
        void OnSpawn();

        void OnDespawn();
    }

    public class LeanGameObjectPool : MonoBehaviour
    {
        /// <summary>
        /// Only None and IPoolable exist in this stub, while Lean Pool also offers SendMessage and
        /// BroadcastMessage notifications.
        /// </summary>
        public enum NotificationType
        {
            None,
            IPoolable
        }

        public GameObject Prefab;
        public NotificationType Notification = NotificationType.None;
        public int Preload;
        // 0 means no limit.
        public int Capacity;
        public bool Recycle;
        /// <summary>
        /// Persist and Stamp are stored but never read in this stub, so the pool is not kept across
        /// scene loads and clones are not renamed, unlike in Lean Pool.
        /// </summary>
        public bool Persist;
        public bool Stamp;
        public bool Warnings = true;

        // Live clones in spawn order (oldest first) and despawned clones kept under the pool.
        private List<GameObject> spawned;
        private List<GameObject> despawned;

        private void Start()
        {
            PreloadClones();
        }

        public GameObject Spawn(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (Prefab == null)
            {
                Debug.LogError("LeanGameObjectPool on " + name + " has no Prefab");
                return null;
            }
            PreloadClones();
            GameObject clone;
            if (despawned.Count > 0)
            {
                clone = despawned[despawned.Count - 1];
                despawned.RemoveAt(despawned.Count - 1);
            }
            else if (Capacity <= 0 || spawned.Count < Capacity)
            {
                clone = MakeClone();
            }
            else if (Recycle && spawned.Count > 0)
            {
                clone = spawned[0];
                spawned.RemoveAt(0);
                Notify(clone, false);
            }
            else
            {
                if (Warnings)
                {
                    Debug.LogWarning("LeanGameObjectPool " + name + " is full (" + Capacity + ")");
                }
                return null;
            }
            clone.transform.SetParent(parent, false);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.SetActive(true);
            spawned.Add(clone);
            Notify(clone, true);
            return clone;
        }

        /// <summary>
        /// This stub takes no delay and despawns at once, unlike Lean Pool's Despawn, which accepts
        /// a time to wait first.
        /// </summary>
        public void Despawn(GameObject clone)
        {
            if (spawned == null || clone == null)
            {
                Prune();
                return;
            }
            if (!spawned.Remove(clone))
            {
                if (Warnings && !despawned.Contains(clone))
                {
                    Debug.LogWarning("LeanGameObjectPool " + name + " did not spawn " + clone.name);
                }
                return;
            }
            Notify(clone, false);
            clone.SetActive(false);
            if (this != null)
            {
                clone.transform.SetParent(transform, false);
            }
            despawned.Add(clone);
        }

        private void PreloadClones()
        {
            if (spawned == null)
            {
                spawned = new List<GameObject>();
                despawned = new List<GameObject>();
            }
            Prune();
            if (Prefab == null)
            {
                return;
            }
            while (spawned.Count + despawned.Count < Preload && (Capacity <= 0 || spawned.Count + despawned.Count < Capacity))
            {
                despawned.Add(MakeClone());
            }
        }

        private GameObject MakeClone()
        {
            GameObject clone = Instantiate(Prefab);
            clone.SetActive(false);
            clone.transform.SetParent(transform, false);
            return clone;
        }

        // Forgets clones that were destroyed from outside.
        private void Prune()
        {
            if (spawned != null)
            {
                spawned.RemoveAll(c => c == null);
                despawned.RemoveAll(c => c == null);
            }
        }

        private void Notify(GameObject clone, bool spawn)
        {
            if (Notification != NotificationType.IPoolable)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in clone.GetComponents<MonoBehaviour>())
            {
                IPoolable poolable = behaviour as IPoolable;
                if (poolable == null)
                {
                    continue;
                }
                if (spawn)
                {
                    poolable.OnSpawn();
                }
                else
                {
                    poolable.OnDespawn();
                }
            }
        }
    }
}
