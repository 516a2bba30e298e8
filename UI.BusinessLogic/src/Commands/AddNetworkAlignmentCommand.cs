/*
 * Adds a network alignment under the root, files it into the alignments group, reports its
 * creation to analytics by type name and, by default, activates it. Grouping and activation run as
 * nested commands after the new cubby is registered for undo.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class AddNetworkAlignmentCommand : CommandWithToyResult<AlignmentNetwork>
    {
        private Alignment _newAlignment;
        /// <summary>
        /// Defaults to true; callers clear it to add the alignment without activating it.
        /// </summary>
        public bool ActivateAfterAdd { get; set; } = true;

        public AddNetworkAlignmentCommand(IFacade facade) : base(facade)
        {
        }
        
        public override async Task Do()
        {
            var newAlignmentCub = Building.AddNetworkAlignment(Building.Root, GARSALIA.Data.Metrology.Strings.Network_Alignment + 1, null);
            // The cast yields null when the new cubby's toy is not an Alignment, which skips
            // grouping and analytics below.
            _newAlignment = newAlignmentCub.GetToy() as Alignment;
            AddToUndo(newAlignmentCub);

            if (_newAlignment != null)
            {
                // Looks up or adds the named alignments group under the root and places the new
                // cubby in it.
                var aCmd = new GetOrAddNamedGroupCommand(Facade, Facade.Building.Root, GroupNodeName.AlignmentsNode, newAlignmentCub, true);
                await DoNestedCommand(aCmd);

                //Tell Analytics about the new Alignment creation
                var type = _newAlignment.GetType().Name;
                // The key comes from the runtime type name; when Analytics is null the key is
                // null.
                var key = Analytics?.GetAlignmentAnalyticsKey(type);
                SignalAnalytics(key);
            }

            if (ActivateAfterAdd)
            {
                var startCmd = new SetAlignmentActiveCommand(Facade, _newAlignment, true);
                await DoNestedCommand(startCmd);
            }

            RequestDirtSweep();
        }

        public override string Description
        {
            get { return UI.Localization.Strings.Add_Bundle_Alignment; }
            set { }
        }
    }
}
