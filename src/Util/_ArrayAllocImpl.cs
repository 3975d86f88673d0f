/*
 * A size-class array pool with thirteen buckets holding arrays of 1, 2, 4 and so on up to 4096
 * elements, each bucket pre-filled with 32 arrays. Alloc picks a bucket index from
 * FEMath.PowerOf2, then pops a cached array or makes a new one. Free pushes an array back only if
 * its length matches the bucket and the bucket has room. Requests above 4096 bypass the pool.
 */
namespace Util {
	internal class _ArrayAllocImpl<T> {
		private const int MinSize = 1;
		private const int MaxSize = 4 * 1024;

		System.Collections.Generic.List<DataBuffered> memories = new System.Collections.Generic.List<DataBuffered>(16);
		public _ArrayAllocImpl() {
			// Arguments are the element count, the number of arrays created up front, and the most
			// arrays kept. The 1024 and 2048 buckets keep up to 4096.
			Add(new DataBuffered(1, 32, 1024));
			Add(new DataBuffered(2, 32, 1024));
			Add(new DataBuffered(4, 32, 1024));
			Add(new DataBuffered(8, 32, 1024));
			Add(new DataBuffered(16, 32, 1024));
			Add(new DataBuffered(32, 32, 1024));
			Add(new DataBuffered(64, 32, 1024));
			Add(new DataBuffered(128, 32, 1024));
			Add(new DataBuffered(256, 32, 1024));
			Add(new DataBuffered(512, 32, 1024));
			Add(new DataBuffered(1024, 32, 4 * 1024));
			Add(new DataBuffered(2048, 32, 4 * 1024));
			Add(new DataBuffered(4096, 32, 1024));
		}

		private void Add(DataBuffered db) {
			memories.Add(db);
		}

		public T[] Alloc(int size) {
			if (size < MinSize)
				size = MinSize;

			if (size > MaxSize) {
				return new T[size];
			}
			int i = FEMath.PowerOf2(size);
			return memories[i].AllocBuffer();
		}
		public void Free(T[] buffer) {
			// Arrays outside the pooled range are not kept.
			if (buffer.Length > MaxSize || buffer.Length < MinSize)
				return;

			int i = FEMath.PowerOf2(buffer.Length);
			memories[i].FreeBuffer(buffer);
		}

		private class DataBuffered {
			T[][] m_datas;
			int m_size, m_cur, m_max;

			public DataBuffered() {
			}

			public DataBuffered(int size, int cur, int max) {
				m_size = size;
				m_cur = cur;
				m_max = max;
				m_datas = new T[max][];
				for (int i = 0; i < m_cur; ++i) {
					m_datas[i] = new T[size];
				}
			}

			public T[] AllocBuffer() {
				// Locking on the bucket's slot array lets Alloc and Free run from several threads.
				// An empty bucket falls back to a fresh array.
				lock (m_datas) {
					if (m_cur > 0) {
						return m_datas[--m_cur];
					}
				}

				return new T[m_size];
			}

			public void FreeBuffer(T[] buffer) {
				if (buffer == null)
					return;
				// Arrays of another length, or beyond m_max cached, are not kept.
				if (buffer.Length == m_size) {
					lock (m_datas) {
						if (m_cur < m_max) {
							m_datas[m_cur++] = buffer;
						}
					}
				}
			}
		}
	}
}
