using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Framework
{
	/// <summary>
	/// Thread-safe FennoVan List that should be used when accessed by multiple-threads.
	/// 
	/// This class implements IList and uses a lock for every operation - except for enumeration of the collection,
	/// in which uses a lock and copies the items for enumeration.
	/// </summary>
	/// <typeparam name="T">Item to be contained in the list.</typeparam>
	[Serializable]
	public class ThreadSafeList<T> : IList<T>, IThreadSafeList<T>
	{
		private readonly List<T> _inner = new List<T>();

		public ThreadSafeList()
		{
		}
		
		[DebuggerStepThrough]
		public ThreadSafeList(IEnumerable<T> source)
		{
			// Takes a copy of the source; later changes to the source are not seen here.
			_inner = source.ToList();
		}

		public int Count
		{
			get { lock (this) { return _inner.Count; } }
		}

		public bool IsReadOnly
		{
			get { lock (this) {  return ((ICollection<T>)_inner).IsReadOnly; } }
		}

		private List<T> GetCopy()
		{
			lock (this)
			{
				return _inner.ToList();
			}
		}

		public List<T> ToList()
		{
			return GetCopy();
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Enumeration walks a snapshot taken under the lock, so concurrent changes never
			// invalidate the enumerator, but they are not seen either.
			return GetCopy().GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(T item)
		{
			lock (this) { _inner.Add(item); }
		}

		public void Clear()
		{
			lock (this) { _inner.Clear(); }
		}

		public bool Contains(T item)
		{
			lock (this) { return _inner.Contains(item); }
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			lock (this) { _inner.CopyTo(array, arrayIndex); }
		}

		public bool Remove(T item)
		{
			lock (this) { return _inner.Remove(item); }
		}

		public int IndexOf(T item)
		{
			lock (this) { return _inner.IndexOf(item); }
		}

		public void Insert(int index, T item)
		{
			lock (this) { _inner.Insert(index, item); }
		}

		public void RemoveAt(int index)
		{
			lock (this) { _inner.RemoveAt(index); }
		}

		public void AddRange(IEnumerable<T> source)
		{
			// Copies the source under its own lock, then adds the copy under this lock, so the
			// two locks are never held at the same time.
			if (source is IThreadSafeList<T> threadSafeList)  // could use a template, but then ICollection inherits IThreadSafeList as well
			{
				List<T> items;
				lock (threadSafeList.GetLock())
				{
					items = threadSafeList.UnsafeGetInner().ToList();
				}
				lock (this)
				{
					_inner.AddRange(items);
				}
			}
			else
			{
				lock (this)
				{
					_inner.AddRange(source);	
				}
			}
		}

		public T FirstOrDefault()
		{
			lock (this)
			{
				// Returns default(T) on an empty list instead of throwing.
				return _inner.Count < 1 ? default(T) : _inner[0];
			}
		}

		public bool Any() { lock (this) { return _inner.Count > 0; } }

		public bool Any(Func<T, bool> predicate) {
			lock (this) { return _inner.Any(predicate); }
		}
		
		public int RemoveAll(Predicate<T> predicate)
		{
			lock (this) { return _inner.RemoveAll(predicate); }
		}

		public T Find(Predicate<T> predicate)
		{
			lock (this) { return _inner.Find(predicate); }
		}

		public IEnumerable<TR> Select<TR>(Func<T, TR> selector)
		{
			// The LINQ query is run to a list inside the lock, so the result is a snapshot.
			lock (this) { return _inner.Select(selector).ToList(); }
		}

		public IEnumerable<T> Where(Func<T, bool> predicate)
		{
			lock (this) { return _inner.Where(predicate).ToList(); }
		}

		public IEnumerable<TC> OfType<TC>()
		{
			lock (this) { return _inner.OfType<TC>().ToList(); }
		}

		public T First()
		{
			// Throws InvalidOperationException on an empty list.
			lock (this) { return _inner.First(); }
		}
		
		public T Last()
		{
			lock (this) { return _inner.Last(); }
		}

		public T this[int index]
		{
			get { lock (this) { return _inner[index]; } }
			set { lock (this) { _inner[index] = value; } }
		}


		/// <summary>
		/// Exposes this instance as the lock, matching lock(this) in every member, so another list
		/// can lock it in AddRange.
		/// </summary>
		object IThreadSafeList<T>.GetLock()
		{
			return this;
		}

		IList<T> IThreadSafeList<T>.UnsafeGetInner()
		{
			return _inner;
		}

	}
}
