/*
 * Adds regional callouts, one per parent and target point, pairing the two lists by index. Each
 * callout toy is filed under an override node when given, or under the parent's own callout node.
 * It is then pointed at its target point. The cross-section subclass changes only the toy type
 * created, through the overridable factory property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.MetrologyBuilding_Toys;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddRegionalCalloutCommand : CommandWithToyResult<CalloutRegionalValueToy>
    {
        public List<MetrologyBuildingToy> Parents { get; set; }
        public Node CalloutNodeOverride { get; set; }
        public List<NVector> TargetPoints { get; set; }

        public override string Description { get => Strings.Create_Regional_Callouts; set {} }

        public AddRegionalCalloutCommand(IFacade facade, List<MetrologyBuildingToy> parents, List<NVector> targetPoints, Node calloutNodeOverride = null) : base(facade)
        {
            Parents = parents;
            TargetPoints = targetPoints;
            CalloutNodeOverride = calloutNodeOverride;
        }

        public override async Task Do()
        {
            // Rejects any parent that is not IRegionalValues and any count mismatch before
            // anything is added; for example, two parents with three points throws and leaves the
            // building unchanged.
            if (!Parents.All(parent => parent is IRegionalValues) || Parents.Count != TargetPoints.Count)
            {
                throw new CommandFailureException(Strings.Invalid_Inputs_);
            }

            for(int iter = 0; iter < Parents.Count; iter++)
            {
                var parent = Parents[iter];
                var targetPoint = TargetPoints[iter];

                // GetCalloutNodeOrAdd may create the parent's callout node.
                var defaultCallout = CalloutNodeOverride ?? parent.GetCalloutNodeOrAdd();
                // The factory property builds a new toy on each read, so each iteration gets its
                // own instance.
                var value          = GetNewCalloutRegionalValueToy;                                                    
                var newCubby       = Building.AddToy(defaultCallout, parent.Name + " " + Strings.Regional_Callout, value);
                AddToUndo(newCubby);

                //Configue Callout
                if (CalloutNodeOverride != null)
                {
                    // The parent is set as local data only when the callout sits under the shared
                    // override node; under the parent's own node no link is set here.
                    value.SetDataLocal(parent);
                }

                value.SetLocationPoint(targetPoint);
            }

            RequestDirtSweep();
        }

        /// <summary>
        /// Subclasses override this to change the toy type created, without touching Do.
        /// </summary>
        protected virtual CalloutRegionalValueToy GetNewCalloutRegionalValueToy => new CalloutRegionalValueToy();
    }

    public class AddRegionalCalloutToCrossSectionCommand : AddRegionalCalloutCommand
    {
        public AddRegionalCalloutToCrossSectionCommand(IFacade facade, List<VectorGroupToy> vectorGroups, List<NVector> targetPoints, Node calloutNodeOverride = null)
            : base(facade, vectorGroups.Cast<MetrologyBuildingToy>().ToList(), targetPoints, calloutNodeOverride: calloutNodeOverride) {}

        protected override CalloutRegionalValueToy GetNewCalloutRegionalValueToy => new CrossSectionCalloutRegionalValueToy();
    }
}
