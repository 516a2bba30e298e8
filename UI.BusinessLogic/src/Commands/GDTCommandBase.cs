/*
 * Base for commands that act on a list of GD&T check toys: it resolves each toy's GDT bucket
 * holder once, at construction, and offers UpdateGDTBucket to refresh the toys and their buckets
 * after a change.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
	public abstract class GDTCommandBase : CommandBase
	{
		protected readonly System.Collections.Generic.List<IGDTBucket> _gdtBuckets;

		protected IList<GDTCheckToy> CheckToys { get; }

		public GDTCommandBase(IFacade facade, IList<GDTCheckToy> checkToys)
			: base(facade)
		{
			CheckToys = checkToys;
			// A null toy yields a null entry, which keeps this list aligned with CheckToys.
			_gdtBuckets = CheckToys?.Select(c => c == null ? null : c.GetFirstGDTBucketHolder()).ToList();
		}

		protected async System.Threading.Tasks.Task UpdateGDTBucket()
		{
			CheckToys.ForEach(c => Facade.Building.OnToyCosmeticChange(c));
			foreach (var holder in _gdtBuckets.ToList())
			{
				if (holder != null)
				{
					this.PostChangesToToy(holder.GetGDTBucket(), !BlockSweeps, true);
				}
			}
		}
	}
}
