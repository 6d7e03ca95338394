using UnityEngine;

namespace Coldfix
{
    public static class Utils
    {
        /// <summary>
        /// The object's path from its root, names joined with separator, e.g. "Canvas/Panel/Btn".
        /// </summary>
        public static string GetRoute(Transform transform, string separator)
        {
            string route = transform.name;
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                route = parent.name + separator + route;
            }
            return route;
        }
    }
}
