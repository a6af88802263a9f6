using System.Collections.Generic;

namespace LRUCache.Implementation
{
    /// <summary>
    /// One cached entry; Data is the cached value.
    /// </summary>
    public class Node<K, V>
    {
        public K Key;
        public V Data;
    }

    /// <summary>
    /// Cache of fixed capacity: a lookup makes an entry the most recent, and an insert into a full
    /// cache drops the least recently used entry.
    /// </summary>
    public class LRUCache<K, V>
    {
        private readonly int capacity;
        private readonly Dictionary<K, LinkedListNode<Node<K, V>>> map = new Dictionary<K, LinkedListNode<Node<K, V>>>();
        private readonly LinkedList<Node<K, V>> order = new LinkedList<Node<K, V>>();

        public LRUCache(int capacity)
        {
            this.capacity = capacity;
        }

        public bool ContainsKey(K key)
        {
            return map.ContainsKey(key);
        }

        public Node<K, V> GetItem(K key)
        {
            LinkedListNode<Node<K, V>> node;
            if (!map.TryGetValue(key, out node))
                return null;
            order.Remove(node);
            order.AddFirst(node);
            return node.Value;
        }

        public void Insert(K key, V data)
        {
            LinkedListNode<Node<K, V>> old;
            if (map.TryGetValue(key, out old))
            {
                order.Remove(old);
            }
            else if (map.Count >= capacity)
            {
                map.Remove(order.Last.Value.Key);
                order.RemoveLast();
            }
            map[key] = order.AddFirst(new Node<K, V> { Key = key, Data = data });
        }
    }
}
