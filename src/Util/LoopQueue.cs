/*
 * A fixed-size ring buffer tracked by a head index and a count. Item i sits at (head + i) mod
 * capacity, so neither enqueue nor dequeue shifts elements.
 */
using System;

namespace Util
{
    /// <summary>
    /// Ring buffer holding exactly Capcity items; the indexer counts from the head.
    /// </summary>
    public class LoopQueue<T>
    {
        T[] m_items;
        int m_head;
        int m_count;

        public LoopQueue(int capcity)
        {
            m_items = new T[capcity];
        }

        public int Capcity { get { return m_items.Length; } }
        public int Count { get { return m_count; } }
        public bool Empty() { return m_count == 0; }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= m_count) throw new IndexOutOfRangeException();
                return m_items[(m_head + index) % m_items.Length];
            }
        }

        public void Enqueue(T item)
        {
            if (m_count == m_items.Length) throw new InvalidOperationException("queue is full");
            // The next free slot wraps: with capacity 4, head 3 and count 2, the new item goes to
            // (3 + 2) % 4 = 1.
            m_items[(m_head + m_count) % m_items.Length] = item;
            ++m_count;
        }

        /// <summary>
        /// Doubles the capacity first when full, keeping the order.
        /// </summary>
        public void EnqueueAndGrowIfFull(T item)
        {
            if (m_count == m_items.Length)
            {
                // Math.Max lets a zero-capacity queue grow to 1. Copying through the indexer
                // unwraps the items into order from index 0, which is why the head resets.
                T[] items = new T[Math.Max(1, m_items.Length * 2)];
                for (int i = 0; i < m_count; ++i) items[i] = this[i];
                m_items = items;
                m_head = 0;
            }
            Enqueue(item);
        }

        public T Peek()
        {
            if (m_count == 0) throw new InvalidOperationException("queue is empty");
            return m_items[m_head];
        }

        public T Dequeue()
        {
            T item = Peek();
            // Clearing the vacated slot drops the queue's reference to the item.
            m_items[m_head] = default(T);
            m_head = (m_head + 1) % m_items.Length;
            --m_count;
            return item;
        }
    }
}
