using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Drawings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Create a CrossSectionGraphicaView for a CrossSectionCutToy
    /// </summary>
    public class AddDrawingCrossSectionCommand : CommandWithCubbyResultsBase
    {
        public CrossSectionCutToy ToyToWrap { get; set; }
        public DrawingToy DrawingToy { get; set; }

        public override string Description
        {
            get => Strings.Add_Drawing_Item;
            set { }
        }

        public AddDrawingCrossSectionCommand(IFacade facade, DrawingToy drawingToy,
            CrossSectionCutToy toyToWrap) : base(facade)
        {
            // Both the cut and the drawing are required; a null throws at construction instead of
            // failing partway through Do.
            ToyToWrap = toyToWrap ?? throw new ArgumentNullException("toyToWrap");
            DrawingToy = drawingToy ?? throw new ArgumentNullException("drawingToy");
        }

        public override async Task Do()
        {
            // create a report table
            var table = new DrawingTable();
            // The table and its report item get the cut's name with suffix 1.
            AddToUndo(Facade.Building.AddDrawingItemToDrawing(DrawingToy, ToyToWrap.Name+"-"+Strings.DrawingTable+"1", table));

            var report = new ReportItemToy { Name=ToyToWrap.Name+"-"+Strings.Report_Item+"1" };
            table.SetItemsToy(report);
            // Required children are built before the item to report is set.
            report.MakeRequiredChildren();
            report.SetItemToReport(ToyToWrap);
            
            // create the graphic
            var graphic = new DrawingCrossSectionGraphicalView();
            AddToUndo(Facade.Building.AddDrawingItemToDrawing(DrawingToy, ToyToWrap.Name, graphic));

            // find the cross section view model to get some things
            var csVM = (CrossSectionCutToyViewModel)(Facade.WaitForToyToBeWrapped(ToyToWrap));

            // move the ComparisonObject3d items into the new DrawingCrossSectionGraphicalView using their view models
            var things = csVM.GetItemsForGraphicsDisplay(false).OfType<IToyViewModel>().ToList();
            if (things.Any())
            {
                // Move the visibile things first, then the hidden things.
                var visibleThings = things.Where(tVm => tVm.VisibilityState == VisibilityState.Visible).ToList();
                // Visible items are copied first into the shown bucket, then the rest into the
                // hidden bucket, so each keeps its visibility in the view.
                var hiddenThings = things.Except(visibleThings);

                CopyCommand copyVisible = new CopyCommand(Facade, visibleThings.Select(tVm => tVm.GetToy().GetFirstHolderOfMe()),
                    graphic.GetShownInputBucket(), false);
                await DoNestedCommand(copyVisible);

                CopyCommand copyHidden = new CopyCommand(Facade, hiddenThings.Select(tVm => tVm.GetToy().GetFirstHolderOfMe()),
                    graphic.GetHiddenInputBucket(), false);
                await DoNestedCommand(copyHidden);
            }

            // create and move the colorbar
            var colorBar = new DrawingColorBar();
            // The color bar is bound to the parent cross-section analysis and points at the new
            // graphic.
            colorBar.SetItemsToy(ToyToWrap.GetParentCrossSectionAnalysis());
            colorBar.SetDrawingGraphicsItem(graphic);
            AddToUndo(Facade.Building.AddDrawingItemToDrawing(DrawingToy, Strings.Color_Bar, colorBar));

            // update the graphic's binding so the colorbar can find it - NOTE - We do this after we move the
            // graphic items because setting the items toy will trigger setting up things inside the colorbar and
            // event handler stuff in the crosssectionanalysis. 
            graphic.SetItemsToy(ToyToWrap);
            graphic.OnThingChanged(); // force an update so we see nice little pluses/x's

            // Attempt to make things "fit in the page" in report style.
            var dToyVm = (DrawingToyViewModel)(Facade.WaitForToyToBeWrapped(DrawingToy));
            var cbVm = (DrawingColorBarToyViewModel)(Facade.WaitForToyToBeWrapped(colorBar));
            var gViewBaseVm = (DrawingGraphicalBaseToyViewModel) (Facade.WaitForToyToBeWrapped(graphic));
            var tableVm = (DrawingTableToyViewModel)(Facade.WaitForToyToBeWrapped(table));

            // set up the sizes
            Thickness margin = IoC.GetInstance<IThicknessService>().ToThickness(dToyVm.PageMargin);
            // The graphic fills the page width minus both margins and the color bar; for example,
            // page 800, margin 40 and bar 100 give 620.
            gViewBaseVm.Width = (dToyVm.PageWidth - 2*margin.Left) - cbVm.Width;
            gViewBaseVm.CalculatePositionAndSize(DisplayProperties.HorizontalAlignment.Left, Interfaces.UI.VerticalAlignment.Top);
            tableVm.CalculatePositionAndSize(DisplayProperties.HorizontalAlignment.Center);
            cbVm.CalculatePositionAndSize(DisplayProperties.HorizontalAlignment.Right, Interfaces.UI.VerticalAlignment.Top);
            // update the graphic view model's graphic settings to be the same as the ovelays
            DrawingCrossSectionGraphicalViewToyViewModel gViewVm = (DrawingCrossSectionGraphicalViewToyViewModel)(Facade.WaitForToyToBeWrapped(graphic));
            // The view gets a copy of the cut's graphic settings, not a shared instance.
            gViewVm.GraphicSettings = new GraphicSettings((GraphicSettings)csVM.GraphicSettings);

            // now handle callouts
            var vectorGroup = ToyToWrap.GetVectorGroup();
            var calloutNode = vectorGroup?.GetCalloutNode();
            List<CalloutToy> calloutsForOverlay = calloutNode?.GetDirectChildToys().OfType<CalloutToy>().ToList();

            // Callouts are added only when the cut has a vector group with callouts; sweeps inside
            // the nested command are blocked so this command sweeps once.
            if (calloutsForOverlay != null && calloutsForOverlay.Any())
            {
                AddDrawingCalloutsCommand addCo = new AddDrawingCalloutsCommand(Facade, calloutsForOverlay,
                    DrawingToy, graphic) { BlockSweeps = true };
                await DoNestedCommand(addCo);
            }

            RequestDirtSweep(); // finish it off!
        }
    }
}
