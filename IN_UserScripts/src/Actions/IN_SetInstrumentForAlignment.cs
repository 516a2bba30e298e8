using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels;
using UI.Settings;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
	/// <summary>Sets an instrument for an alignment.</summary>
	[ExposeToScripting(Description = "Sets an instrument for an alignment.")]
	public class IN_SetInstrumentForAlignment : Base.ScriptingCommandWithFacade<SetInstrumentForAlignmentCommand>
	{
		[Input("The Alignment.")]
		public IN_Data Alignment { get; set; }

		[Input("The Instrument")]
		public IN_Data Instrument { get; set; }

		[AutoComplete]
		public static AutoCompleteItems Helper(string propertyName)
		{
			if (propertyName == "Instrument")
			{
				var item = new AutoCompleteItem(typeof(IN_Data));
				// Only connected instruments are offered, sorted by their displayed name.
				item.AddRange(CurrentFacade.InstManager.ConnectedInstruments.OrderBy(b => b.Name.BindableText).Select(b =>
					new ValueDetail()
					{
						Value = b.Wrap()
					}));

				return new AutoCompleteItems
				{
					item
				};
			}

			return null;
		}

		/// <summary>
		/// Called during Refresh and Command Generation to set properties of this object based on the command.
		/// This can be anything that returns true from IsModification (e.g. QueryTransform is information and set as well)
		/// </summary>
		protected override void OnSetThisFromCommand(SetInstrumentForAlignmentCommand cmd)
		{
			if (cmd is null)
			{
				return;
			}
			// Either side can be null on read-back, which leaves the matching input null.
			this.Alignment = cmd.Alignment?.GetViewModel().Wrap();
			this.Instrument = cmd.Instrument?.GetViewModel().Wrap();
		}

		/// <summary>
		/// Called during Execute to create the command to execute.
		/// This command will be put onto the undo/redo stack using theFacade.UndoStack.
		/// See command pattern in GARSALIA for details.
		/// </summary>
		protected override SetInstrumentForAlignmentCommand OnGetCommandFromThis()
		{
			// Without a resolvable Alignment, no command is built; returning null is the signal
			// that nothing is executed.
			if (!(this.Alignment?.Object?.GetToy() is Alignment alignment))
			{
				return null;
			}

			return new SetInstrumentForAlignmentCommand(
				this.Facade, alignment, this.Instrument?.Object?.GetToy() as Instrument);
		}
	}
}
