/*
 * Sets the expansion state of a group of callouts through their view models. Undo gives each
 * callout back its own earlier state. Those earlier states are read in the constructor, so the
 * command must be built before the expansion changes.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using _Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetCalloutExpansionStateCommand : CommandBase
    {
        private CalloutExpansionState _newState;

        private List<Cubby> _callouts;

        private Dictionary<Cubby, CalloutExpansionState> _previousExpansionStates;

        public override string Description { get; set; } = _Strings.ToggleExpansionState;

        public SetCalloutExpansionStateCommand(IFacade facade, IEnumerable<Cubby> callouts, CalloutExpansionState newState) : base(facade)
        {
            _newState = newState;
            _callouts = callouts.ToList();
            // Each view model is cast to the callout type, so a callout backed by another view
            // model throws here. A callout listed twice makes ToDictionary throw.
            _previousExpansionStates = _callouts.ToDictionary(c => c, c => ((CalloutCubbyViewModel)c.GetViewModel()).ActualExpansionState);
        }

        public override async Task Do()
        {
            foreach (var callout in _callouts)
            {
                ((CalloutCubbyViewModel)callout.GetViewModel()).SetViewExpanded(_newState);
            }
        }

        public override async Task Undo()
        {
            // Undo walks the saved dictionary, so each callout regains its own state rather than
            // one shared value.
            foreach (var callout in _previousExpansionStates)
            {
                ((CalloutCubbyViewModel)callout.Key.GetViewModel()).SetViewExpanded(callout.Value);
            }
        }
    }
}
