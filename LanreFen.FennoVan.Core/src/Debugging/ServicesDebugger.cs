/*
 * Lets each runtime type register once; a second registration of the same type throws
 * NotSupportedException, and the lock makes check-then-add atomic across threads.
 */
using System;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Debugging
{
	public static class ServicesDebugger
	{
		private static readonly object _locker = new object();

		private static readonly HashSet<Type> _createdTypes = new HashSet<Type>();

		public static void RegisterServiceCreation(object ofThis)
		{
			lock (_locker)
			{
				if (_createdTypes.Contains(ofThis.GetType()))
					throw new NotSupportedException("Only one instance of type " + ofThis.GetType().Name + " can be created.");

				_createdTypes.Add(ofThis.GetType());
			}
		}
	}
}
