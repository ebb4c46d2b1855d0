using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ETModel
{
    /// <summary>
    /// Runs posted work on the main thread in Game.Update, as Unity's own context does. An
    /// exception that ends an `async void` method is posted here and logged, instead of
    /// ending the process.
    /// </summary>
    public class MainThreadSynchronizationContext : SynchronizationContext
    {
        public static MainThreadSynchronizationContext Instance { get; } = new MainThreadSynchronizationContext();

        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public override void Post(SendOrPostCallback callback, object state)
        {
            queue.Enqueue(() => callback(state));
        }

        public void Update()
        {
            while (queue.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e.ToString());
                }
            }
        }
    }
}
