/*
 * Converts objects to JSON text and back through LitJson's JsonMapper, adding no settings of its
 * own.
 */
using LitJson;

namespace ETHotfix
{
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonMapper.ToJson(obj);
        }

        public static T FromJson<T>(string str)
        {
            return JsonMapper.ToObject<T>(str);
        }
    }
}
