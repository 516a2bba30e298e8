using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LanreFen.FennoVan.Core.Framework
{
	/// <summary>
	/// class is used to watch property changes.
	/// 
	/// Wrap a value in an ObservableProperty, and later check if it's changed via IsDirty and get the value. 
	/// You can optionally reset the dirty flag by using GetIfDirtyAndReset method
	/// 
	/// This class is particular useful in Unity, where UI changes should only happen in the main thread.  Rarely does any GetComponent call 
	/// (including visibility) do well if called within another thread.  Background objects can communicate via this class to the main thread. 
	/// </summary>
	public class ObservableProperty<T>
	{
		private T _value;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ObservableProperty()
		{
			// Starts clean: IsDirty is false until Set stores a different value.
			_value = default(T);
		}

		/// <summary>
		/// Creates a new observable object with the specified initial value.
		/// </summary>
		/// <param name="value">The initial value.</param>
		public ObservableProperty(T value)
		{
			_value = value;
		}

		/// <summary>
		/// Gets a value indicating whether the value was changed (by another thread).  The flag is cleared when 
		/// calling GetIfDirtyAndReset(out T).
		/// 
		/// Note: Not thread-safe.
		/// </summary>
		public bool IsDirty { get; private set; }


		/// <summary>
		/// Sets the value to the specified one and marks it as dirty.  If the new value is equal to the old
		/// value, it does not mark itself dirty. 
		/// 
		/// Note: Not thread-safe.
		/// </summary>
		/// <param name="value">The new value.</param>
		/// <returns>True, if a new value was set.  False otherwise.</returns>
		public bool Set(T value)
		{
			// Setting an equal value leaves IsDirty untouched, so a pending change is not lost and
			// no new change is reported.
			if (EqualityComparer<T>.Default.Equals(_value, value))
				return false;

			_value = value;
			// IsDirty stays true until GetIfDirtyAndReset is called; Get never clears it.
			IsDirty = true;

			return true;
		}
		
		/// <summary>
		/// Gets the current value WITHOUT resetting the dirty flag.
		/// As a result, this value my never become non-dirty.
		/// 
		/// Note: Not thread-safe.
		/// </summary>
		/// <returns>The current value</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public T Get()
		{
			return _value;
		}

		/// <summary>
		/// Gets the value if it is dirty, or returns false.
		/// 
		/// This is the preferred method for Unity's Update function.
		/// 
		/// Note: Not thread-safe.
		/// </summary>
		/// <param name="value">Output value.  (Note that this is only set if the value is dirty.</param>
		/// <returns>True, if the value is dirty. False, otherwise.</returns>
		public bool GetIfDirtyAndReset(out T value)
		{
			// The out value is assigned even when the flag is clear, so callers always receive the
			// current value; only the return value tells whether it changed.
			value = _value;

			if (IsDirty == false)
				return false;

			IsDirty = false;
			return true;
		}
	}
}
