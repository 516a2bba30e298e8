/*
 * Small holders for passing toys between prompt steps: a generic one with a plain settable toy,
 * and ConstructionHolder, which resolves its behavior through a delegate and keeps its
 * construction only by weak reference.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;

namespace UI.BusinessLogic.Prompting
{
	public class ToyHolder<TType> where TType : Toy
	{
		public TType Toy { get; set; }
	}

	public class ConstructionHolder
	{
		private readonly Func<ConstructionBehavior> _behavior;

		/// <summary>
		/// Weak, so the holder does not keep the construction alive; Toy returns null if it was
		/// never set or has been collected.
		/// </summary>
		private WeakReference<Construction> _toy;

		public ConstructionHolder(Func<ConstructionBehavior> behavior)
		{
			_behavior = behavior;
		}

		public void SetToy(Construction toy)
		{
			_toy = new WeakReference<Construction>(toy);
		}

		public Construction Toy
		{
			get
			{
				if (_toy != null &&
					_toy.TryGetTarget(out var value))
					return value;

				return null;
			}
		}

		public ConstructionBehavior Behavior
		{
			get
			{
				// Invoked on every read, so the delegate's current behavior is returned rather
				// than a cached one.
				return _behavior.Invoke();
			}
		}
	}
}
