using System.Collections.Generic;
using UnityEngine;

namespace CALVINEX
{
    /// <summary>
    /// Short-lived cache of server answers and friend pictures, by key. Each entry lives for the
    /// seconds given (real time), or for the whole run when forever is set.
    /// </summary>
    public class MRCacheManager : Singleton<MRCacheManager>
    {
        private class CacheItem
        {
            public object Value;
            public float ExpireTime;
            public bool Forever;
        }

        private Dictionary<string, CacheItem> _items = new Dictionary<string, CacheItem>();

        public void AddString(string key, string value, float lifeTime, bool forever)
        {
            Add(key, value, lifeTime, forever);
        }

        public void AddTex(string key, Texture tex, float lifeTime, bool forever)
        {
            Add(key, tex, lifeTime, forever);
        }

        private void Add(string key, object value, float lifeTime, bool forever)
        {
            _items[key] = new CacheItem { Value = value, ExpireTime = Time.realtimeSinceStartup + lifeTime, Forever = forever };
        }

        /// <summary>
        /// An expired entry is dropped here.
        /// </summary>
        public bool Exist(string key)
        {
            CacheItem item;
            if (!_items.TryGetValue(key, out item))
                return false;
            if (!item.Forever && Time.realtimeSinceStartup > item.ExpireTime)
            {
                _items.Remove(key);
                return false;
            }
            return true;
        }

        public string GetStringByKey(string key)
        {
            return Exist(key) ? _items[key].Value as string : null;
        }

        public Texture GetTextureByKey(string key)
        {
            return Exist(key) ? _items[key].Value as Texture : null;
        }

        public void Remove(string key)
        {
            _items.Remove(key);
        }
    }
}
