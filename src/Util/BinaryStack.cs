/*
 * A binary min-heap kept in an array, where the element the comparer ranks lowest sits at index 0.
 * Add puts a new element at the end and sifts it up, and Pop moves the last element to the root
 * and sifts it down. The indexer setter and Remove restore heap order after an arbitrary slot
 * changes, so callers can update or delete items located with Find. Capacity doubles as needed and
 * never shrinks, and Clear only resets the count.
 */
using System.Collections.Generic;
using System;
namespace Util {
	public class BinaryStack<T> {
		private class Comp : IComparer<T> {
			private Comparison<T> comparison;

			public Comp(Comparison<T> comparison) {
				this.comparison = comparison;
			}

			public int Compare(T x, T y) {
				return comparison(x, y);
			}
		}

		private int m_count;
		private T[] m_nodes;
		private IComparer<T> m_comp;

		public BinaryStack(IComparer<T> comp, int capcity = 0) {
			if (capcity < 8) capcity = 8;
			m_nodes = new T[capcity];
			m_comp = comp != null ? comp : Comparer<T>.Default;
			m_count = 0;
		}
		public BinaryStack(Comparison<T> comp) : this(new Comp(comp), 64) { }

		public int count { get { return m_count; } }

		public void Add(T no) {
			int x = m_count++;
			// Growth happens once the count reaches the array length. With capacity 8, for
			// example, the eighth Add doubles the array to 16 before storing.
			if (m_count >= m_nodes.Length) {
				T[] temp = m_nodes;
				m_nodes = new T[m_nodes.Length << 1];
				Array.Copy(temp, 0, m_nodes, 0, temp.Length);
			}
			m_nodes[x] = no;
			FilterUp(x);
		}

		public T Pop() {
			if (m_count > 0) {
				T top_no = m_nodes[0];
				m_nodes[0] = m_nodes[--m_count];
				FilterDown(0);
				return top_no;
			}
			// An empty heap returns default(T) rather than throwing, so a stored default value
			// looks the same as an empty heap.
			return default(T);
		}

		public void Clear() {
			m_count = 0;
		}

		public T Peek() {
			return m_count > 0 ? m_nodes[0] : default(T);
		}

		public T this[int index] {
			get { return m_nodes[index]; }
			set {
				// Comparing the old value with the new one picks the direction. A larger new value
				// may have to sink and a smaller one may have to rise.
				switch (Math.Sign(m_comp.Compare(m_nodes[index], value))) {
					case 0:
						m_nodes[index] = value;
						break;
					case -1:
						m_nodes[index] = value;
						FilterDown(index);
						break;
					case 1:
						m_nodes[index] = value;
						FilterUp(index);
						break;
				}
			}
		}
		/// <summary>
		/// The last element fills the hole and may belong above or below it, so both sift
		/// directions run. FilterUp is skipped when the removed slot was the last one.
		/// </summary>
		public T Remove(int index) {
			if (index >= count) {
				throw new IndexOutOfRangeException();
			}
			T ret = m_nodes[index];
			m_nodes[index] = m_nodes[--m_count];
			FilterDown(index);
			if (index < m_count) FilterUp(index);
			return ret;
		}

		public int Find(Predicate<T> match) {
			for (int i = 0; i < m_count; ++i) {
				if (match(m_nodes[i])) {
					return i;
				}
			}
			return -1;
		}

		private void FilterUp(int index) {
			// The parent of i is (i+1)/2-1. Index 5 gives 2, and index 0 gives -1, which ends the
			// recursion.
			int parent = ((index + 1) >> 1) - 1;
			if (parent >= 0) {
				if (m_comp.Compare(m_nodes[index], m_nodes[parent]) < 0) {
					T temp = m_nodes[index];
					m_nodes[index] = m_nodes[parent];
					m_nodes[parent] = temp;
					FilterUp(parent);
				}
			}
		}

		private void FilterDown(int index) {
			// Children of i sit at 2i+1 and 2i+2. minChildIndex stays 0 when i has no child, which
			// works as a marker because index 0 is never a child.
			int minChildIndex = 0;
			int leftChildIndex = (index << 1) + 1;
			int rightChildIndex = (index << 1) + 2;

			if (leftChildIndex < m_count) {
				minChildIndex = leftChildIndex;
			}

			if (rightChildIndex < m_count) {
				if (m_comp.Compare(m_nodes[rightChildIndex], m_nodes[leftChildIndex]) < 0) {
					minChildIndex = rightChildIndex;
				}
			}

			if (minChildIndex > 0)
			{
				if (m_comp.Compare(m_nodes[minChildIndex] , m_nodes[index]) < 0) {
					T temp = m_nodes[index];
					m_nodes[index] = m_nodes[minChildIndex];
					m_nodes[minChildIndex] = temp;
					FilterDown(minChildIndex);
				}
			}
		}
	}
}
