/*
 * Async method builders for methods that return ETTask, ETTask<T> and ETVoid. Start runs the state
 * machine at once on the caller's thread. The first await that does not finish immediately makes
 * one runner holding a copy of the state machine and hands its Run to every awaiter after that.
 * Tasks are made lazily: a method with no value that completes without suspending gets
 * ETTask.CompletedTask, and one that throws or suspends gets a new ETTask. ETVoid methods have no
 * task, so their exceptions only reach Log.Error.
 */
using System;
using System.Runtime.CompilerServices;

namespace ETModel
{
    // The state machine is copied into one runner on its first await, so later awaits resume
    // that same copy (Release builds make state machines structs).
    internal sealed class MoveNextRunner<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// The copy that every later resume runs on; the builder inside it is the one whose
        /// SetResult completes the task.
        /// </summary>
        public TStateMachine StateMachine;

        public void Run()
        {
            StateMachine.MoveNext();
        }
    }

    /// <summary>
    /// A default value is a valid builder, because both fields are filled in only when needed.
    /// </summary>
    public struct ETAsyncTaskMethodBuilder
    {
        private ETTask task;
        private Action moveNext;

        public static ETAsyncTaskMethodBuilder Create()
        {
            return default;
        }

        /// <summary>
        /// The caller reads this after Start returns; a suspended method has set task in
        /// GetMoveNext by then, so the caller and the resumed copy share one ETTask.
        /// </summary>
        public ETTask Task => task ??= new ETTask();

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
            // A method that finished before any await suspended never made a task, so it gets the
            // shared completed one and nothing is allocated.
            if (task == null)
            {
                task = ETTask.CompletedTask;
                return;
            }
            task.SetResult();
        }

        /// <summary>
        /// A throw before the first suspension still needs a task to carry the exception, so one is
        /// made here.
        /// </summary>
        public void SetException(Exception e)
        {
            (task ??= new ETTask()).SetException(e);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
        }

        private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            // Only the first suspension makes a runner; later awaits reuse moveNext, which already
            // points at the copied state machine.
            if (moveNext == null)
            {
                // The task and moveNext are set before the copy because this builder lives inside
                // the state machine. If the copy came first, the runner's builder would have a
                // null task, its SetResult would fall back to ETTask.CompletedTask, and the task
                // the caller holds would never finish.
                task ??= new ETTask();
                MoveNextRunner<TStateMachine> runner = new MoveNextRunner<TStateMachine>();
                moveNext = runner.Run;
                runner.StateMachine = stateMachine;
            }
            return moveNext;
        }
    }

    /// <summary>
    /// Uses the same scheme as the builder above, for methods that return ETTask&lt;T&gt;.
    /// </summary>
    public struct ETAsyncTaskMethodBuilder<T>
    {
        private ETTask<T> task;
        private Action moveNext;

        public static ETAsyncTaskMethodBuilder<T> Create()
        {
            return default;
        }

        public ETTask<T> Task => task ??= new ETTask<T>();

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        /// <summary>
        /// There is no shared completed task that can hold a value, so a method that finishes
        /// without suspending gets a new ETTask&lt;T&gt; carrying its result.
        /// </summary>
        public void SetResult(T result)
        {
            (task ??= new ETTask<T>()).SetResult(result);
        }

        public void SetException(Exception e)
        {
            (task ??= new ETTask<T>()).SetException(e);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
        }

        private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (moveNext == null)
            {
                // Set before the copy for the same reason as in the non-generic builder.
                task ??= new ETTask<T>();
                MoveNextRunner<TStateMachine> runner = new MoveNextRunner<TStateMachine>();
                moveNext = runner.Run;
                runner.StateMachine = stateMachine;
            }
            return moveNext;
        }
    }

    /// <summary>
    /// Builder for fire-and-forget ETVoid methods: there is no task to complete, so results are
    /// dropped and exceptions are only logged.
    /// </summary>
    public struct AsyncETVoidMethodBuilder
    {
        private Action moveNext;

        public static AsyncETVoidMethodBuilder Create()
        {
            return default;
        }

        /// <summary>
        /// Always the default value, since this builder keeps no task.
        /// </summary>
        public ETVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
        }

        public void SetException(Exception e)
        {
            // The exception is logged and not rethrown, so this log is the only place an ETVoid
            // method's failure appears.
            Log.Error(e.ToString());
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
        }

        private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            // Only moveNext is set here, because no task has to be shared with a caller.
            if (moveNext == null)
            {
                MoveNextRunner<TStateMachine> runner = new MoveNextRunner<TStateMachine>();
                moveNext = runner.Run;
                runner.StateMachine = stateMachine;
            }
            return moveNext;
        }
    }
}
