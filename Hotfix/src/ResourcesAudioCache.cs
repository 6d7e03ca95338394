/*
 * Keeps up to a fixed number of loaded objects by name and evicts the least recently used one when
 * full. The list holds recency order with the newest at index 0, and the dictionary gives lookup
 * by name. Both must change together on every add, eviction and hit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    public class ResourcesAudioCache
    {
        string type;
        int maxCacheCount = 50;//缓存最大数目
        List<Object> lsReference = new List<Object>();
        Dictionary<string, Object> dicCache = new Dictionary<string, Object>();

        public ResourcesAudioCache(string cacheType, int maxCount)
        {
            type = cacheType;
            maxCacheCount = maxCount;
        }
        public void Add(string name, Object ob)
        {
            if (ob == null)
            {
                Debug.LogError("加载音效错误 name=" + name);
                return;
            }
            // Renaming the object to its key lets eviction find the dictionary entry through the
            // object's name. Adding a name that is already present makes Dictionary.Add throw.
            ob.name = name;
            if (lsReference.Count >= maxCacheCount)
            {
                dicCache.Remove(lsReference[lsReference.Count - 1].name);
                lsReference.RemoveAt(lsReference.Count - 1);
            }
            lsReference.Insert(0, ob);//插入第一位
            dicCache.Add(name, ob);
        }
        public Object Get(string name)
        {
            Object ob;
            if (dicCache.TryGetValue(name, out ob))
            {
                lsReference.Remove(ob);
                lsReference.Insert(0, ob);//插入第一位
            }
            return ob;
        }
    }

}
