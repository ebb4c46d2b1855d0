/*
 * Holds at most one component per exact type, keyed by typeof(T). A second AddComponent for the
 * same type throws and leaves the first component in place.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The model scene: one plain component per type.
    /// </summary>
    public class Scene
    {
        private readonly Dictionary<Type, object> components = new Dictionary<Type, object>();

        public T AddComponent<T>() where T : new()
        {
            if (components.ContainsKey(typeof(T)))
            {
                throw new InvalidOperationException($"the model scene already has a {typeof(T).Name}");
            }
            T component = new T();
            components.Add(typeof(T), component);
            return component;
        }

        public T GetComponent<T>()
        {
            components.TryGetValue(typeof(T), out object component);
            // For a missing reference type this returns null, which is why Game.Update calls
            // TimerComponent's Update through the ?. operator.
            return (T)component;
        }
    }
}
