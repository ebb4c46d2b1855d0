/*
 * Each source makes exactly one task when it is created and completes it from outside through the
 * task's internal setters. Calling SetResult or SetException a second time therefore throws.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// Completes an ETTask from outside (timers, RPC replies, connects).
    /// </summary>
    public class ETTaskCompletionSource
    {
        public ETTask Task { get; } = new ETTask();

        public void SetResult()
        {
            Task.SetResult();
        }

        public void SetException(Exception e)
        {
            Task.SetException(e);
        }
    }

    public class ETTaskCompletionSource<T>
    {
        public ETTask<T> Task { get; } = new ETTask<T>();

        public void SetResult(T result)
        {
            Task.SetResult(result);
        }

        public void SetException(Exception e)
        {
            Task.SetException(e);
        }
    }
}
