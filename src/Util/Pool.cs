/*
 * Pools instances of T behind static Alloc and Free. While the static safe flag is set, Alloc
 * returns a new T and Free does nothing. Otherwise both calls go through one shared instance that
 * reuses queued objects and hooks AutoRelease objects so they return themselves through
 * ReturnObject. On return it uninitializes, enqueues and trims the queue, all under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Util
{
    class Pool<T> : IAlloc<T> where T : class, IPoolable, new()
    {
        private Queue<T> m_cache = new Queue<T>(16);
        static bool safe = true;
        public const int MinPoolSize = 16;    // Count 小于此值得时候不回收
        private int totalCount;

        static readonly IAlloc<T> m_alloc = new PoolObj<T>();

        public static T Alloc()
        {
            if (safe) return new T();
            return m_alloc._Alloc();
        }

        public static void Free(T t)
        {
            if (safe) return;
            m_alloc._Free(t);
        }

        T IAlloc<T>._Alloc()
        {
            lock (this)
            {
                var result = m_cache.Count > 0 ? m_cache.Dequeue() : new T();

                var ar = result as AutoRelease;
                if (ar != null) // 自动释放
                    ar.__SetPoolHandler(ReturnObject);

                return result;
            }
        }

        void IAlloc<T>._Free(T obj)
        {
            ReturnObject(obj);
        }

        void ReturnObject(IPoolable obj)
        {
            lock (this)
            {
                try
                {
                    obj.UnInitialize();
                    m_cache.Enqueue(obj as T);
                    ShrinkPool();
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Keeps at least MinPoolSize objects, or a quarter of totalCount when the queue holds more
        /// than three quarters of it. Example: totalCount 100 with 80 queued gives min 25, so 55
        /// are dropped; with 50 queued, min is 16 and 34 are dropped.
        /// </summary>
        void ShrinkPool()
        {
            int min = 0;
            if (m_cache.Count > totalCount * 3 / 4)
                min = totalCount / 4;

            if (min < MinPoolSize)
                min = MinPoolSize;

            int remove = m_cache.Count - min;
            for (var i = 0; i < remove; ++i)
            {
                m_cache.Dequeue();
            }
        }

        public int Count
        {
            get { return m_cache.Count; }
        }
    }
}
