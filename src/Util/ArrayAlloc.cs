/*
 * Two array allocators: the generic one creates a fresh array on each request and does nothing on
 * free, while the byte one routes its static Alloc and Free through one shared size-class pool.
 */
namespace Util {
	internal class DefaultArrayAlloc<T> : IArrayAlloc<T> {

		public static readonly DefaultArrayAlloc<T> alloc = new DefaultArrayAlloc<T>();

		public T[] _Alloc(int size) {
			return new T[size];
		}
		public void _Free(T[] buffer) { }
	}

	public sealed class PoolByteArrayAlloc : IArrayAlloc<byte> {
		private static readonly _ArrayAllocImpl<byte> impl;
		public static readonly IArrayAlloc<byte> alloc;
		public static readonly byte[] Empty;

		static PoolByteArrayAlloc() {
			alloc = new PoolByteArrayAlloc();
			Empty = new byte[0];
			impl = new _ArrayAllocImpl<byte>();
		}
		public static byte[] Alloc(int size) {
			return alloc._Alloc(size);
		}
		public static void Free(byte[] buffer) {
            alloc._Free(buffer);
		}
		/// <summary>
		/// Zero or negative sizes return the shared Empty array instead of a pooled one; freeing
		/// Empty is harmless because the pool skips arrays shorter than one element.
		/// </summary>
		byte[] IArrayAlloc<byte>._Alloc(int size) {
			if (size > 0)
				return impl.Alloc(size);
			return Empty;
		}
		void IArrayAlloc<byte>._Free(byte[] buffer) {
			impl.Free(buffer);
		}
	}
}
