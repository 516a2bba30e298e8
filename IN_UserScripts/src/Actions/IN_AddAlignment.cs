/*
 * Exposes adding an alignment to scripts: the Instrument and Behavior inputs are turned into an
 * AddAlignmentCommand, and after the command has run the created alignment is wrapped as
 * NewAlignment. OnSetThisFromCommand maps an existing command back onto the inputs and stores the
 * behavior as its class name, which is the same form the Behavior autocomplete offers and
 * OnGetCommandFromThis looks up.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Data;
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{

	[Category("Features")]
	[ExposeToScripting(Description = "Adds an alignment.")]
	public class IN_AddAlignment : ScriptingCommandWithFacade<AddAlignmentCommand>
	{
		/// <summary>
		/// A collection of all behavior types.
		/// </summary>
		private static readonly List<System.Type> _behaviors;

		static IN_AddAlignment()
		{
			// Built once per process from every non-abstract type in AlignmentBehavior's own
			// assembly that is assignable to AlignmentBehavior, so behaviors declared in other
			// assemblies are not offered.
			_behaviors = typeof (AlignmentBehavior).Assembly.GetTypes()
				.Where(type => typeof (AlignmentBehavior).IsAssignableFrom(type) && !type.IsAbstract).ToList();
		}

		/// <summary>
		/// Provides autocomplete for string-based parameters used by the alignment scriptable command.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		[AutoComplete]
		public static AutoCompleteItems Helper(string propertyName)
		{
			if (propertyName == "Behavior")
			{
				var wrap = new AutoCompleteItem(typeof(string));
				// Offers each behavior's class name, sorted by name, with the title-case words of
				// that name joined by spaces as the description.
				wrap.AddRange(
					_behaviors.OrderBy(b => b.Name).Select(b => new ValueDetail
					{
						Value = b.Name,
						Description = string.Join(" ", b.Name.SplitTitleCase()),
					}));

				return new AutoCompleteItems {wrap};
			}

			if (propertyName == "Instrument")
			{
				var wrap = new AutoCompleteItem(typeof(IN_Data));
				wrap.AddRange(
					ScriptableObject.CurrentFacade.InstManager.ConnectedInstruments.OrderBy(b => b.Name.BindableText).Select(b => new ValueDetail
					{
						Value = b.Wrap()
					}));

				return new AutoCompleteItems { wrap };
			}

			// Any other property name gets no suggestions.
			return null;
		}

		[Input("Specifies the alignment instrument.")]
		public IN_Data Instrument { get; set; }

		[Input("Specifies the alignment behavior.")]
		public string Behavior { get; set; } = typeof(AlignmentBehavior).Name;

		protected override void OnSetThisFromCommand(AddAlignmentCommand cmd)
		{
			if (cmd == null)
				return;

			Instrument = cmd.AlignInstrument.Wrap();
			Behavior = cmd.AlignmentBehavior.GetType().Name;
		}

		protected override AddAlignmentCommand OnGetCommandFromThis()
		{

			// This is null when Instrument is unset or its toy is not an Instrument, and the null
			// is passed on to the command.
			var inst = Instrument?.Object?.GetToy() as Instrument;
			var beh = IN_CreateAlignmentBehavior.GetBehavior(Behavior);
			// An unknown behavior name stops the build with a logged message and a null command,
			// not an exception.
			if (beh == null)
			{
				ScriptLogger.Log("Unable to find a matching behavior for " + Behavior);
				return null;
			}

			return new AddAlignmentCommand(ScriptableObject.CurrentFacade, inst, beh);
		}

		protected override void HarvestResults()
		{
			// Blocks until the command queue and the building change queue are empty, so the
			// alignment toy exists before its view model is read.
			WaitForChanges();

			var vm = (AlignmentToyViewModel) _command.AlignmentToy.GetToy().GetViewModel();
			this.NewAlignment = new IN_Alignment(vm);
		}

		[Output("Created alignment - set after Run().")]
		public IN_Alignment NewAlignment { get; private set; }
	}
}
