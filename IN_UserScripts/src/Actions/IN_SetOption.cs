using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Settings;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
	/// <summary>Sets an option on an object that requires recomputation.</summary>
	[ExposeToScripting(Description = "Sets an option on an object that requires recomputation.")]
	public class IN_SetOption : Base.ScriptingCommandWithFacade<SetPropertyOrFieldCommand>
	{
		/// <summary>
		/// Called during Refresh and Command Generation to set properties of this object based on the command.
		/// This can be anything that returns true from IsModification (e.g. QueryTransform is information and set as well)
		/// </summary>
		protected override void OnSetThisFromCommand(SetPropertyOrFieldCommand cmd)
		{
			if (cmd is null)
			{
				return;
			}

			this.OptionName = cmd.FieldOrPropName;
			// Objects are kept as raw instances and not wrapped, unlike DataChanged.
			this.Objects = cmd.Instances;
			this.NewValue = cmd.NewValue;
			// Entries that are not Toy are wrapped as null, and a null list gives a null
			// DataChanged.
			this.DataChanged = cmd.ToRequestDirtSweepAfterChange?.Select(t => (t as Toy).Wrap())?.ToList();
		}

		[Input("Data that is to be recomputed after the change.")]
		public List<IN_Data> DataChanged { get; set; }

		[Input("The new value for the given OptionName in the Objects.")]
		public object NewValue { get; set; }

		[Input("The objects that are to be modified.")]
		public IList<object> Objects { get; set; }

		[Input("The name of the option to modify.")]
		public string OptionName { get; set; }

		/// <summary>
		/// Called during Execute to create the command to execute.
		/// This command will be put onto the undo/redo stack using theFacade.UndoStack.
		/// See command pattern in GARSALIA for details.
		/// </summary>
		protected override SetPropertyOrFieldCommand OnGetCommandFromThis() =>
			new SetPropertyOrFieldCommand(this.Facade, this.Objects, this.OptionName, this.NewValue,
				this.DataChanged?.Select(d => d.Object.GetToy()));
	}
}
