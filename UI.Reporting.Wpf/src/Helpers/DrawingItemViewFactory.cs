/*
 * Builds the WPF elements that show one drawing item on the drawing canvas. It picks a wrapper and
 * a content view from the toy view model's runtime type, and for annotations from its annotation
 * type. Graphical items get a 3D graphics pane view model whose pane-created action hands the pane
 * back to the toy. Callouts yield two elements, a leader line and the callout itself, and tables
 * fill a stack panel with report item views from one shared provider factory. Read-only mode
 * changes how text box content is bound and turns off table data refresh. Every returned element
 * ends with the toy view model as its DataContext and the toy's ZIndex as its z-index.
 */
namespace UI.Reporting.Wpf.Helpers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using BusinessLogic.Commands;
    using BusinessLogic.ViewModels.Toys;
    using BusinessLogic.ViewModels.Toys.Drawings;
    using BusinessLogic.ViewModels.Toys.ReportOptions;
    using Graphics3D.ViewModels;
    using Interfaces;
    using Interfaces.Data;
    using Interfaces.Graphics;
    using Interfaces.Reports;
    using Interfaces.UI;
    using GARSALIA.Data.Metrology;
    using Reports;
    using Views;
    using Thickness = System.Windows.Thickness;

    /// <summary>
    /// Factory The drawing item view.
    /// </summary>
    public static class DrawingItemViewFactory
    {
        /// <summary>
        /// The report factory.
        /// </summary>
        private static readonly ReportProviderFactory ReportFactory = new ReportProviderFactory();

        /// <summary>
        /// Creates the view type for the drawing toy.
        /// </summary>
        /// <param name="toyVm">The toy vm.</param>
        /// <param name="drawingViewModel">The drawing view model.</param>
        /// <param name="readOnly">Whether or not view model is read only.</param>
        /// <returns>A <see cref="FrameworkElement"/></returns>
        public static List<FrameworkElement> Factory(DrawingItemBaseToyViewModel toyVm, ViewModels.DrawingViewModel drawingViewModel, bool readOnly)
        {
            // Each branch assigns the wrapper here before giving it content with SetContent.
            IDrawingItemView itemView = null;
            List<FrameworkElement> views = new List<FrameworkElement>();

            IFacade facade = toyVm.Facade;
            // This check runs first, so any graphical subclass, cross-section toys included, takes
            // this branch.
            DrawingGraphicalBaseToyViewModel graphical = toyVm as DrawingGraphicalBaseToyViewModel;
            if (graphical != null)
            {
                itemView = new DrawingItemWrapper(toyVm);
                DrawingGraphicsWithControlsView graphicsWithControls = new DrawingGraphicsWithControlsView();

                var isCrossSection = graphical is DrawingCrossSectionGraphicalViewToyViewModel;
                System.Windows.Size size = new System.Windows.Size(graphical.Width, graphical.Height);
                // Measuring and arranging at the toy's stored size lays the view out at that size
                // before it is placed, e.g. Width 400 and Height 300 give a 400x300 layout rect.
                graphicsWithControls.Measure(size);
                graphicsWithControls.Arrange(new System.Windows.Rect(size));
                // Cross-section toys get the EditableCrossSection role and all other graphical
                // toys get ViewableDrawing.
                GraphicsPaneViewModel newGpvm = new GraphicsPaneViewModel(facade, true, isCrossSection ? GraphicViewRole.EditableCrossSection : GraphicViewRole.ViewableDrawing, graphical.GraphicSettings);
                // The controls view gets its DataContext only inside this deferred action,
                // together with handing the pane to the toy, while the 3D view is bound at once
                // below.
                newGpvm.AddOnPaneCreatedAction(
                    () =>
                    {
                        graphical.SetGraphicsPane(newGpvm, readOnly);
                        graphicsWithControls.GraphicsControlsView.DataContext = newGpvm;
                    });
                graphicsWithControls.GraphicsView3D.DataContext = newGpvm;

                graphical.ViewWithControls = graphicsWithControls;

                itemView.SetContent(graphicsWithControls);

                views.Add((FrameworkElement)itemView);
            }
            else if (toyVm is DrawingCalloutToyViewModel callout)
            {
                // Add leader line view.
                DrawingLeaderLineView leaderLineView = new DrawingLeaderLineView(callout);
                // The leader line goes into the list before the callout wrapper, so callers
                // receive two elements for one callout.
                views.Add(leaderLineView);

                // Add callout view.
                itemView = new DrawingItemWrapper(toyVm, adornerType: AdornerType.RotateOnly, scale: true);
                FrameworkElement calloutView;
                // Regional value data uses the slim view and every other callout data type uses
                // the full view.
                if (callout.DataVM is CalloutRegionalValueToyViewModel)
                {
                    calloutView = new DrawingCalloutSlimView();
                }
                else
                {
                    calloutView = new DrawingCalloutView();
                }

                // The content keeps the callout as its DataContext even after the loop at the end
                // replaces the wrapper's.
                calloutView.DataContext = callout;
                itemView.SetContent(calloutView);

                views.Add((FrameworkElement)itemView);
            }
            else if (toyVm is DrawingAnnotationToyViewModel annotation)
            {
                FrameworkElement content = null;
                switch (annotation.AnnotationType)
                {
                    case AnnotationType.TextBox:
                        itemView = new TextboxItemWrapper(toyVm);

                        content = new DrawingTextBoxView();
                        // In read-only mode the view binds to the object returned by CreateCopy
                        // instead of AnnotationVm. That object gets this drawing's page number,
                        // has its page field updated, and is recorded in the drawing's reporting
                        // list.
                        if (readOnly)
                        {
                            var rtbvm = ((BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels.TextBoxAnnotationViewModel)annotation.AnnotationVm).CreateCopy();
                            rtbvm.PageNumber = drawingViewModel.PageNumber;
                            rtbvm.UpdateField(typeof(ViewModels.RtbPageField));
                            drawingViewModel.TextBoxAnnotationViewModelsForReporting.Add(rtbvm);
                            content.DataContext = rtbvm;
                        }
                        else
                        {
                            content.DataContext = annotation.AnnotationVm;
                        }

                        break;
                    case AnnotationType.Ellipse:
                        itemView = new DrawingItemWrapper(toyVm);

                        content = new DrawingEllipseView();
                        content.DataContext = annotation.AnnotationVm;
                        break;
                    case AnnotationType.Rectangle:
                        itemView = new DrawingItemWrapper(toyVm);

                        content = new DrawingRectangleView();
                        content.DataContext = annotation.AnnotationVm;
                        break;
                    case AnnotationType.Line:
                        // Line annotations pass the typed annotation to their wrapper, unlike the
                        // other cases, which pass toyVm.
                        itemView = new LineItemWrapper(annotation);

                        content = new DrawingLineView();
                        content.DataContext = annotation.AnnotationVm;
                        break;
                    case AnnotationType.Image:
                        itemView = new DrawingItemWrapper(toyVm);

                        content = new DrawingImageView();
                        content.DataContext = annotation.AnnotationVm;

                        break;
                    case AnnotationType.ContentRegion:
                        itemView = new ContentRegionWrapper(toyVm);

                        content = new DrawingContentRegionView();
                        content.DataContext = annotation.AnnotationVm;

                        break;
                }

                itemView.SetContent(content);
                views.Add((FrameworkElement)itemView);
            }
            else if (toyVm is DrawingTableToyViewModel table)
            {
                // Table graphic is an item with sub items.
                // For now add a stack panel of the items.
                itemView = new DrawingTableItemWrapper(
                                                table,
                                                scale: true,
                                                registerForDataRefresh: !readOnly);

                // create a stack panel of items
                StackPanel stackPanel = new StackPanel();
                // The table's items toy must be a ReportItemToy. Any other type makes this cast
                // throw.
                var itemsToy = (ReportItemToy)table.TypedToy.GetItemsToy();

                // The options view model comes through an as-cast, so options that are not a
                // ReportItemOptionsToyViewModel arrive as null.
                foreach (FrameworkElement element in ReportFactory.GetReportItems(
                   itemsToy.GetItemToReport(),
                   table.Facade,
                   facade.ViewModelForToy(itemsToy.GetReportOptions()) as ReportItemOptionsToyViewModel))
                {
                    stackPanel.Children.Add(element);

                    // Add a margin above all but the first view
                    if (stackPanel.Children.Count > 1)
                    {
                        // The count is read after the Add, so the first element sees 1 and gets no
                        // margin. With three elements, the second and third each get a 5-unit top
                        // margin.
                        element.Margin = new Thickness(0, 5, 0, 0);
                    }
                }

                itemView.SetContent(stackPanel);
                views.Add((FrameworkElement)itemView);
            }
            else if (toyVm is DrawingColorBarToyViewModel colorBar)
            {
                itemView = new DrawingItemWrapper(toyVm);
                DrawingColorBarView view = new DrawingColorBarView();
                view.DataContext = colorBar;

                itemView.SetContent(view);
                views.Add((FrameworkElement)itemView);
            }
            else
            {
                // Any other toy type gets a yellow placeholder grid at least 300x300 in size.
                itemView = new DrawingItemWrapper(toyVm);
                var test = new Grid()
                {
                    Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow),
                    MinWidth = 300,
                    MinHeight = 300,
                };

                itemView.SetContent(test);
                views.Add((FrameworkElement)itemView);
            }

            // This replaces whatever DataContext the wrappers set, and the toy's ZIndex orders
            // every element, the leader line included.
            foreach (var view in views)
            {
                view.DataContext = toyVm;
                Panel.SetZIndex(view, toyVm.ZIndex);
            }

            return views;
        }
    }
}
