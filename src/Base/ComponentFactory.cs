/*
 * Creates components with no owner entity, so Entity stays null and the GameObject is not parented
 * under anything; each method then runs the awake systems of the matching arity.
 */
namespace ETHotfix
{
    /// <summary>
    /// Makes an ownerless component (with its GameObject) and runs its AwakeSystem.
    /// </summary>
    public static class ComponentFactory
    {
        public static T Create<T>() where T : Component, new()
        {
            T component = new T();
            Game.EventSystem.Awake(component);
            return component;
        }

        public static T Create<T, A>(A a) where T : Component, new()
        {
            T component = new T();
            Game.EventSystem.Awake(component, a);
            return component;
        }

        public static T CreateWithId<T, A>(long id, A a) where T : Component, new()
        {
            T component = new T();
            // The given id replaces the one the constructor drew from the counter, before Awake,
            // so awake systems already see it.
            component.Id = id;
            Game.EventSystem.Awake(component, a);
            return component;
        }

        public static T CreateWithId<T, A, B>(long id, A a, B b) where T : Component, new()
        {
            T component = new T();
            component.Id = id;
            Game.EventSystem.Awake(component, a, b);
            return component;
        }
    }
}
