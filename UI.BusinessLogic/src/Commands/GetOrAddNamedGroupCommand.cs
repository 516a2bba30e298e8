/*
 * Finds or creates a group node under ParentCubby and moves holder cubbies into it. The group's
 * name is the localized label for the GroupedNode kind. For alignments, instruments and watch
 * windows, Do collects the first holder of every such toy below the building root; drawings and
 * report templates collect none. CreateGroupNode then reuses a direct child Node with that name,
 * or runs a nested CreateGroupCommand and stores the outcome in ResultNode. Do moves holders into
 * ResultNode through a nested MoveCommand, expands the group once it is wrapped and requests a
 * dirt sweep; NewCubby affects both the insert index and which cubbies move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Localization;
using UI.BusinessLogic.Commands.Base;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Commands
{
    public class GetOrAddNamedGroupCommand : CommandWithCubbyResultsBase
    {
        /// <summary>
        /// Picks the label and the toy type to collect; a kind not handled in the switch leaves the
        /// label empty, and Do then returns without changing anything.
        /// </summary>
        public GroupNodeName GroupedNode { get; set; }
        public Cubby ParentCubby { get; set; }
        public Cubby NewCubby { get; set; }

        /// <summary>
        /// When true (the default), a new group is made only if at least two holders were
        /// collected; an existing group with the same name is reused either way.
        /// </summary>
        public bool OnlyCreateIfMultiple { get; set; }

        /// <summary>
        /// Holds either the matching existing node or the newly created group; stays null when
        /// neither happens, which skips both moving and expanding.
        /// </summary>
        public Node ResultNode { get; set; }

        public override string Description { get; set; }

        public GetOrAddNamedGroupCommand(IFacade facade, Cubby parentCubby ,GroupNodeName groupNode, Cubby newCubby = null, bool onlyCreateIfMultiple = true)
            :base(facade)
        {
            ParentCubby = parentCubby; 
            NewCubby = newCubby;
            GroupedNode = groupNode;
            OnlyCreateIfMultiple = onlyCreateIfMultiple;
        }

        public override async Task Do()
        {
            List<Cubby> cubbies = new List<Cubby>();
            string groupNodeName = string.Empty;
            switch (GroupedNode)
            {
                case GroupNodeName.AlignmentsNode:
                    groupNodeName = Strings.Alignments;
                    // Each alignment's first holder cubby becomes a candidate to move into the
                    // group.
                    var alignments = Facade.Building.Root.GetSpecificDescendentToys<Alignment>();
                    cubbies = alignments.Select(a => a.GetFirstHolderOfMe()).ToList();
                    break;
                case GroupNodeName.InstrumentsNode:
                    groupNodeName = GARSALIA.Data.Metrology.Strings.Instruments;
                    var instruments = Facade.Building.Root.GetSpecificDescendentToys<Instrument>();
                    // Instruments and watch windows are reached through GetToy() before their
                    // holder is taken.
                    cubbies = instruments.Select(a => a.GetToy().GetFirstHolderOfMe()).ToList();
                    break;
                case GroupNodeName.WatchWindowsNode:
                    groupNodeName = Strings.Watch_Windows;
                    var watchWindows = Facade.Building.Root.GetSpecificDescendentToys<WatchWindowToy>();
                    cubbies = watchWindows.Select(a => a.GetToy().GetFirstHolderOfMe()).ToList();
                    break;
                // Drawings and report templates only set a name, so cubbies stays empty: a group
                // can be found, or created when OnlyCreateIfMultiple is false, but nothing is
                // moved.
                case GroupNodeName.DrawingsNode:
                    groupNodeName = Strings.Drawings;
                    break;
                case GroupNodeName.ReportTemplates:
                    groupNodeName = Strings.Report_Templates;
                    break;
            }

            if (string.IsNullOrWhiteSpace(groupNodeName))
                return;

            await CreateGroupNode(groupNodeName, cubbies);

            if( ResultNode !=null && cubbies.Any())
            {
                MoveCommand moveCommand = null;
                if (OnlyCreateIfMultiple && cubbies.Count() == 2)
                {
                    // If there are two cubbies, a new cubby holds the new node and a old cubby holds the added object.
                    // If there are more than 2 cubbies, the new node and the added cubby are already in the same group 
                    moveCommand = new MoveCommand(Facade, cubbies, ResultNode, false, -1);
                }
                else if (NewCubby!=null)
                {
                    // In the other cases, such as three or more holders or OnlyCreateIfMultiple
                    // being false, only NewCubby is moved, wrapped as a one-item list.
                    moveCommand = new MoveCommand(Facade, NewCubby.YieldList(), ResultNode, false, -1);
                }
                await DoNestedCommand(moveCommand);
            }

            if(ResultNode!=null)
            {
                // The expansion runs as a callback once the view wrapper for the group's holder
                // exists.
                Facade.OnCubbyWrapped(ResultNode.GetFirstHolderOfMe(), cubby => cubby.IsExpanded = true);
            }
            RequestDirtSweep();
        }
      
        /// <summary>
        /// The new group is inserted at the smallest sibling index of the grouped cubbies, but only
        /// when NewCubby is set and cubbies were collected; otherwise -1 is passed as the insert index.
        /// </summary>
        private async Task CreateGroupNode(string groupNodeName, List<Cubby> cubbiesToGroup)
        {
            int insertIndex=-1;
            if(NewCubby!=null && cubbiesToGroup.Any())
            {
                // Drawings and report templates collect no cubbies, so they keep the -1
                // insert index.
                insertIndex = cubbiesToGroup.Min(c => c.IndexInParent() );
            }

            // Only ParentCubby's direct children are searched, and a match requires a Node whose
            // Name equals the localized label exactly.
            var existingGroup = ParentCubby.GetChildren()
                .Select(c => c.GetToy())
                .OfType<Node>()
                .FirstOrDefault(n => n.Name == groupNodeName);
            if (existingGroup == null)
            {
                // For example, with OnlyCreateIfMultiple true and a single collected holder, no
                // group is created and ResultNode stays null.
                if (OnlyCreateIfMultiple == false || cubbiesToGroup?.Count >= 2)
                {
                    var createGroupCmd = new CreateGroupCommand(Facade, ParentCubby, null, insertIndex, groupNodeName);
                    await DoNestedCommand(createGroupCmd);
                    // Waits for the new group's cubby to be wrapped so that it can be expanded
                    // right away.
                    var cubbyToc = Facade.WaitForCubbyToBeWrapped(createGroupCmd.FirstNewCubbyCreated);
                    ResultNode = createGroupCmd.NewToy;
                    cubbyToc.IsExpanded = true;
                }
            }
            else
            {
                ResultNode = existingGroup;
            }
        }        
    }
}
