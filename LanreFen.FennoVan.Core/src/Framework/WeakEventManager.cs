/*
 * Keeps event listeners without holding their targets alive: each delegate is stored as a weak
 * reference to its target plus its method, and rebuilt at call time. Invoke first drops references
 * whose targets were collected, then calls the rest while enumerating a copy of the list.
 */
using System;
using System.Reflection;

namespace LanreFen.FennoVan.Core.Framework
{
	public class DelegateReference
	{
		private readonly WeakReference _weakReference;
		private readonly MethodInfo _method;
		private readonly Type _delegateType;

		public DelegateReference(Delegate callback)
		{
			if (callback == null)
				throw new ArgumentNullException(nameof(callback));

			_weakReference = new WeakReference(callback.Target);
			_method = callback.GetMethodInfo();
			_delegateType = callback.GetType();
		}

		/// <summary>
		/// Static methods have no target to lose, so they always count as alive.
		/// </summary>
		public bool IsAlive => _method.IsStatic || _weakReference.IsAlive;

		private Delegate TryGetDelegate()
		{
			if (_method.IsStatic)
				return _method.CreateDelegate(_delegateType);
			
			var target = _weakReference.Target;

			if (target == null)
				return null;  // for obsolete targets

			return _method.CreateDelegate(_delegateType, target);
		}

		public void Invoke(params object[] args)
		{
			TryGetDelegate()?.DynamicInvoke(args);
		}

		/// <summary>
		/// Matches by target and method name only, so methods sharing a name on one target match
		/// each other.
		/// </summary>
		public bool Equals(Delegate callback)
		{
			return _weakReference.Target == callback.Target && _method.Name == callback.GetMethodInfo().Name;
		}


	}
	
	public class WeakEventManager
	{
		private readonly ThreadSafeList<DelegateReference> _listeners = new ThreadSafeList<DelegateReference>();
		
		public void AddListener(Delegate listener)
		{
			_listeners.Add(new DelegateReference(listener));
		}

		public void RemoveListener(Delegate listener)
		{
			// Removing also purges dead references in the same pass.
			_listeners.RemoveAll(reference => reference.Equals(listener) || !reference.IsAlive);
		}

		public void CleanUp()
		{
			_listeners.RemoveAll(reference => !reference.IsAlive);
		}

		public void Invoke(params object[] args)
		{
			CleanUp();

			foreach (var res in _listeners)
				res.Invoke(args);
		}
	}
}
