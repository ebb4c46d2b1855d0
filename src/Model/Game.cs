using System.Collections.Generic;

namespace ETModel
{
    public static class Game
    {
        private static Scene scene;
        private static readonly List<Session> sessions = new List<Session>();

        public static Scene Scene => scene ??= new Scene();

        /// <summary>
        /// One main-thread step of the model: hands out what the sessions received, completes due
        /// timers, and runs work posted to the main thread.
        /// </summary>
        public static void Update()
        {
            foreach (Session session in sessions.ToArray())
            {
                session.Update();
            }
            Scene.GetComponent<TimerComponent>()?.Update();
            MainThreadSynchronizationContext.Instance.Update();
        }

        internal static void AddSession(Session session)
        {
            sessions.Add(session);
        }

        internal static void RemoveSession(Session session)
        {
            sessions.Remove(session);
        }
    }
}
