/*
 * Creates and removes callouts on metrology toys as undoable commands. AddCalloutCommand keeps
 * only the given toys whose wrapper is a callout provider. If no callout group was supplied, it
 * creates one under the root through a nested command. It then adds one callout cubby per
 * remaining metrology toy and registers them together for undo. The two parent-level commands
 * instead swap a toy's single callout, capturing the prior callout in Do so Undo can put it back;
 * Do must therefore run before Undo.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddCalloutCommand : CommandWithToyResult<CalloutToy>
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so the filtering in Do removes entries from
        /// the list that was passed in.
        /// </summary>
        public List<Toy> Parents { get; }
        public Node CalloutNode { get; set; }

        public override string Description { get; set; } = Strings.Create_Callouts;

        public AddCalloutCommand(IFacade facade, List<Toy> toys, Node calloutGroup = null)
            : base(facade)
        {
            Parents = toys;
            CalloutNode = calloutGroup;
        }

        public override async Task Do()
        {
            // Iterates over a copy because entries are removed from Parents inside the loop;
            // removing while enumerating Parents directly would throw.
            foreach (var toy in Parents.ToList())
            {
                //verify toys can have callouts added to them
                if (!(Facade.WaitForToyToBeWrapped(toy) is ICalloutProvider))
                {
                    Parents.Remove(toy);
                }
            }

            // When no toy passes the filter, nothing is created, nothing is registered for undo
            // and no dirt sweep is requested.
            if (Parents.Count > 0)
            {
                //Set up Callout Group if we don't already have one
                if (CalloutNode == null)
                {
                    // The new group is named by appending the digit 1 to the localized callouts
                    // text, and is placed at the root with index -1.
                    var cmd = new CreateGroupCommand(Facade, Building.Root, null, -1, Strings.Callouts + 1);
                    await DoNestedCommand(cmd);
                    // Later calls reuse this node instead of creating another group.
                    CalloutNode = cmd.NewToy;
                }

                // Collects every created callout so they are registered for undo as one batch.
                var addedCallouts = new List<Cubby>();

                // Add Callouts
                foreach (var toy in Parents.OfType<MetrologyBuildingToy>())
                {
                    // Add Callout
                    var codCallout = Building.AddCallout(CalloutNode, toy.Name + " " + Strings.Callout, toy);
                    // Callouts use the ExpandInitialView so make sure that it opens
                    Facade.OnCubbyWrapped(codCallout, cbvm => ((CalloutCubbyViewModel)cbvm).SetupInitialViewExpanded());
                    // Only parents that are MetrologyBuildingToy get a callout; a callout provider
                    // of another type passes the filter but is skipped here.
                    addedCallouts.Add(codCallout);
                }

                AddToUndo(addedCallouts);

                RequestDirtSweep();
            }
        }
    }
    
    public class AddCalloutToParentCommand : CommandBase
    {
        /// <summary>
        /// Captured in Do and restored by Undo, so Undo depends on Do having run first.
        /// </summary>
        private CalloutToy _previousCalloutToy;

        public MetrologyBuildingToy ParentToy { get; set; }

        public AddCalloutToParentCommand(IFacade facade, MetrologyBuildingToy parentToy)
           : base(facade)
        {
            ParentToy = parentToy;
        }
        public override async Task Do()
        {
            _previousCalloutToy = ParentToy.GetCallout();
            var callout = new CalloutToy
            {
               Name = ParentToy.Name + " " + Strings.Callout
            };

            // Replaces any existing callout; the one read just before is the only record of it.
            ParentToy.SetCallout(callout);
            callout.OnThingChanged();

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // Restores by setting the saved callout back rather than removing the new one.
            ParentToy.SetCallout(_previousCalloutToy);

            RequestDirtSweep();
        }

        /// <summary>
        /// The setter discards assigned values, so the description is fixed.
        /// </summary>
        public override string Description { get { return Strings.Create_Callouts; } set { } }
    }

    public class RemoveCalloutFromParentCommand : CommandBase
    {
        private CalloutToy _previousCalloutToy;

        public MetrologyBuildingToy ParentToy { get; set; }

        public RemoveCalloutFromParentCommand(IFacade facade, MetrologyBuildingToy parentToy)
           : base(facade)
        {
            ParentToy = parentToy;
        }

        public override async Task Do()
        {
            // Read before removal so Undo can reattach the same callout object.
            _previousCalloutToy = ParentToy.GetCallout();

            ParentToy.RemoveCallout();

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            ParentToy.SetCallout(_previousCalloutToy);

            RequestDirtSweep();
        }

        public override string Description { get { return Strings.Remove_Callout; } set { } }
    }
}
