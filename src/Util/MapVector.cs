/*
 * Keeps a Dictionary from key to node for lookup and a doubly linked list of the same nodes for
 * order. Add appends at the tail and removal unlinks in place, so both stay in step. Walks follow
 * next pointers and skip nodes flagged as removed.
 */
using System;
using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// Dictionary that keeps insertion order as a linked list of nodes. A removed node keeps its
    /// Next, so a walk may remove the node it stands on.
    /// </summary>
    public class MapVector<K, V>
    {
        public class Node
        {
            internal Node prev;
            internal Node next;
            internal bool removed;
            public K Key { get; internal set; }
            public V Value { get; internal set; }
            public Node Next { get { return next; } }
        }

        readonly Dictionary<K, Node> m_nodes = new Dictionary<K, Node>();
        Node m_first;
        Node m_last;

        public Node First { get { return m_first; } }
        public int Count { get { return m_nodes.Count; } }

        public bool ContainsKey(K key)
        {
            return m_nodes.ContainsKey(key);
        }

        public V Get(K key)
        {
            Node node;
            // An absent key and a stored default value give the same result; ContainsKey tells
            // them apart.
            return m_nodes.TryGetValue(key, out node) ? node.Value : default(V);
        }

        public void Add(K key, V value)
        {
            Node node = new Node() { Key = key, Value = value, prev = m_last };
            // Dictionary.Add throws on a duplicate key before any link changes, so a failed Add
            // leaves the order intact.
            m_nodes.Add(key, node);
            if (m_last != null) m_last.next = node;
            else m_first = node;
            m_last = node;
        }

        /// <summary>
        /// Returns the removed value, or default when the key is absent.
        /// </summary>
        public V Remove(K key)
        {
            Node node;
            if (!m_nodes.TryGetValue(key, out node)) return default(V);
            Remove(node);
            return node.Value;
        }

        public void Remove(Node node)
        {
            // The flag and the dictionary check make a second removal of the same node do nothing
            // instead of unlinking its neighbours again.
            if (node.removed || !m_nodes.Remove(node.Key)) return;
            node.removed = true;
            if (node.prev != null) node.prev.next = node.next;
            else m_first = node.next;
            if (node.next != null) node.next.prev = node.prev;
            else m_last = node.prev;
        }

        public void Clear()
        {
            // Flagging every node lets a ForEach already under way skip the rest, since the
            // cleared nodes keep their next links.
            for (Node node = m_first; node != null; node = node.next) node.removed = true;
            m_nodes.Clear();
            m_first = m_last = null;
        }

        public V Find(Predicate<V> match)
        {
            for (Node node = m_first; node != null; node = node.next)
            {
                if (match(node.Value)) return node.Value;
            }
            return default(V);
        }

        public void ForEach(Action<Node> action)
        {
            Node node = m_first;
            while (node != null)
            {
                if (!node.removed) action(node);
                // next is read after action runs, so removing the current node still lets the walk
                // continue, while removing a later node unlinks it so it is never reached.
                node = node.next;
            }
        }
    }
}
