/*
 * Adds a cross-section analysis under a parent toy, which defaults to the root cubby's toy, names
 * it with the localized cross-section string and records the new cubby for undo.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreateCrossSectionCommand : CommandWithToyResult<CrossSectionAnalysis>
    {
        public CreateCrossSectionCommand(IFacade facade) : base(facade)
        {
        }

        /// <inheritdoc />
        public override string Description { get => Strings.Create_Cross_Section_Analysis; set { } }

        public Toy Parent { get; set; }

        /// <inheritdoc />
        public override async Task Do()
        {
            SignalAnalytics("CrossSectionAnalysis");

            Parent = Parent ?? Building.Root.GetToy();
            // The description is rewritten during Do so that it names the actual parent, including
            // the root default when no parent was set.
            Description =string.Format(Strings.Create_Cross_Section_for__0_, Parent.Name);
            Cubby newCrossSection = Building.AddCrossSectionAnalysis(Parent,Strings.Cross_Section);
               
            AddToUndo(newCrossSection);
            RequestDirtSweep();
        }
    }
}
