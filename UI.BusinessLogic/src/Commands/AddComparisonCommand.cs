/*
 * Adds a comparison toy whose output is a cloud, under a chosen cubby or the root, and renames its
 * input bucket to the localized actuals text. Name and parent fall back to defaults when unset.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddComparisonCommand : CommandWithToyResult<ComparisonToy>
    {
        public AddComparisonCommand(IFacade facade) : base(facade)
        {
        }

        public override string Description { get => Strings.Add_Comparison; set { } }

        public string Name { get; set; }

        public Cubby ParentCubby { get; set; }

        public override async Task Do()
        {
            SignalAnalytics("Comparison");

            var name = Name ?? Strings.Comparison1;
            // Writes the fallback back into the property, so after Do it reports the root when the
            // caller left it null.
            ParentCubby = ParentCubby ?? Building.Root;

            var toy = new ComparisonToy { Settings = { DesiredOutput = ComparisonSettings.OutputMode.Cloud } };

            var comparison = Building.AddComparisonToy(ParentCubby, name, toy);
            // Registered for undo before the input bucket is renamed, so undo removes the whole
            // comparison.
            AddToUndo(comparison);
            ((ComparisonToy)comparison.GetToy()).GetInputBucket().Name = Strings.Actuals;
            RequestDirtSweep();
        }
    }
}
