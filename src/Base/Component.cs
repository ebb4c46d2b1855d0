using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// Base of the hotfix components. Each gets a GameObject named after its type at
    /// construction, unless the type is marked [HideInHierarchy].
    /// </summary>
    public class Component : IDisposable
    {
        private static long lastId;

        public long Id { get; set; }

        /// <summary>
        /// The entity that owns this component, null for one made by ComponentFactory.
        /// </summary>
        public Entity Entity { get; internal set; }

        public GameObject GameObject { get; set; }

        public bool IsDisposed { get; private set; }

        public Component()
        {
            Id = ++lastId;
            if (!GetType().IsDefined(typeof(HideInHierarchyAttribute), true))
            {
                GameObject = new GameObject(GetType().Name);
            }
        }

        /// <summary>
        /// Leaves the owner and destroys the GameObject (at the end of the frame, as Unity does,
        /// so overrides may still read it after base.Dispose()).
        /// </summary>
        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            Entity?.Remove(this);
            Entity = null;
            if (GameObject != null)
            {
                UnityEngine.Object.Destroy(GameObject);
            }
        }
    }
}
