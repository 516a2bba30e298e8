using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
	/// <summary>
	/// Sets the <see cref="ConstructionSettingsViewModel.UseMinCoverageValue" /> setting 
	/// to the indicated value.
	/// </summary>
	public class SetUseMinCoverageValueCommand : CommandBase
	{

		/// <summary>
		/// Create a SetUseMinCoverageValueCommand
		/// </summary>
		/// <param name="facade"></param>
		/// <param name="constructions"></param>
		/// <param name="newValue"></param>
		public SetUseMinCoverageValueCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, bool newValue)
			: base(facade)
		{
			_newValue = newValue;
			Constructions = constructions;
		}

		/// <summary>
		/// The geometry constructions that will be changed.
		/// </summary>
		public IEnumerable<GeometryConstruction> Constructions { get; }

		private void SetValue(GeometryConstruction construction, bool value)
		{
			construction.GetConstructionBehaviorViewModel(Facade).UseMinCoverageValue = value;

			PostChangesToToy(construction);
		}

		/// <summary>
		/// Do.
		/// </summary>
		public override async Task Do()
		{
			// Previous values are captured in Do, so a redo records the state current at that
			// moment.
			_previousValues = Constructions.ToDictionary(c => c, c => c.GetConstructionBehaviorViewModel(Facade).UseMinCoverageValue);
			// Set one construction at a time, each posting its own change with recursion.
			Constructions.ForEach(c => SetValue(c, _newValue));
		}

		/// <summary>
		/// undo
		/// </summary>
		public override async Task Undo()
		{
			_previousValues.ForEach(c => SetValue(c.Key, c.Value));
		}

		/// <summary>
		/// Description of command.
		/// </summary>
		public override string Description { get; set; }

		private readonly bool _newValue;
		private Dictionary<GeometryConstruction, bool> _previousValues;
	}
}
