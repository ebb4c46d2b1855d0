/*
 * Holds its child components in a dictionary keyed by the exact component type; AddComponent
 * registers, parents and awakens a child, Remove is the way back in when a child disposes itself,
 * and Dispose takes every child down before the entity itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
    /// <summary>
    /// A component that owns other components, at most one of each type.
    /// </summary>
    public class Entity : Component
    {
        private readonly Dictionary<Type, Component> components = new Dictionary<Type, Component>();

        /// <summary>
        /// Makes the component, puts its GameObject under this one's, and runs its AwakeSystem
        /// before returning.
        /// </summary>
        public K AddComponent<K>() where K : Component, new()
        {
            if (components.ContainsKey(typeof(K)))
            {
                throw new InvalidOperationException($"{GetType().Name} already has a {typeof(K).Name}");
            }
            K component = new K();
            component.Entity = this;
            // Keyed by typeof(K), which equals the runtime type because new K() makes exactly a K,
            // so the GetType() lookup in Remove finds it.
            components.Add(typeof(K), component);
            if (component.GameObject != null && GameObject != null)
            {
                component.GameObject.transform.SetParent(GameObject.transform, false);
            }
            Game.EventSystem.Awake(component);
            return component;
        }

        public K GetComponent<K>() where K : Component
        {
            // The lookup is by exact type: asking for a base type finds nothing and returns null.
            components.TryGetValue(typeof(K), out Component component);
            return (K)component;
        }

        internal void Remove(Component component)
        {
            Type type = component.GetType();
            if (components.TryGetValue(type, out Component c) && c == component)
            {
                components.Remove(type);
            }
        }

        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            // The values are copied first because each child's Dispose calls Remove, which would
            // change the dictionary during the loop.
            foreach (Component component in components.Values.ToArray())
            {
                component.Dispose();
            }
            components.Clear();
            base.Dispose();
        }
    }
}
