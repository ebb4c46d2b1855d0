using System;

namespace ETHotfix
{
    /// <summary>
    /// Marks an AMHandler for EventSystem.Add to register with the dispatcher.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageHandlerAttribute : Attribute
    {
    }
}
