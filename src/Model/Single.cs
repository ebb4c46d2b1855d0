namespace ETModel
{
    /// <summary>
    /// Holds one lazily made instance of T.
    /// </summary>
    public class Single<T> where T : new()
    {
        private static T ins;

        public static T Ins => ins ??= new T();
    }
}
