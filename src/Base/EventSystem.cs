/*
 * Scans each given assembly once by reflection and files instances of the attributed types in
 * tables keyed by component type, event name or message type, then runs them on request: Awake
 * when a component is created, Update for the gathered components, Run for named events with one
 * or two arguments, and Dispatch for pushed messages. Components whose type has an update system
 * are gathered as they are awakened and dropped on the first Update after disposal. Awake, Update
 * and Run calls go through Try, so one failing system or watcher is logged and the rest still run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Finds the [ObjectSystem] awake and update systems, [Event] watchers and [MessageHandler]
    /// handlers of the assemblies it is given, and runs them.
    /// </summary>
    public sealed class EventSystem
    {
        /// <summary>
        /// Assemblies already scanned; adding one again is ignored, so no system is registered
        /// twice.
        /// </summary>
        private readonly HashSet<Assembly> assemblies = new HashSet<Assembly>();
        private readonly Dictionary<Type, List<IAwakeSystem>> awakeSystems = new Dictionary<Type, List<IAwakeSystem>>();
        private readonly Dictionary<Type, List<IUpdateSystem>> updateSystems = new Dictionary<Type, List<IUpdateSystem>>();
        /// <summary>
        /// Components with an update system, added as they are awakened and removed in Update once
        /// disposed.
        /// </summary>
        private readonly List<Component> updated = new List<Component>();
        private readonly Dictionary<string, List<IEvent>> events = new Dictionary<string, List<IEvent>>();
        private readonly Dictionary<Type, List<IMHandler>> handlers = new Dictionary<Type, List<IMHandler>>();

        public void Add(Assembly assembly)
        {
            if (!assemblies.Add(assembly))
            {
                return;
            }
            foreach (Type type in assembly.GetTypes())
            {
                // Abstract bases and open generics such as AwakeSystem<T> cannot be instantiated
                // by Activator, so they are skipped.
                if (type.IsAbstract || type.ContainsGenericParameters)
                {
                    continue;
                }
                if (type.IsDefined(typeof(ObjectSystemAttribute), false))
                {
                    // One instance registers as both an awake and an update system when it
                    // implements both interfaces.
                    object system = Activator.CreateInstance(type);
                    if (system is IAwakeSystem awakeSystem)
                    {
                        GetList(awakeSystems, awakeSystem.Type()).Add(awakeSystem);
                    }
                    if (system is IUpdateSystem updateSystem)
                    {
                        GetList(updateSystems, updateSystem.Type()).Add(updateSystem);
                    }
                }
                foreach (EventAttribute attribute in type.GetCustomAttributes<EventAttribute>(false))
                {
                    // Each [Event] on a class makes its own instance, so a class carrying two
                    // names becomes two watchers.
                    GetList(events, attribute.Type).Add((IEvent)Activator.CreateInstance(type));
                }
                if (type.IsDefined(typeof(MessageHandlerAttribute), false))
                {
                    IMHandler handler = (IMHandler)Activator.CreateInstance(type);
                    // Handlers are keyed by the message type they declare, and Dispatch looks up
                    // the exact runtime type of the message.
                    GetList(handlers, handler.GetMessageType()).Add(handler);
                }
            }
        }

        private static List<V> GetList<K, V>(Dictionary<K, List<V>> map, K key)
        {
            if (!map.TryGetValue(key, out List<V> list))
            {
                list = new List<V>();
                map.Add(key, list);
            }
            return list;
        }

        private IEnumerable<IAwakeSystem> AwakeSystemsOf(Component component)
        {
            // Every new component passes here, so this is where the ones to update are noted.
            if (updateSystems.ContainsKey(component.GetType()))
            {
                updated.Add(component);
            }
            if (awakeSystems.TryGetValue(component.GetType(), out List<IAwakeSystem> list))
            {
                return list;
            }
            // With no awake system the component is still created and, if updatable, still noted.
            return Array.Empty<IAwakeSystem>();
        }

        // A failing system is logged, so one broken Awake does not stop the others.
        public void Awake(Component component)
        {
            foreach (IAwakeSystem system in AwakeSystemsOf(component))
            {
                if (system is IAwake awake)
                {
                    Try(() => awake.Run(component));
                }
            }
        }

        public void Awake<A>(Component component, A a)
        {
            foreach (IAwakeSystem system in AwakeSystemsOf(component))
            {
                if (system is IAwake<A> awake)
                {
                    Try(() => awake.Run(component, a));
                }
            }
        }

        public void Awake<A, B>(Component component, A a, B b)
        {
            foreach (IAwakeSystem system in AwakeSystemsOf(component))
            {
                if (system is IAwake<A, B> awake)
                {
                    Try(() => awake.Run(component, a, b));
                }
            }
        }

        /// <summary>
        /// Runs the update systems of every live component that has one.
        /// </summary>
        public void Update()
        {
            // Iterates a copy so that disposed components can be removed from the list inside the
            // loop.
            foreach (Component component in updated.ToArray())
            {
                if (component.IsDisposed)
                {
                    updated.Remove(component);
                    continue;
                }
                // The indexer cannot miss, because a component is only noted when its type has an
                // update-system entry.
                foreach (IUpdateSystem system in updateSystems[component.GetType()])
                {
                    Try(() => system.Run(component));
                }
            }
        }

        private List<IEvent> Watchers(string type)
        {
            events.TryGetValue(type, out List<IEvent> list);
            // An unknown event name gives an empty list, so Run with no watchers does nothing.
            return list ?? new List<IEvent>();
        }

        public void Run<A>(string type, A a)
        {
            foreach (IEvent e in Watchers(type))
            {
                // Calls the one-argument Handle; an AEvent<A, B> watcher under this name throws,
                // and the exception is logged.
                Try(() => e.Handle(a));
            }
        }

        public void Run<A, B>(string type, A a, B b)
        {
            foreach (IEvent e in Watchers(type))
            {
                Try(() => e.Handle(a, b));
            }
        }

        /// <summary>
        /// Hands a pushed message to every [MessageHandler] of its type.
        /// </summary>
        public void Dispatch(ETModel.Session session, object message)
        {
            if (!handlers.TryGetValue(message.GetType(), out List<IMHandler> list))
            {
                Log.Warning($"no handler for {message.GetType().Name}");
                return;
            }
            foreach (IMHandler handler in list)
            {
                // Handlers are called without Try and without awaiting; AMHandler.Handle does its
                // own type and session checks.
                handler.Handle(session, message);
            }
        }

        private static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Only the exception is logged; the caller's loop goes on to the next system or
                // watcher.
                Log.Error(e.ToString());
            }
        }
    }
}
