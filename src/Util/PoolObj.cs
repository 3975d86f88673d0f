/*
 * Keeps one static pool per type of reusable objects: Alloc takes a cached instance or constructs
 * a new one, and Free resets it with UnInitialize and queues it back. AutoRelease objects are
 * handed ReturnObject so they can return themselves. Both paths lock the pool instance, and every
 * return trims the queue.
 */
using System;
using System.Collections.Generic;

namespace Util {
	/// <summary>
	/// 可以托管管理的，请注意：T要实现一个无参的构造函数
	/// </summary>
	public sealed class PoolObj<T> : IAlloc<T> where T : class, IPoolable, new() 
    {
		public const int MinPoolSize = 16;
		private static readonly IAlloc<T> m_alloc = new PoolObj<T>();
        
		public static T Alloc()
		{
			return m_alloc._Alloc();
		}
		public static void Free(T t)
		{
			m_alloc._Free(t);
		}

		public int Count
		{
			get
			{
				return m_cache.Count;
			}
		}

        private int totalCount;
        private Queue<T> m_cache = new Queue<T>(MinPoolSize);
		public PoolObj()
		{
			totalCount = 0;
		}
		T IAlloc<T>._Alloc()
		{
            lock (this)
            {
				// Reuses a cached instance if there is one; otherwise it calls the parameterless
				// constructor that the new() constraint requires.
				var obj = (m_cache.Count > 0) ? m_cache.Dequeue() : new T();
				AutoRelease release = obj as AutoRelease;
				if (release != null)
                    release.__SetPoolHandler(ReturnObject);
				return obj;
            }
		}
		void IAlloc<T>._Free(T obj)
		{
            ReturnObject(obj);
		}
		private void ReturnObject(IPoolable obj)
		{
			lock (this)
			{
				try
				{
					// If UnInitialize throws, the error is logged and the object is not queued.
					obj.UnInitialize();
                    m_cache.Enqueue(obj as T);
					ShrinkPool();
				}
				catch (Exception e)
				{
                    Logger.Instance.Error(e.Message, e);
				}
			}
		}
        private void ShrinkPool()
        {
            int release_count = 0;
            if (m_cache.Count > totalCount * 3 / 4)
                release_count = totalCount / 4;
            if (release_count < MinPoolSize)
                release_count = MinPoolSize;
            // With totalCount at 0, release_count ends at 16, so a queue of 20 drops its 4 oldest
            // entries and keeps 16.
            int shrink = m_cache.Count - release_count;
            for(int i = 0; i < shrink; ++i)
            {
                m_cache.Dequeue();
            }
        }
	}
}
