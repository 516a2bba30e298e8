/*
 * Groups the selected cubbies into a new folder node and then opens an inline rename on it. The
 * user action finds a parent and index where all inputs share one parent, then runs a
 * CreateGroupCommand on a background task. After that it waits for the tree to wrap the new cubby,
 * expands it into view and starts the rename through the dispatcher. CreateGroupCommand adds the
 * node, records it for undo and moves the inputs into it. It removes the node again if the move
 * throws.
 */
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class GroupUserAction : UserAction, IMenuUserAction
    {
        public override string MenuTitle => Strings.Group;
        public override string InputGestureText => "Ctrl+G";
        public override string IconResource { get; } = "GroupIcon" ;
        public override int Priority => 190;

        public GroupUserAction(IFacade facade)
            : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            // The task is not awaited, so OnExecute returns before the group command and the
            // rename finish.
            var _ = Task.Run(async () => { // fire and forget
                var cmd = GetCreateGroupAtCommonBranchCommand(Facade, ContextCubbies, -1);
                await cmd.Run();
                // The rename steps need the new toy, so they are skipped when the command recorded
                // an exception.
                if (cmd.LastException != null) return; // if an exception occurred, don't continue
                var wrappedCubby = Facade.WaitForCubbyToBeWrapped(cmd.NewToy.GetFirstHolderOfMe());
                Dispatcher.Wait();
                Facade.TreeViewModel?.ExpandItemIntoView(wrappedCubby);
                Dispatcher.Wait();
                var paneViewModelBase = Facade.TreeViewModel as PaneViewModelBase;
                var treeView = (paneViewModelBase?.View as ITreeView);
                var editorTreeView = (IEditableName)treeView?.ListView;
                // The rename needs the tree's list view as IEditableName, and without it the group
                // keeps its default name.
                if (editorTreeView == null) return; // not initialized
                var newToyPresenter = Facade.ViewModelForCubby(cmd.FirstNewCubbyCreated);
                var folder = (FolderToyViewModel)newToyPresenter.ToyViewModel;
                folder.SkipFirstRenameUndo = true; // don't undo the rename - we want to undo add which renames the button too.
                var action = new RenameToyUserAction(editorTreeView) { OverrideSelection = new List<IDataTreeNode> { newToyPresenter } };
                await Dispatcher.BeginInvoke(new Action(() => action.Execute(null)));
            });
        }

        /// <summary>
        /// Create group at lowest common branch
        /// </summary>
        static CreateGroupCommand GetCreateGroupAtCommonBranchCommand(IFacade facade, List<Cubby> inputs = null,
            int index = -1, string groupName = null)
        {

            // When the inputs share a parent, the index found there replaces the passed index, so
            // the group takes the first input's position. Otherwise index keeps its value, which
            // is -1 by default.
            var parentCubby = GetParentCubbyForNewGroup(facade, inputs, out var idx);
            if (idx != null)
            {
                index = idx.Value;
            }

            return new CreateGroupCommand(facade, parentCubby, inputs, index, groupName);
        }

        /// <summary>
        /// Returns the root unless every input has the same parent. In that case the group goes
        /// into that parent, using the first holder cubby when the parent is a toy, and targetIndex
        /// becomes the first input's position. Example: inputs under two different folders yield
        /// the root and a null index.
        /// </summary>
        public static Cubby GetParentCubbyForNewGroup(IFacade facade, List<Cubby> inputs, out int? targetIndex)
        {
            targetIndex = null;
            Cubby parentCubby = facade.Building.Root;
            // if we have inputs and they are all children of same tree, then we want to be created in parent.
            if (inputs != null && inputs.Any())
            {
                var firstParent = inputs.First().GetParent();
                if (inputs.All(c => c.Parent == firstParent))
                {
                    if (firstParent is Toy toy)
                    {
                        parentCubby = toy.GetFirstHolderOfMe();
                    }

                    if (firstParent is Cubby cubby)
                    {
                        parentCubby = cubby;
                    }

                    targetIndex = inputs.First().IndexInParent();
                }
            }

            return parentCubby;
        }


    }

    public class CreateGroupCommand : CommandWithToyResult<Node>
    {
        public CreateGroupCommand(IFacade facade, Cubby parentCubby, List<Cubby> inputs = null, int index = -1,
            string groupName = null)
            : base(facade)
        {
            this._groupName = groupName ?? Strings.New_Folder;

            // A null parent falls back to the root when the command is built, and Do repeats the
            // same fallback.
            ParentCubby = parentCubby ?? Facade.Building.Root;
            Inputs = inputs;
            Index = index;
        }

        public Cubby ParentCubby { get; }
        public List<Cubby> Inputs { get; }
        public int Index { get; }

        public override async Task Do()
        {
            var parentCubby = (ParentCubby ?? Building.Root);

            // Index goes to AddNode unchanged, with -1 being the value used when no position was
            // chosen.
            var newCubby = Building.AddNode(parentCubby, _groupName, Index);
            AddToUndo(newCubby);
            if (Inputs != null && Inputs.Any())
            {
                try
                {
                    await DoNestedCommand(new MoveCommand(Facade, Inputs, newCubby.Data));
                }
                catch
                {
                    // The new node was already added to undo, and it is removed here before
                    // rethrowing so a failed move leaves no empty folder in the building.
                    Building.RemoveCubby(newCubby);
                    throw;
                }
            }

            RequestDirtSweep();
        }

        public override string Description
        {
            get => Strings.Group;
            set { }
        }

        readonly string _groupName;

    }
}
