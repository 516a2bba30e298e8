using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels;
using GARSALIA.Data.Metrology;
using IN_UserScripts.Data.Base;
using UI.Interfaces.Data;
using System.Linq;
using System;

namespace IN_UserScripts.Actions
{
	/// <summary>Set Measurement Target for an Instrument.</summary>
	[ExposeToScripting(Description = "Set Measurement Target for an Instrument.")]
	public class IN_SetMeasurementTarget : Base.ScriptingCommandWithFacade<SetMeasurementTargetCommand>
	{
		#region Populate From Command / Create Command

		[Input("The Instrument.")]
		public IN_Data Instrument { get; set; }
		
		[Input("The Measurement Target.")]
		public IN_Data Target { get; set; }

		/// <summary>
		/// Called during Refresh and Command Generation to set properties of this object based on the command.
		/// This can be anything that returns true from IsModification (e.g. QueryTransform is information and set as well)
		/// </summary>
		protected override void OnSetThisFromCommand(SetMeasurementTargetCommand cmd)
		{
			if (cmd is null)
			{
				return;
			}

			this.Instrument = cmd.Instrument?.GetViewModel().Wrap();
			// The target is read back through GetMeasurementTarget, and Wrap receives null when
			// the command has no target.
			this.Target = (cmd.NewTarget?.GetMeasurementTarget()?.GetViewModel()).Wrap();
		}

		/// <summary>
		/// Called during Execute to create the command to execute.
		/// This command will be put onto the undo/redo stack using theFacade.UndoStack.
		/// See command pattern in GARSALIA for details.
		/// </summary>
		protected override SetMeasurementTargetCommand OnGetCommandFromThis()
		{
			// Each guard returns null when its input is missing or of the wrong type, so no
			// command is built.
			if (this.Instrument?.Object is not IToyViewModel iVm)
			{
				return null;
			}

			if (this.Target?.Object is not IToyViewModel tVm)
			{
				return null;
			}

			if (!(iVm.GetToy() is Instrument inst) || !(tVm.GetToy() is IMeasurementTarget target))
			{
				return null;
			}

			return new SetMeasurementTargetCommand(this.Facade, inst, target);
		}
		#endregion
	}
}
