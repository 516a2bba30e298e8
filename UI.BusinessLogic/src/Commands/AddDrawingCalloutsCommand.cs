/*
 * Copies each CalloutToy in ToCopy into DrawingToy as a new DrawingCallout named after the source
 * and bound to it. Each new callout is anchored first to the drawing's first DrawingGraphicalView
 * child and then, when given, to GraphicAnchor, which overrides it. It then registers wrap
 * callbacks that carry over the source callout's expansion state and initialize the new callout's
 * position and size. A null or empty ToCopy does nothing, not even a dirt sweep.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.Facade;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class AddDrawingCalloutsCommand : CommandWithCubbyResultsBase
    {
        public List<CalloutToy> ToCopy { get; set; }
        public DrawingToy DrawingToy { get; set; }
        public DrawingItemBase GraphicAnchor { get; set; }

        public override string Description { get => string.Empty; set { } }

        public AddDrawingCalloutsCommand(IFacade facade, List<CalloutToy> toCopy,
            DrawingToy drawingToy, DrawingItemBase graphicAnchor = null) : base(facade)
        {
            ToCopy = toCopy;
            DrawingToy = drawingToy;
            GraphicAnchor = graphicAnchor;
        }

        public override async Task Do()
        {
            if (ToCopy != null && ToCopy.Count > 0)
            {
                foreach (var toy in ToCopy)
                {
                    var newDrawingItem = new DrawingCallout();

                    var newCubby = Facade.Building.AddDrawingItemToDrawing(DrawingToy, toy.Name, newDrawingItem);
                    AddToUndo(newCubby);

                    // now set the bind item
                    newDrawingItem.SetItemsToy(toy);

                    // Try and find the Graphical View.
                    var graphicalView = DrawingToy.GetDirectChildToys().OfType<DrawingGraphicalView>().FirstOrDefault();
                    // The search runs once per callout; if the drawing has no DrawingGraphicalView
                    // child and GraphicAnchor is null, the callout gets no anchor from this
                    // command.
                    if (graphicalView != null)
                    {
                        newDrawingItem.SetDrawingItemForAnchor(graphicalView);
                    }

                    // carry the expansion state of the source callout over to the new one
                    Facade.OnCubbyWrapped(toy.GetFirstHolderOfMe(), (sourceCubbyVm) =>
                    {
                        // The new callout's view model is reached through its Data prescribed
                        // child, and both wrapped view models are cast directly to
                        // CalloutCubbyViewModel.
                        Facade.OnCubbyWrapped(newDrawingItem.GetPrescribedChild((int)StockChildIds.Data), (newCubbyVm) =>
                        {
                            ((CalloutCubbyViewModel)newCubbyVm).SetViewExpanded(((CalloutCubbyViewModel)sourceCubbyVm).ActualExpansionState);
                        });
                    });

                    if (GraphicAnchor != null)
                    {
                        newDrawingItem.SetDrawingItemForAnchor(GraphicAnchor);
                    }

                    // The inner callback is registered only once the anchor (GraphicAnchor, else
                    // the graphical view found above) is wrapped, so InitializePositionAndSize
                    // runs after both view models exist.
                    Facade.OnToyWrapped(GraphicAnchor ?? graphicalView, (graphicsItemToy) =>
                    {
                        Facade.OnToyWrapped(newDrawingItem, (tvm) =>
                        {
                            var graphicHelper = tvm as DrawingCalloutToyViewModel;
                            graphicHelper.InitializePositionAndSize();
                        });
                    });
                }
                // One sweep covers all the callouts added in the loop.
                RequestDirtSweep();
            }
        }
    }
}
