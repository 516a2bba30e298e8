using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using static GARSALIA.Fitting.Geometry.SlotExtraction;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
	/// <summary>
	/// Set the <see cref="SlotExtractionGeometryAlgorithm" />, used in the Slot geometry
	/// of a <see cref="GeometryConstruction" /> toy.
	/// </summary>
	public class SetSlotCloudExtractionAlgorithmCommand : CommandBase
	{
		/// <summary>
		/// Construct a new <see cref="SetSlotCloudExtractionAlgorithmCommand" />.
		/// </summary>
		/// <param name="facade">Facade to reference for the command</param>
		/// <param name="constructions">Constructions to apply the command to.</param>
		/// <param name="newValue"> New value for the Extraction Method</param>
		public SetSlotCloudExtractionAlgorithmCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, SlotExtractionMethod newValue) : base(facade)
		{
			_newValue = newValue;
			Constructions = constructions;
			// Previous methods are captured at construction, so undo restores the state at
			// creation time even if the value changed before Do ran.
			_previousValues = Constructions.ToDictionary(
				c => c, 
				c => ((SlotCloudExtractionSettings)c.GetConstructionBehaviorSettingsViewModel(this.Facade).CloudExtractionSettings).DesiredExtractionMethod);
		}

		/// <summary>
		/// The <see cref="GeometryConstruction" />s that will be changed.
		/// </summary>
		public IEnumerable<GeometryConstruction> Constructions { get; }

		private void SetMode(GeometryConstruction construction, SlotExtractionMethod mode)
		{
			((SlotCloudExtractionSettings)construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings).DesiredExtractionMethod = mode;
			// forceRecursion pushes the change to dependants of the construction.
			PostChangesToToy(construction);
		}

		/// <summary>
		/// Do the command
		/// </summary>
		public override async Task Do()
		{
			Constructions.ForEach(c => SetMode(c, _newValue));
		}

		/// <summary>
		/// Undo the command
		/// </summary>
		public override async Task Undo()
		{
			_previousValues.ForEach(c => SetMode(c.Key, c.Value));
		}

		/// <summary>
		/// Description.
		/// </summary>
		public override string Description { get; set; }

		private System.Collections.Generic.Dictionary<GeometryConstruction, SlotExtractionMethod> _previousValues;

		private readonly SlotExtractionMethod _newValue;
	}
}
