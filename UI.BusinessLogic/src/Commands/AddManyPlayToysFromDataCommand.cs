/*
 * Adds many play toys at once by finding, for each source toy, the play action its menu offers and
 * running the command that action builds. For each toy, the menu items are narrowed to
 * PlayToyUserActionBase entries and sorted, and the first one is pointed at Index and at the
 * wrapped cubby of the toy's first holder. Each built command is run as a nested command and
 * recorded in _cmds, which Undo walks backwards and Redo walks forwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddManyPlayToysFromDataCommand : CommandBase
    {
        public AddManyPlayToysFromDataCommand(IFacade facade, List<Toy> dataToAdd, PlayList playList, int index = -1) : base(facade)
        {
            DataToAdd = dataToAdd;
            PlayList = playList;
            Index = index;
        }

        public List<Toy> DataToAdd { get; set; }
        public PlayList PlayList { get; set; }
        public int Index { get; set; }
        /// <summary>
        /// Filled by Do in execution order; a toy whose menu has no matching action, or whose
        /// action builds no command, leaves nothing here to undo or redo.
        /// </summary>
        private List<ICommandBase> _cmds = new List<ICommandBase>();

        public override string Description
        {
            get => Strings.Add_Actions;
            set { }
        }

        public override async Task Do()
        {
            if (DataToAdd != null && PlayList != null)
            {
                foreach (var data in DataToAdd)
                {
                    var toyVm = Facade.WaitForToyToBeWrapped(data);
                    var allUserActions = toyVm.GetMenuItems();

                    var actions = allUserActions.OfType<PlayToyUserActionBase>().ToList();
                    // Ascending sort, so the lowest Priority wins; for example, priorities 2 and 1
                    // pick the priority-1 action.
                    actions.Sort(CompareUserActionsByPriority);

                    var action = actions.FirstOrDefault();
                    if (action != null)
                    {
                        // Every toy gets the same Index, so all actions receive an identical
                        // insert position.
                        action.IndexToAdd = Index;
                        var cubbyVm = Facade.WaitForCubbyToBeWrapped(data.GetFirstHolderOfMe());
                        action.OverrideSelection = new List<IDataTreeNode> { cubbyVm};
                        var cmd = action.BuildCommand();
                        if (cmd != null)
                        {
                            _cmds.Add(cmd);
                            await DoNestedCommand(cmd);
                        }
                    }
                }
                // Requested once after all toys, and only when both DataToAdd and PlayList are
                // non-null.
                RequestDirtSweep();
            }
        }

        public override async Task Undo()
        {
            // Reverse order undoes the last added toy first.
            foreach (var cmd in _cmds.AsEnumerable().Reverse())
            {
                await cmd.Undo();
            }
            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            foreach (var cmd in _cmds)
            {
                await cmd.Redo();
            }

            RequestDirtSweep();
        }

        /// <summary>
        /// Ties fall back to an ordinal title compare, so "Zebra" sorts before "apple" because
        /// uppercase letters have lower code values.
        /// </summary>
        private static int CompareUserActionsByPriority(IUserAction x, IUserAction y)
        {
            var priorityCompare = x.Priority.CompareTo(y.Priority);
            if (priorityCompare != 0)
                return priorityCompare;

            //Priorities are equal, so sort by entry name
            return string.Compare(x.MenuTitle, y.MenuTitle, System.StringComparison.Ordinal);
        }
    }
}
