using System;

namespace ETHotfix
{
    /// <summary>
    /// Marks a system class (an AwakeSystem) for EventSystem.Add to register.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ObjectSystemAttribute : Attribute
    {
    }
}
