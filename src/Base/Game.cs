namespace ETHotfix
{
    public static class Game
    {
        private static Scene scene;
        private static EventSystem eventSystem;

        public static Scene Scene => scene ??= new Scene();

        public static EventSystem EventSystem => eventSystem ??= new EventSystem();

        /// <summary>
        /// Disposes the scene and forgets the systems (for a fresh start in one process).
        /// </summary>
        public static void Close()
        {
            scene?.Dispose();
            scene = null;
            eventSystem = null;
        }
    }
}
