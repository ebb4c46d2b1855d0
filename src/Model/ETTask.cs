/*
 * Tasks that finish on the thread that completes them. SetResult or SetException marks a task done
 * and runs, right away, every continuation registered before that point. A continuation registered
 * after completion runs at once. Each task is its own awaiter, so GetResult rethrows a stored
 * exception with the stack trace from where it was captured. A task can complete only once.
 * ETTask<T> follows the same scheme and also stores a value, and ETTaskCompletionSource is the
 * outside code that calls the internal setters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace ETModel
{
    /// <summary>
    /// Single-threaded task: continuations run synchronously, on the thread that completes it.
    /// The task is its own awaiter.
    /// </summary>
    [AsyncMethodBuilder(typeof(ETAsyncTaskMethodBuilder))]
    public class ETTask : ICriticalNotifyCompletion
    {
        /// <summary>
        /// A shared task that is already finished. Awaiting it resumes immediately, and completing
        /// it throws because IsCompleted starts true.
        /// </summary>
        public static ETTask CompletedTask { get; } = new ETTask { IsCompleted = true };

        /// <summary>
        /// A multicast delegate. Each UnsafeOnCompleted call made before completion adds one
        /// handler, and Complete runs them all in the order they were registered.
        /// </summary>
        private Action continuation;
        private ExceptionDispatchInfo exception;

        public bool IsCompleted { get; private set; }

        public ETTask GetAwaiter()
        {
            return this;
        }

        public void GetResult()
        {
            // With no stored exception this simply returns. Otherwise the exception is rethrown
            // through ExceptionDispatchInfo, which keeps the stack trace from where it was
            // captured.
            exception?.Throw();
        }

        internal void SetResult()
        {
            Complete();
        }

        internal void SetException(Exception e)
        {
            exception = ExceptionDispatchInfo.Capture(e);
            Complete();
        }

        private void Complete()
        {
            // Completion is one-shot. SetException has already replaced the stored exception
            // before this check throws.
            if (IsCompleted)
            {
                throw new InvalidOperationException("ETTask already completed");
            }
            IsCompleted = true;
            // The handlers are detached before they run. A handler that registers another one then
            // sees IsCompleted as true and runs it at once, so nothing is lost in the cleared
            // field.
            Action c = continuation;
            continuation = null;
            c?.Invoke();
        }

        public void OnCompleted(Action c)
        {
            UnsafeOnCompleted(c);
        }

        public void UnsafeOnCompleted(Action c)
        {
            // The task is already finished, so the continuation runs now, on this thread, before
            // control returns to the awaiting code.
            if (IsCompleted)
            {
                c();
                return;
            }
            continuation += c;
        }

        /// <summary>
        /// Runs the task without awaiting it; an exception it ends with is logged.
        /// </summary>
        public void Coroutine()
        {
            // Awaiting inside an ETVoid method means the exception ends that method instead of
            // staying stored in this task unobserved.
            InnerCoroutine();
        }

        private async ETVoid InnerCoroutine()
        {
            await this;
        }
    }

    [AsyncMethodBuilder(typeof(ETAsyncTaskMethodBuilder<>))]
    public class ETTask<T> : ICriticalNotifyCompletion
    {
        private Action continuation;
        private ExceptionDispatchInfo exception;
        private T result;

        public bool IsCompleted { get; private set; }

        public ETTask<T> GetAwaiter()
        {
            return this;
        }

        public T GetResult()
        {
            exception?.Throw();
            // Before completion this returns default(T).
            return result;
        }

        internal void SetResult(T value)
        {
            // The value is stored before Complete, so continuations that call GetResult see it.
            result = value;
            Complete();
        }

        internal void SetException(Exception e)
        {
            exception = ExceptionDispatchInfo.Capture(e);
            Complete();
        }

        private void Complete()
        {
            if (IsCompleted)
            {
                throw new InvalidOperationException("ETTask already completed");
            }
            IsCompleted = true;
            Action c = continuation;
            continuation = null;
            c?.Invoke();
        }

        public void OnCompleted(Action c)
        {
            UnsafeOnCompleted(c);
        }

        public void UnsafeOnCompleted(Action c)
        {
            if (IsCompleted)
            {
                c();
                return;
            }
            continuation += c;
        }
    }
}
