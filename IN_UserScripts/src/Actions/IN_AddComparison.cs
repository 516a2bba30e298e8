/*
 * Exposes adding a comparison to scripts: Name and an optional Parent become an
 * AddComparisonCommand, and once the queued changes settle, the first cubby the command created is
 * wrapped as NewComparison.
 */
using System.ComponentModel;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
	[Category("Features")]
	[ExposeToScripting(Description = "Adds a comparison.")]
	public class IN_AddComparison : ScriptingCommandWithFacade<AddComparisonCommand>
	{


		static IN_AddComparison() { }

		[Input("The name for the comparison.")]
		public string Name { get; set; }

		[Input("Parent path for the new comparison (null puts it at the root). ")]
		public IN_Data Parent { get; set; }

		protected override void OnSetThisFromCommand(AddComparisonCommand cmd)
		{
			if (cmd == null)
				return;

			// A root parent is left as a null Parent, which matches the input's rule that null
			// means the root.
			if (cmd.ParentCubby != null && !(cmd.ParentCubby is GARSALIA.Data.Framework.RootCubby))
				Parent = cmd.ParentCubby.GetToy().Wrap();

			Name = cmd.Name;
		}

		protected override AddComparisonCommand OnGetCommandFromThis()
		{
			var parentToy = Parent?.Object.GetToy();

			return new AddComparisonCommand(Facade)
			{
				ParentCubby = parentToy?.GetFirstHolderOfMe(),
				Name = Name
			};
		}

		protected override void HarvestResults()
		{
			WaitForChanges();

			var vm = (ComparisonToyViewModel) _command.FirstNewCubbyCreated.GetToy().GetViewModel();
			this.NewComparison = new IN_Comparison(vm);
		}

		[Output("Created Comparison - set after Run().")]
		public IN_Comparison NewComparison { get; private set; }
	}
}
