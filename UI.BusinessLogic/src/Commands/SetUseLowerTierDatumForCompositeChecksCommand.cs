using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
	/// <summary>
	/// Command for setting composite toys use lower tier datum option
	/// </summary>
	public class SetUseLowerTierDatumForCompositeChecksCommand : GDTCommandBase
	{
		private readonly bool _useDatum;
		private readonly GDTDatumOrder _datumOrder;
		/// <summary>
		/// Holds each composite toy's three datum flags as they were before Do, so Undo can put
		/// back the whole tier state and not just the tier that was changed.
		/// </summary>
		private Dictionary<GDTCheckCompositeToy, (bool PrimaryDatums, bool SecondaryDatums, bool TertiaryDatums)> _previousResults;

		/// <summary>
		/// Get all composite toys from our controllers
		/// </summary>
		private List<GDTCheckCompositeToy> CompositeToys => CheckToys.OfType<GDTCheckCompositeToy>().ToList();

		/// <summary>
		/// Initializes a new instance of the <see cref="SetUseLowerTierDatumForCompositeChecksCommand" /> class.
		/// </summary>
		public SetUseLowerTierDatumForCompositeChecksCommand(
			IFacade facade,
			IList<GDTCheckCompositeToy> compositeToys,
			bool useDatum,
			GDTDatumOrder datumOrder) : base(facade, new List<GDTCheckToy>(compositeToys))
		{
			_useDatum = useDatum;
			_datumOrder = datumOrder;
		}

		/// <inheritdoc />
		public override async Task Do()
		{
			// The snapshot is taken before any flag changes, so clearing a lower tier as a side
			// effect can still be undone.
			_previousResults = CompositeToys.ToDictionary(c => c, c => (c.PrimaryDatums,
				c.SecondaryDatums, c.TertiaryDatums));
			//Based on the datum order, change datum level to true. if any check in the hierarchry is false, then mark lower tier checks as false
			foreach (var toy in CompositeToys)
			{
				switch (_datumOrder)
				{
					// Turning off a tier also turns off every tier below it, because a lower tier
					// is not used without the tiers above it. Turning a tier on leaves the lower
					// tiers as they are.
					case GDTDatumOrder.Primary:
						toy.PrimaryDatums = _useDatum;
						if (!toy.PrimaryDatums)
						{
							toy.SecondaryDatums = false;
							toy.TertiaryDatums = false;
						}
						break;
					case GDTDatumOrder.Secondary:
						toy.SecondaryDatums = _useDatum;
						if (!toy.SecondaryDatums)
						{
							toy.TertiaryDatums = false;
						}
						break;
					case GDTDatumOrder.Tertiary:
						toy.TertiaryDatums = _useDatum;
						break;
				}
			}
			await UpdateGDTBucket();
		}

		public override Task Undo()
		{
			// This restores all three flags for each toy, which also brings back lower tiers that
			// Do cleared as a side effect.
			_previousResults.ForEach(c =>
			{
				var toy = c.Key;
				toy.PrimaryDatums = c.Value.PrimaryDatums;
				toy.SecondaryDatums = c.Value.SecondaryDatums;
				toy.TertiaryDatums = c.Value.TertiaryDatums;
			});
			return UpdateGDTBucket();
		}

		public override string Description { get; set; }
	}
}
