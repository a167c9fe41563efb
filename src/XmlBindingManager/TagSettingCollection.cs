/*
 * Typed list of TagSetting objects where every member forwards to one ArrayList. The IList members
 * that take object cast to TagSetting and call the typed member, so a value of another type throws
 * InvalidCastException before reaching the list, while null passes the cast. Enumeration goes
 * through the nested Enumerator, which wraps the ArrayList's own enumerator.
 */
using System;
using System.Collections;

namespace XmlBindingManager
{
	[Serializable]
	public class TagSettingCollection : ITagSettingList
	{
		/// <summary>
		/// Changing the list while an enumerator is live makes that enumerator throw on its next
		/// MoveNext.
		/// </summary>
		private ArrayList _innerList = new ArrayList();

		private sealed class Enumerator : ITagSettingEnumerator
		{
			private readonly IEnumerator _innerEnumerator;

			internal Enumerator(TagSettingCollection collection)
			{
				_innerEnumerator = collection._innerList.GetEnumerator();
			}
			public TagSetting Current
			{
				// Before the first MoveNext or after the end, the ArrayList enumerator throws
				// InvalidOperationException.
				get { return (TagSetting)_innerEnumerator.Current; }
			}
			object IEnumerator.Current
			{
				get { return _innerEnumerator.Current; }
			}
			public bool MoveNext()
			{
				return _innerEnumerator.MoveNext();
			}
			public void Reset()
			{
				_innerEnumerator.Reset();
			}
		}

		public int Count
		{
			get { return _innerList.Count; }
		}
		public bool IsSynchronized
		{
			get { return _innerList.IsSynchronized; }
		}
		public object SyncRoot
		{
			get { return _innerList.SyncRoot; }
		}
		public bool IsFixedSize
		{
			get { return _innerList.IsFixedSize; }
		}
		public bool IsReadOnly
		{
			get { return _innerList.IsReadOnly; }
		}
		public TagSetting this[int index]
		{
			get { return (TagSetting)_innerList[index]; }
			set { _innerList[index] = value; }
		}
		object IList.this[int index]
		{
			get { return this[index]; }
			set { this[index] = (TagSetting)value; }
		}
		/// <summary>
		/// Returns the index the item landed at, e.g. 0 for the first Add to an empty list;
		/// duplicates and null are accepted.
		/// </summary>
		public int Add(TagSetting value)
		{
			return _innerList.Add(value);
		}
		int IList.Add(object value)
		{
			return Add((TagSetting)value);
		}
		public void Clear()
		{
			_innerList.Clear();
		}
		/// <summary>
		/// TagSetting keeps reference Equals, so a new TagSetting("add", "key") is not found even
		/// when one with the same values is stored.
		/// </summary>
		public bool Contains(TagSetting value)
		{
			return _innerList.Contains(value);
		}
		bool IList.Contains(object value)
		{
			return Contains((TagSetting)value);
		}
		public int IndexOf(TagSetting value)
		{
			return _innerList.IndexOf(value);
		}
		int IList.IndexOf(object value)
		{
			return IndexOf((TagSetting)value);
		}
		public void Insert(int index, TagSetting value)
		{
			_innerList.Insert(index, value);
		}
		void IList.Insert(int index, object value)
		{
			Insert(index, (TagSetting)value);
		}
		/// <summary>
		/// Removes only the first match and does nothing when there is none.
		/// </summary>
		public void Remove(TagSetting value)
		{
			_innerList.Remove(value);
		}
		void IList.Remove(object value)
		{
			Remove((TagSetting)value);
		}
		public void RemoveAt(int index)
		{
			_innerList.RemoveAt(index);
		}
		public void CopyTo(TagSetting[] array, int arrayIndex)
		{
			_innerList.CopyTo(array, arrayIndex);
		}
		/// <summary>
		/// Copies without casting, so the target array's element type must accept TagSetting.
		/// </summary>
		void ICollection.CopyTo(Array array, int arrayIndex)
		{
			_innerList.CopyTo(array, arrayIndex);
		}
		public ITagSettingEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
