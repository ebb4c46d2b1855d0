/*
 * Base classes for named-event watchers of one or two arguments: EventSystem calls the IEvent
 * overload matching the count it was given, the matching overload casts and calls Run, and the
 * others throw ArgumentException, which EventSystem's Try logs.
 */
using System;

namespace ETHotfix
{
    /// <summary>
    /// A watcher of a named event with one argument (registered by [Event(name)]).
    /// </summary>
    public abstract class AEvent<A> : IEvent
    {
        public void Handle()
        {
            throw new ArgumentException($"{GetType().Name} takes 1 argument, not 0");
        }

        public void Handle(object a)
        {
            // An argument whose type does not fit A makes this cast throw, and Try in EventSystem
            // logs that as well.
            Run((A)a);
        }

        public void Handle(object a, object b)
        {
            throw new ArgumentException($"{GetType().Name} takes 1 argument, not 2");
        }

        public void Handle(object a, object b, object c)
        {
            throw new ArgumentException($"{GetType().Name} takes 1 argument, not 3");
        }

        public abstract void Run(A a);
    }

    public abstract class AEvent<A, B> : IEvent
    {
        public void Handle()
        {
            throw new ArgumentException($"{GetType().Name} takes 2 arguments, not 0");
        }

        public void Handle(object a)
        {
            throw new ArgumentException($"{GetType().Name} takes 2 arguments, not 1");
        }

        public void Handle(object a, object b)
        {
            // Both casts must succeed; Run<A, B> hands the arguments over in the order the watcher
            // declares them.
            Run((A)a, (B)b);
        }

        public void Handle(object a, object b, object c)
        {
            throw new ArgumentException($"{GetType().Name} takes 2 arguments, not 3");
        }

        public abstract void Run(A a, B b);
    }
}
