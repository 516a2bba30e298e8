using GARSALIA.Core;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Bindables;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
	using static GARSALIA.Core.ColorizerManagerExtensions;

	/// <summary>
	/// Command to change the StopSetting value
	/// </summary>
	public class SetStopTypeAndStopValCommand : CommandBase
	{
		///<summary>Reset Stop Val Command.</summary>
		public SetStopTypeAndStopValCommand(
			IFacade facade,
			IColorizerBindable bindable,
			ColorizerStopType stopType,
			StopValDataType newValType)
			: base(facade)
		{
			// The cast throws if the bindable is not a ColorizerBindable.
			Bindable = (ColorizerBindable)bindable;
			StopType = stopType;
			NewValType = newValType;
		}

		/// <summary>
		/// Sets the Stop Value and Stop Value Type of the indicated stop.
		/// </summary>
		/// <param name="stopVal">New StopVal indicated</param>
		/// <param name="value">Value for stopType</param>
		private void SetStopVal(StopValDataType stopVal, double? value = null)
		{
			Bindable.Colorizer.SetStopValTypeFromStopType(StopType, stopVal);
			// Do passes no value, so only the type changes; undo also restores the numeric value
			// the stop had before.
			if (value != null)
			{
				Bindable.Colorizer.SetStopVal(Bindable.Colorizer.GetStopFromStopType(StopType), value.Value);
			}
			// Every settings provider using this colorizer is refreshed so displays pick up the
			// new stop.
			Bindable.SettingsProviders.ForEach(
				sp => this.Facade.RequestRefresh(sp));
		}

		///<summary>Do</summary>
		public override async Task Do()
		{
			// Type and value are both captured because changing the type may alter the stop's
			// value.
			_prevValType = Bindable.Colorizer.DetermineCurrentValType(StopType);
			_previousValue = Bindable.Colorizer.GetStopFromStopType(StopType).Val;
			SetStopVal(NewValType);
		}

		///<summary>Undo</summary>
		public override async Task Undo()
		{
			SetStopVal(_prevValType, _previousValue);
		}

		/// <summary>Description of Command.</summary>
		public override string Description { get; set; }

		private StopValDataType _prevValType;
		private double _previousValue;

		public ColorizerBindable Bindable { get; }

		public ColorizerStopType StopType { get; }

		public StopValDataType NewValType { get; }
	}
}
