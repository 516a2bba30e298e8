using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
	/// <summary>
	/// command responsible for changing the offset position of the dimension markers on a toy
	/// </summary>
	public class AdjustDimensionableCharacteristicCommand : CommandBase
	{
		private readonly PhysicalToy _physicalToy;
		private readonly int _obIdx;
		private readonly NVector _startPosWorld;
		private readonly NVector _endPosWorld;
		private readonly Ray _selRay;
		/// <summary>
		/// Filled by Do, because it is the out value of AdjustCharacteristic. Undo restores the
		/// label to this offset.
		/// </summary>
		private double _startingOffset;

		public AdjustDimensionableCharacteristicCommand(IFacade facade,
			PhysicalToy physicalToy,
			int obIdx,
			NVector startPosWorld,
			NVector endPosWorld,
			Ray selRay) : base(facade)
		{
			_physicalToy = physicalToy;
			_obIdx = obIdx;
			_startPosWorld = startPosWorld;
			_endPosWorld = endPosWorld;
			_selRay = selRay;
		}

		/// <inheritdoc />
		public override async Task Do()
		{
			var physicalVm = (IPhysicalToyViewModel)Facade.WaitForToyToBeWrapped(_physicalToy);
			AdjustCharacteristic(Facade, physicalVm, _obIdx, _endPosWorld, _selRay, out _startingOffset);
		}

		/// <inheritdoc />
		public override async Task Undo()
		{
			IPhysicalToyViewModel phyToyVm = (IPhysicalToyViewModel)Facade.WaitForToyToBeWrapped(_physicalToy);
			phyToyVm.LabelManager.GetLabelInfo(_obIdx).CurrentOffset = _startingOffset;
		}

		public override string Description { get => Strings.Adjust_Label; set { } }

		/// <summary>
		/// common code used by the command
		/// </summary>
		/// <param name="facade"></param>
		/// <param name="phyToyVm"></param>
		/// <param name="obIdx"></param>
		/// <param name="newEnd"></param>
		/// <param name="selRay"></param>
		/// <param name="offsetBeforeChange"> out the label offset before the change was made. Default at 0.</param>
		public static void AdjustCharacteristic(IFacade facade,
			IPhysicalToyViewModel phyToyVm,
			int obIdx,
			NVector newEnd,
			Ray selRay,
			out double offsetBeforeChange)
		{
			// The out value is 0 when there is no view model. In that case Undo would later set
			// the offset to 0.
			offsetBeforeChange = 0.0;

			if (phyToyVm == null)
			{
				return;
			}
			var label = phyToyVm.LabelManager.GetLabelInfo(obIdx);

			offsetBeforeChange = label.CurrentOffset;

			// The new offset is worked out from the end point of the drag and the selection ray.
			var newOffset = label.GetNewOffset(newEnd, selRay);
			label.CurrentOffset = newOffset;

			facade.GraphicsPaneMgr.UpdateGraphicsForObjects(phyToyVm.YieldList(), 999);
		}
		/// <summary>
		/// gets the dimension based on a toy and the obIdx
		/// </summary>
		/// <param name="toy"></param>
		/// <param name="obIdx"></param>
		/// <returns></returns>
		public static DimensionableCharacteristic GetDimensionableCharacteristic(PhysicalToy toy, int obIdx)
		{
			DimensionableCharacteristic dim = toy.GetDimensions().FirstOrDefault(d => (int)d.ID == obIdx);
			if (dim == null)
				return null;

			// These two IDs are never returned as adjustable dimensions, even when they match
			// obIdx.
			if (dim.ID == DimensionableCharacteristicID.ImportID || dim.ID == DimensionableCharacteristicID.DetailStringA)
				return null;

			return dim;

		}
	}
}
