using System;

namespace ETModel
{
    /// <summary>
    /// A hotfix Component type marked with this gets no GameObject of its own at construction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HideInHierarchyAttribute : Attribute
    {
    }
}
