// Stand-in for the third-party LRUCache library (namespace LRUCache.Implementation): a cache of
// fixed capacity that drops its least recently used entry to make room.
using System.Collections.Generic;

namespace LRUCache.Implementation
{
    public class Node<K, V>
    {
        public K Key;
        public V Data;
    }

    public class LRUCache<K, V>
    {
        readonly int capacity;
        readonly Dictionary<K, LinkedListNode<Node<K, V>>> map = new Dictionary<K, LinkedListNode<Node<K, V>>>();
        readonly LinkedList<Node<K, V>> order = new LinkedList<Node<K, V>>();   // most recent first

        public LRUCache(int capacity) { this.capacity = capacity; }

        public bool ContainsKey(K key) { return map.ContainsKey(key); }

        public Node<K, V> GetItem(K key)
        {
            LinkedListNode<Node<K, V>> node;
            if (!map.TryGetValue(key, out node)) return null;
            order.Remove(node);
            order.AddFirst(node);
            return node.Value;
        }

        public void Insert(K key, V data)
        {
            LinkedListNode<Node<K, V>> old;
            if (map.TryGetValue(key, out old)) order.Remove(old);
            else if (map.Count >= capacity)
            {
                map.Remove(order.Last.Value.Key);
                order.RemoveLast();
            }
            map[key] = order.AddFirst(new Node<K, V> { Key = key, Data = data });
        }
    }
}
