/*
 * A change produced during computation, handled by the sweeper later: the changed toy, toys its
 * propagation must not reach, and whether it only needs notifying.
 */
using System.Collections.Generic;

namespace GARSALIA.Data.Framework
{
	public class SpawnedChange
	{
		public SpawnedChange()
		{
			changedToy = null;
			notificationOnly = false;
		}

		/// <summary>
		/// A null list leaves blockedToys empty; otherwise its items are copied in, so later edits
		/// to the caller's list don't touch this change.
		/// </summary>
		public SpawnedChange(Toy changedToy, List<Toy> blockedToys = null, bool notifyOnly=false)
		{
			this.changedToy = changedToy;

			if (blockedToys != null)
			{
				this.blockedToys.AddRange(blockedToys);
			}

			this.notificationOnly = notifyOnly;
		}
		public List<Toy> blockedToys = new List<Toy>();
		public Toy changedToy;
		public bool notificationOnly;
	}
}
