/*
 * Lazily creates the one shared Scene and EventSystem the first time each is read.
 */
namespace ETHotfix
{
    public static class Game
    {
        private static Scene scene;
        private static EventSystem eventSystem;

        public static Scene Scene => scene ??= new Scene();

        public static EventSystem EventSystem => eventSystem ??= new EventSystem();
    }
}
