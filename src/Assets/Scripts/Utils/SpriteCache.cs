/*
 * Gives one shared instance that loads Sprites from Resources by path. Each sprite is kept in an
 * LRUCache created with capacity 40, so a cached key skips Resources.Load.
 */
using LRUCache.Implementation;
using UnityEngine;

namespace Assets.Scripts.Utils{
    public class SpriteCache
    {
        private static SpriteCache _instance;
        private LRUCache<string, Sprite> _spritesCache;

        private SpriteCache()
        {
            _spritesCache = new LRUCache<string, Sprite>(40);
        }

        //获取单例
        public static SpriteCache Instance()
        {
            return _instance ?? (_instance = new SpriteCache());
        }

        public Sprite GetSprite(string key)
        {
            if (_spritesCache.ContainsKey(key))
            {
                return _spritesCache.GetItem(key).Data;
            }
            // On a miss the loaded result is inserted under the same key before it is returned.
            var sp = Resources.Load<Sprite>(key);
            _spritesCache.Insert(key, sp);
            return sp;
        }
    }
}
