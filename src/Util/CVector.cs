using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// List with a stack-style Pop from the end.
    /// </summary>
    public class CVector<T> : List<T>
    {
        public CVector() { }
        public CVector(int capacity) : base(capacity) { }

        /// <summary>
        /// Removes and returns the last item, or default when empty.
        /// </summary>
        public T Pop()
        {
            if (Count == 0) return default(T);
            T item = this[Count - 1];
            RemoveAt(Count - 1);
            return item;
        }
    }
}
