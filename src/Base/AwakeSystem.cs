/*
 * Base classes for the per-type awake systems: Type() names the component type that EventSystem
 * files each system under, and EventSystem.Awake tests for the IAwake interface of matching arity,
 * so only a system whose argument types match runs.
 */
using System;

namespace ETHotfix
{
    public interface IAwakeSystem
    {
        Type Type();
    }

    public interface IAwake
    {
        void Run(object o);
    }

    public interface IAwake<A>
    {
        void Run(object o, A a);
    }

    public interface IAwake<A, B>
    {
        void Run(object o, A a, B b);
    }

    /// <summary>
    /// Runs when AddComponent or ComponentFactory makes a T (found by [ObjectSystem]).
    /// </summary>
    public abstract class AwakeSystem<T> : IAwakeSystem, IAwake
    {
        public Type Type()
        {
            return typeof(T);
        }

        public void Run(object o)
        {
            Awake((T)o);
        }

        public abstract void Awake(T self);
    }

    public abstract class AwakeSystem<T, A> : IAwakeSystem, IAwake<A>
    {
        public Type Type()
        {
            return typeof(T);
        }

        /// <summary>
        /// The match on IAwake&lt;A&gt; is exact: EventSystem.Awake&lt;int&gt; does not run an
        /// AwakeSystem&lt;T, long&gt;, because the generic interface is not variant.
        /// </summary>
        public void Run(object o, A a)
        {
            Awake((T)o, a);
        }

        public abstract void Awake(T self, A a);
    }

    public abstract class AwakeSystem<T, A, B> : IAwakeSystem, IAwake<A, B>
    {
        public Type Type()
        {
            return typeof(T);
        }

        public void Run(object o, A a, B b)
        {
            Awake((T)o, a, b);
        }

        public abstract void Awake(T self, A a, B b);
    }
}
