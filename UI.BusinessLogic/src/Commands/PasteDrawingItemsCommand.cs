/*
 * Pastes copied drawing items onto a drawing and stacks them above its existing items. Do gives
 * the pasted view models new ZIndex values and registers them with the facade. It then adds each
 * toy to the drawing, restores callout links and expansion state, and records each new cubby for
 * undo through the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Reports;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class PasteDrawingItemsCommand : CommandWithCubbyResultsBase
    {
        private List<DrawingItemCopyContainer> _itemsToPaste;
        private DrawingToy _drawingToy;

        public PasteDrawingItemsCommand(IFacade facade, DrawingToy drawingToy, List<DrawingItemCopyContainer> itemstoPaste) : base(facade)
        {
            _drawingToy = drawingToy;
            _itemsToPaste = itemstoPaste;
        }

        public override string Description { get; set; } = Strings.Paste_Drawing_Items;

        public override async Task Do()
        {
            // Add ViewModels to Facade
            var viewModels = new Dictionary<Thing, IExposeToy>();

            // Get the last item added to the drawing for the purposes of assigning the correct z-index
            var zindex = _drawingToy.GetChildren().Select(t => (DrawingItemBaseToyViewModel)this.Facade.WaitForToyToBeWrapped(t.GetToy()))
                .OrderByDescending(d => d.ZIndex).FirstOrDefault()?.ZIndex ?? -1;

            // Ordering by the copied ZIndex keeps the pasted items' relative stacking: with an
            // existing maximum of 4, copies at 7 and 2 get 6 and 5.
            foreach (var pasteItem in _itemsToPaste.OrderBy(i => i.ViewModel.ZIndex))
            {
                pasteItem.ViewModel.ZIndex = ++zindex;
                viewModels.Add(pasteItem.Toy, pasteItem.ViewModel);
            }
            Facade.AddViewModelsToFossilizedLookup(viewModels);

            foreach (var pasteItem in _itemsToPaste)
            {
                var cubby = Facade.Building.AddToy(_drawingToy, pasteItem.Toy.Name, pasteItem.Toy);
                AddToUndo(cubby);

                // Set callout cubby expansion state and callout toy 
                if (pasteItem is DrawingCalloutCopyContainer calloutContainer)
                {
                    ((DrawingCallout)pasteItem.Toy).SetCalloutToy(calloutContainer.SourceCallout);
                    // The callback runs when the callout's Data child cubby is wrapped and applies
                    // the copied expansion state to its view model.
                    Facade.OnCubbyWrapped(
                        pasteItem.Toy.GetPrescribedChild((int)StockChildIds.Data),
                        newCubbyVm => ((CalloutCubbyViewModel)newCubbyVm).SetViewExpanded(calloutContainer.ExpansionState));
                }

                // Manually refresh UI to make sure that it gets the correct z-index updates
                foreach (var child in pasteItem.Toy.Children)
                    Facade.Building.OnToyCosmeticChange(child.GetToy());
            }

            RequestDirtSweep();
        }
    }
}
