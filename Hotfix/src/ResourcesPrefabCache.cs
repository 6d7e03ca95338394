/*
 * Holds up to maxCacheCount prefabs of one type and evicts the least recently used one when full.
 * Recency lives in the list with the newest first, and lookup in the dictionary keyed by the bare
 * name. Each object's own name is prefixed with the type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    public class ResourcesPrefabCache
    {
        public string type;
        public int maxCacheCount = 50;//缓存最大数目
        public List<Object> lsPrefabReference = new List<Object>();
        public Dictionary<string, Object> dicPrefabCache = new Dictionary<string, Object>();

        public ResourcesPrefabCache(string cacheType, int maxCount)
        {
            type = cacheType;
            maxCacheCount = maxCount;
        }
        public void AddPrefab(string name, Object ob)
        {
            string full_name = type + '/' + name;
            if (ob == null)
            {
                Debug.Log("加载预制体错误 name=" + full_name);
                return;
            }
            ob.name = full_name;
            if (lsPrefabReference.Count >= maxCacheCount)
            {
                // The stored name is "type/name", so stripping the type and slash recovers the
                // dictionary key: "effects/fire" with type "effects" gives Substring(8), which is
                // "fire".
                dicPrefabCache.Remove(lsPrefabReference[lsPrefabReference.Count - 1].name.Substring(type.Length + 1));
                lsPrefabReference.RemoveAt(lsPrefabReference.Count - 1);
            }
            lsPrefabReference.Insert(0, ob);//插入第一位
            // Adding a name already in the cache makes Dictionary.Add throw.
            dicPrefabCache.Add(name, ob);
        }
        public Object GetPrefab(string name)
        {
            Object ob;
            if (dicPrefabCache.TryGetValue(name, out ob))
            {
                lsPrefabReference.Remove(ob);
                lsPrefabReference.Insert(0, ob);//插入第一位
            }
            return ob;
        }
    }

}
