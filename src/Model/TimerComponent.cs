using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Timers on UnityEngine.Time.time; Game.Update completes the due ones each frame.
    /// </summary>
    public class TimerComponent
    {
        private class Timer
        {
            public float Till;
            public ETTaskCompletionSource Tcs;
        }

        private readonly List<Timer> timers = new List<Timer>();

        public ETTask WaitAsync(long time)
        {
            ETTaskCompletionSource tcs = new ETTaskCompletionSource();
            timers.Add(new Timer { Till = Time.time + time / 1000f, Tcs = tcs });
            return tcs.Task;
        }

        public void Update()
        {
            float now = Time.time;
            List<Timer> due = timers.FindAll(t => t.Till <= now);
            if (due.Count == 0)
            {
                return;
            }
            timers.RemoveAll(t => t.Till <= now);
            // Earliest first; continuations may add new timers, which wait for a later frame.
            due.Sort((a, b) => a.Till.CompareTo(b.Till));
            foreach (Timer timer in due)
            {
                timer.Tcs.SetResult();
            }
        }
    }
}
