/*
 * Keeps the current server session on a scene component and exposes the live component through the
 * static Instance, which Awake sets and Dispose clears.
 */
namespace ETHotfix
{
    [ObjectSystem]
    public class SessionComponentAwakeSystem : AwakeSystem<SessionComponent>
    {
        public override void Awake(SessionComponent self)
        {
            self.Awake();
        }
    }

    /// <summary>
    /// Holds the session to the game server.
    /// </summary>
    public class SessionComponent : Component
    {
        public static SessionComponent Instance { get; private set; }

        public Session Session { get; set; }

        public void Awake()
        {
            Instance = this;
        }

        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            base.Dispose();
            // Disposing the held session also fails its pending calls with an exception.
            Session?.Dispose();
            Session = null;
            Instance = null;
        }
    }
}
