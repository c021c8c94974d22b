using System;
using System.Collections.Generic;

/// <summary>
/// A binary heap ordered by a comparison: Pop gives the item that compares greatest. The
/// path-finding comparisons compare costs in reverse, so there the cheapest item comes first.
/// After an item's priority changes, UpdateKey moves it to its new place.
/// </summary>
public class Heap<T>
{
	private const int kDefaultCapacity = 16;

	private readonly List<T> _items;
	private readonly Comparison<T> _comparison;
	// Position of each item in _items, so Contains and UpdateKey need no search.
	private readonly Dictionary<T, int> _indices;
	private int _nullCount = 0;

	#region Constructors

	public Heap(Comparison<T> comparison)
		: this(kDefaultCapacity, comparison)
	{
	}

	public Heap(int capacity, Comparison<T> comparison)
	{
		_items = new List<T>(capacity);
		_indices = new Dictionary<T, int>(capacity);
		_comparison = comparison;
	}

	#endregion

	#region Properties

	public int Count
	{
		get { return _items.Count; }
	}

	#endregion

	#region Public Methods

	public void Add(T item)
	{
		if (item == null)
		{
			_nullCount++;
		}
		_items.Add(item);
		SetIndex(item, _items.Count - 1);
		SiftUp(_items.Count - 1);
	}

	/// <summary>
	/// Removes and gives the top item. The heap must not be empty.
	/// </summary>
	public T Pop()
	{
		T top = _items[0];
		int last = _items.Count - 1;
		Swap(0, last);
		_items.RemoveAt(last);
		RemoveIndex(top);
		if (_items.Count > 0)
		{
			SiftDown(0);
		}
		return top;
	}

	public bool Contains(T item)
	{
		return item == null ? _nullCount > 0 : _indices.ContainsKey(item);
	}

	/// <summary>
	/// Restores the order after the item's priority has changed; an item not in the heap is left
	/// out.
	/// </summary>
	public void UpdateKey(T item)
	{
		int index;
		if (item == null || !_indices.TryGetValue(item, out index))
		{
			return;
		}
		SiftDown(SiftUp(index));
	}

	public void Clear()
	{
		_items.Clear();
		_indices.Clear();
		_nullCount = 0;
	}

	#endregion

	#region Private Methods

	// Moves the item at index up past every parent it compares greater than; gives its new index.
	private int SiftUp(int index)
	{
		while (index > 0)
		{
			int parent = (index - 1) / 2;
			if (_comparison(_items[index], _items[parent]) <= 0)
			{
				break;
			}
			Swap(index, parent);
			index = parent;
		}
		return index;
	}

	private void SiftDown(int index)
	{
		int count = _items.Count;
		while (true)
		{
			int left = 2 * index + 1;
			int right = left + 1;
			int largest = index;
			if (left < count && _comparison(_items[left], _items[largest]) > 0)
			{
				largest = left;
			}
			if (right < count && _comparison(_items[right], _items[largest]) > 0)
			{
				largest = right;
			}
			if (largest == index)
			{
				return;
			}
			Swap(index, largest);
			index = largest;
		}
	}

	private void Swap(int a, int b)
	{
		T itemA = _items[a];
		T itemB = _items[b];
		_items[a] = itemB;
		_items[b] = itemA;
		SetIndex(itemA, b);
		SetIndex(itemB, a);
	}

	// Null items can't be dictionary keys; they are only counted.
	private void SetIndex(T item, int index)
	{
		if (item != null)
		{
			_indices[item] = index;
		}
	}

	private void RemoveIndex(T item)
	{
		if (item == null)
		{
			_nullCount--;
		}
		else
		{
			_indices.Remove(item);
		}
	}

	#endregion
}
