using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{

	/// <summary>
	/// Command to set the radial offset of a point toy.
	/// </summary>
	public class SetRadialOffsetCommand : CommandBase
	{
		/// <summary> New value</summary>
		private readonly double _newValue;

		/// <summary> 
		/// Previous value -- can be null to specify that when Undoing the command the 
		/// targetToy's offsets object should be reset to a new TargetOffsets object. Otherwise the oldValue is set
		/// (which causes a new TargetOffsets object to be created if the target toy has none)
		/// </summary>
		private double? _oldValue;

		/// <summary> Target toy to work with.</summary>
		private readonly PointToy _targetToy;

		/// <summary>
		/// Create a SetRadialOffsetCommand for the given point toy and new radial offset.
		/// </summary>
		/// <param name="facade"></param>
		/// <param name="targetToy"></param>
		/// <param name="newValue"></param>
		public SetRadialOffsetCommand(IFacade facade, PointToy targetToy, double newValue)
			: base(facade)
		{
			_targetToy = targetToy;
			_newValue = newValue;
		}

		/// <summary>Sets the radial offset value for the provided <paramref name="value"/></summary>
		private void SetRadialOffset(PointToy toy, double value)
		{
			// A toy with no offsets yet gets a fresh TargetOffsets, so setting the radial value
			// alone creates the offsets object.
			var offsets = toy.GetTargetOffsets();
			if (offsets == null)
				offsets = new TargetOffsets();
			offsets.OffsetRadial = value;
			toy.SetTargetOffsets(offsets);
			// Posted with forceUpdate and robustSet so the new offset reaches dependent results.
			PostChangesToToy(toy);
		}

		#region ICommand members

		/// <summary>Description of the command - set Target radial offset</summary>
		public override string Description
		{
			get
			{
				return Strings.Set_Radial_Offset;
			}
			set
			{
				// Do nothing.
			}
		}

		public override async Task Do()
		{
			// Captured in Do rather than the constructor so a redo records whatever value is
			// current at that moment.
			_oldValue = _targetToy.GetRadialOffset();
			SetRadialOffset(_targetToy, _newValue);
		}

		public override async Task Undo()
		{
			// A null old value means the toy had no radial offset, so undo resets the offsets
			// wholesale instead of writing a number back.
			if (_oldValue == null)
			{
				_targetToy.SetTargetOffsets(new TargetOffsets());
				PostChangesToToy(_targetToy);
			}
			else
			{
				SetRadialOffset(_targetToy, _oldValue.Value);
			}
		}
		#endregion
	}
}
