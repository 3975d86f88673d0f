using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// Writers Add to the back list; the reader takes it whole with GetAndSwap. The list given out
    /// stays the reader's until the next GetAndSwap.
    /// </summary>
    public class DoubleBuffer<T>
    {
        List<T> m_back = new List<T>();
        List<T> m_front = new List<T>();

        public void Add(T item)
        {
            lock (this)
            {
                m_back.Add(item);
            }
        }

        public void Clear()
        {
            lock (this)
            {
                m_back.Clear();
                m_front.Clear();
            }
        }

        public IList<T> GetAndSwap()
        {
            lock (this)
            {
                List<T> ret = m_back;
                m_back = m_front;
                m_back.Clear();
                m_front = ret;
                return ret;
            }
        }
    }
}
