/*
 * Maps four levels onto Unity's console. Info and Debug both use the plain Debug.Log, so they look
 * identical there.
 */
namespace ETModel
{
    public static class Log
    {
        public static void Info(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void Debug(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void Warning(string msg)
        {
            UnityEngine.Debug.LogWarning(msg);
        }

        public static void Error(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }
    }
}
