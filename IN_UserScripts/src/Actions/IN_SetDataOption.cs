using System.Linq;
using GARSALIA.Data.Framework;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Scripting;
using UI.Settings;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
	/// <summary>Sets a property on an Data object that requires recomputation.</summary>
	[ExposeToScripting(Description = "Sets a property on an Data object that requires recomputation.")]
	public class IN_SetDataOption : Base.ScriptingCommandWithFacade<SetViewModelPropertyCommand>
	{
		#region Populate From Command / Create Command	

		/// <summary>
		/// Called during Refresh and Command Generation to set properties of this object based on the command.
		/// This can be anything that returns true from IsModification (e.g. QueryTransform is information and set as well)
		/// </summary>
		protected override void OnSetThisFromCommand(SetViewModelPropertyCommand cmd)
		{
			if (cmd is null)
			{
				return;
			}
		
			// Only the first of the command's view models is read back, so a command over several
			// objects round-trips as a single Data.
			this.OptionName = cmd.PropField?.Name;
			// When the command has no view models, the null-conditional yields null before Wrap is
			// called.
			this.Data = cmd.ToysWithVms?.FirstOrDefault().Wrap();
			this.NewValue = cmd.NewValue;
		}

		[Input("Data that is to be recomputed after the change.")]
		public IN_Data Data { get; set; }

		[Input("The new value for the given OptionName in the Objects.")]
		public object NewValue { get; set; }

		[Input("The name of the option to modify.")]
		public string OptionName { get; set; }

		/// <summary>
		/// Called during Execute to create the command to execute.
		/// This command will be put onto the undo/redo stack using theFacade.UndoStack.
		/// See command pattern in GARSALIA for details.
		/// </summary>
		protected override SetViewModelPropertyCommand OnGetCommandFromThis() =>
			new SetViewModelPropertyCommand(this.Facade, this.Data?.Object.GetToyViewModel(CurrentFacade).GetPropOrField(this.OptionName), this.Data?.Object.GetToy(), vm =>
				vm, this.NewValue);

		#endregion
	}
}
