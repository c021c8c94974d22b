// Stand-in for the TNet networking plug-in's List<T>: a growable list with a comparison-delegate sort,
// written from what the project's lobby code calls (Add, Remove, Clear, Count, indexer, Get, Sort, foreach).

using System.Collections;
using System.Collections.Generic;

namespace TNet
{
	/// <summary>
	/// Growable list of items.
	/// </summary>

	public class List<T> : IEnumerable<T>
	{
		/// <summary>
		/// Comparison used by Sort: negative when left goes first, positive when right goes first.
		/// </summary>

		public delegate int CompareFunc (T left, T right);

		private T[] _items = new T[8];
		private int _count;

		/// <summary>
		/// Number of items in the list.
		/// </summary>

		public int Count { get { return _count; } }

		/// <summary>
		/// Item at the given index.
		/// </summary>

		public T this[int index] { get { return _items[index]; } }

		/// <summary>
		/// Item at the given index.
		/// </summary>

		public T Get (int index) { return _items[index]; }

		/// <summary>
		/// Add an item to the end of the list.
		/// </summary>

		public void Add (T item)
		{
			if (_count == _items.Length) System.Array.Resize(ref _items, _items.Length * 2);
			_items[_count++] = item;
		}

		/// <summary>
		/// Remove the first occurrence of the item. Returns whether it was found.
		/// </summary>

		public bool Remove (T item)
		{
			int index = System.Array.IndexOf(_items, item, 0, _count);
			if (index < 0) return false;
			--_count;
			System.Array.Copy(_items, index + 1, _items, index, _count - index);
			_items[_count] = default(T);
			return true;
		}

		/// <summary>
		/// Remove all items.
		/// </summary>

		public void Clear ()
		{
			System.Array.Clear(_items, 0, _count);
			_count = 0;
		}

		/// <summary>
		/// Stable sort with the given comparison (items that compare equal keep their order).
		/// </summary>

		public void Sort (CompareFunc comparer)
		{
			for (int i = 1; i < _count; ++i)
			{
				T item = _items[i];
				int j = i - 1;

				while (j >= 0 && comparer(_items[j], item) > 0)
				{
					_items[j + 1] = _items[j];
					--j;
				}
				_items[j + 1] = item;
			}
		}

		public IEnumerator<T> GetEnumerator ()
		{
			for (int i = 0; i < _count; ++i) yield return _items[i];
		}

		IEnumerator IEnumerable.GetEnumerator () { return GetEnumerator(); }
	}
}
