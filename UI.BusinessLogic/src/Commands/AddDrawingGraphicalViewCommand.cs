/*
 * Adds a new graphical view to a drawing and fills it from the current scene. The view's cubby is
 * created first and recorded for undo. Scene cubbies are then walked to collect visible top-level
 * toys and hidden toys under them, and their holders are copied into the view's shown and hidden
 * input buckets. Visible callouts that have data and are not already inside a drawing are added
 * through a nested command. Each visible color bar gets a drawing color bar tied to the new view.
 * One dirt sweep is requested at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddDrawingGraphicalViewCommand : CommandWithToyResult<DrawingGraphicalView>
    {
        public DrawingToy DrawingToy { get; set; }

        public override string Description { get => Strings.Add_Drawing_Graphical_View; set{ } }

        public AddDrawingGraphicalViewCommand(IFacade facade, DrawingToy drawingToy) : base(facade)
        {
            DrawingToy = drawingToy;
        }

        public override async Task Do()
        {
            var newGraph = new DrawingGraphicalView();
            var createdToyCubby = Facade.Building.AddDrawingItemToDrawing(DrawingToy, Strings.Drawing_View, newGraph);
            // The new view is registered for undo before anything is copied into it, so the copies
            // below have a target that already exists in the drawing.
            AddToUndo(createdToyCubby);

            var visibleItems = new HashSet<Toy>();
            var hiddenItems = new HashSet<Toy>();

            // The new view's cubby path is passed as exclusions, so the walk never collects the
            // new view, or cubbies on its path, as content for itself.
            foreach (var cubby in Facade.Root.Children.OfType<ICubbyViewModel>())
                FarmForVisibleAndHiddenItems(cubby, ref visibleItems, ref hiddenItems, createdToyCubby.GetPathAsCubbies());

            if (visibleItems.Any())
            {
                // Toys are copied by their first holder rather than by the toy itself; each bucket
                // is filled only when its set is non-empty.
                var putVisibleItemsIn = new CopyCommand(Facade,
                    visibleItems.Select(t => t.GetFirstHolderOfMe()), newGraph.GetShownInputBucket());

                await DoNestedCommand(putVisibleItemsIn);
            }

            if (hiddenItems.Any())
            {
                var putHiddenItemsIn = new CopyCommand(Facade, hiddenItems.Select(t => t.GetFirstHolderOfMe()),
                    newGraph.GetHiddenInputBucket());

                await DoNestedCommand(putHiddenItemsIn);
            }

            // Callouts qualify only if they are visible, are not regional cross-section callouts,
            // have data, and have a holder with no drawing ancestor, so callouts already placed in
            // a drawing are not added again.
            var onGraphicsToys = Facade.AllToyViewModelsOfType<CalloutToyViewModelBase>()
                .Where(c => c.VisibilityState == VisibilityState.Visible
                && !(c is CrossSectionRegionalCalloutToyViewModel)
                && c.Toy.GetData() != null
                && c.Toy.GetFirstHolderOfMe().FindDrawingAncestor() == null)
                .Select(c => c.GetToy() as CalloutToy).ToList();

            var cmmd = new AddDrawingCalloutsCommand(Facade, onGraphicsToys, DrawingToy, newGraph) { BlockSweeps = true };
            await DoNestedCommand(cmmd);

            var graphViewModel = Facade.MainGraphicsViewModel.GraphicsPaneViewModel;
            var colorBarOverlay = (ColorBarOverlay)graphViewModel.ColorBarOverlay;
            // Only providers that are individually visible get a color bar, and each is added as
            // its own drawing item bound to the new view and registered for undo.
            if (colorBarOverlay.ShowingAColorBar)
            {
                foreach (var cbp in colorBarOverlay.VisibleColorbarProviders)
                {
                    if (cbp.IsVisible)
                    {
                        var cb = new DrawingColorBar();
                        cb.SetItemsToy(cbp.ColorbarProvider as MetrologyBuildingToy);
                        cb.SetDrawingGraphicsItem(newGraph);
                        var createdColorBarCubby =
                            Facade.Building.AddDrawingItemToDrawing(DrawingToy, Strings.Color_Bar, cb);
                        AddToUndo(createdColorBarCubby);
                    }
                }
            }

            RequestDirtSweep();
        }

        /// <summary>
        /// Recurses from the roots with parentIsVisible false. A toy that fails the
        /// visibility-filter check prunes its whole subtree. A visible root goes into visibleItems,
        /// and its visible descendants are not added separately. A hidden toy under a visible chain
        /// goes into hiddenItems, and its subtree is skipped. For example, root A visible, child B
        /// hidden, child C visible with child D hidden gives visible {A} and hidden {B, D}.
        /// </summary>
        private static void FarmForVisibleAndHiddenItems(ICubbyViewModel currentCubbyVm, ref HashSet<Toy> visibleItems, ref HashSet<Toy> hiddenItems, List<Cubby> recursionExceptions, bool parentIsVisible = false)
        {
            if (recursionExceptions.Contains(currentCubbyVm.Cubby)) return;

            //Filter to only allowed toys
            if (!DrawingGraphicalBaseToyViewModel.IsToyValidForGraphicsVisibilityFilter(currentCubbyVm.GetToy()))
                return;

            if (currentCubbyVm.ToyViewModel.VisibilityState != VisibilityState.Visible)
            {
                // A hidden root is dropped entirely, since nothing visible would carry it into the
                // view.
                if (parentIsVisible) hiddenItems.Add(currentCubbyVm.GetToy()); //only save this if we're a top-level item
                return;
            }

            if (!parentIsVisible)
                visibleItems.Add(currentCubbyVm.GetToy());

            foreach (var child in currentCubbyVm.Children.OfType<ICubbyViewModel>())
                FarmForVisibleAndHiddenItems(child, ref visibleItems, ref hiddenItems, recursionExceptions, true);
        }
    }
}
