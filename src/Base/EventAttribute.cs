using System;

namespace ETHotfix
{
    /// <summary>
    /// Registers an AEvent watcher under an event name for EventSystem.Run.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EventAttribute : Attribute
    {
        public string Type { get; }

        public EventAttribute(string type)
        {
            Type = type;
        }
    }
}
