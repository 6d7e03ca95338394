/*
 * Thin static wrappers that turn objects into JSON and back through LitJson's JsonMapper.
 */
using LitJson;

namespace Hotfix
{
    public static class JsonHelper
    {
        public static string ToJson(object o)
        {
            return JsonMapper.ToJson(o);
        }

        public static T ToObject<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }
    }
}
