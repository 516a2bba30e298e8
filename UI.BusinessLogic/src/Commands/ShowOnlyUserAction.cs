/*
 * Menu action and command that hide everything except the given toys and the toys on their paths
 * to the root. Do starts a hide set from the root's children and walks up from each given toy. The
 * walk adds each toy on the path to a show set and adds the siblings met along the way to the hide
 * set. The show set is then removed from the hide set, and two nested SetVisibilityCommands run,
 * hide first, then show. Undo reverses them in the opposite order, and Redo replays them in the
 * original order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Data.Data;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Use action for showing only the given toy(s) in 3D graphics
    /// </summary>
    public class ShowOnlyUserAction : UserAction
    {

        protected override Task OnExecute()
        {
            return new ShowOnlyCommand(Facade, ContextToys).Run();
        }

        public override string MenuTitle => Strings.Show_Only;

        public override int Priority { get; } = 220;
    }

    public class ShowOnlyCommand : CommandBase
    {
        public override string Description { get; set; } = Strings.Show_Only;

        public IEnumerable<Toy> Toys { get; set; }

        public ShowOnlyCommand(IFacade facade, IEnumerable<Toy> toys) : base(facade)
        {
            Toys = toys;
        }

        public override async Task Do()
        {
            // Each root child's view model is cast to ICubbyViewModel to reach its toy.
            var allRootChildren = Facade.Root.Children.Cast<ICubbyViewModel>().Select(cvm => cvm.GetToy())
                .ToHashSet();
            var toysToShow = new HashSet<Toy>(Toys);
            foreach (var toy in Toys)
            {
                WalkToRootAndDetermineWhoToHideAndWhoToShow(toy, ref toysToShow, ref allRootChildren);
            }
            // Example: a RootToy holds A and B, A holds A1 and A2, and Toys is {A1}. The walk
            // shows A1 and A and adds A1, A2, A and B to the hide set. Removing the show set
            // leaves {A2, B} to hide.
            allRootChildren.ExceptWith(toysToShow);

            _hideCmd = new SetVisibilityCommand(Facade, allRootChildren, VisibilityState.Hidden);
            await DoNestedCommand(_hideCmd);
            _showCmd = new SetVisibilityCommand(Facade, toysToShow, VisibilityState.Visible);
            await DoNestedCommand(_showCmd);
        }

        public override async Task Undo()
        {
            // Undoing runs in the reverse of Do's order.
            await _showCmd.Undo();
            await _hideCmd.Undo();
        }

        public override async Task Redo()
        {
            await _hideCmd.Redo();
            await _showCmd.Redo();
        }

        private static void WalkToRootAndDetermineWhoToHideAndWhoToShow(Toy currentToy, ref HashSet<Toy> toysToShow, ref HashSet<Toy> toysToHide)
        {
            // The loop stops at null or at a RootToy, so a RootToy is never added to the show set.
            while (currentToy != null && !(currentToy is RootToy))
            {
                toysToShow.Add(currentToy);
                // The parent comes from the toy's first holder; all of that parent's direct
                // children become hide candidates.
                var currentParent = (Toy)currentToy.GetFirstHolderOfMe().Parent;
                var parentChildren = currentParent.GetDirectChildToys();
                toysToHide.UnionWith(parentChildren);
                currentToy = currentParent;
            }
        }

        private SetVisibilityCommand _hideCmd;
        private SetVisibilityCommand _showCmd;
    }
}
