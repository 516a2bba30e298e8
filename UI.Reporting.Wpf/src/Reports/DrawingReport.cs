/*
 * Passes a drawing view model to the report generator and chooses the handling by drawing type. A
 * full-page drawing gets a new page sized from the drawing's media size. It also gets a
 * DrawingView laid out at the drawing's page size and loaded from the toy, an optional demo
 * watermark on top, and registration with the generator for post-processing. Nothing happens
 * without a report generator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Reports;
using UI.Reporting.Wpf.ViewModels;
using UI.Reporting.Wpf.Views;

namespace UI.Reporting.Wpf.Reports
{
    /// <summary>
    /// Places a drawing three ways: a page template sets the page template, a figure goes on the
    /// current page, and anything else gets its own page.
    /// </summary>
    public class DrawingReport : ReportProvider
    {
        private DrawingView _drawingView;

        public override void GenerateReportItems()
        {
            DrawingToyViewModel drawingToyViewModel = (DrawingToyViewModel)ToyVmToReport;

            if (drawingToyViewModel != null
                && ReportGenerator != null)
            {
                // A page template only sets the template and returns early, so its ReadOnly flag
                // is left as it was.
                if (drawingToyViewModel.DrawingType == DrawingType.PageTemplate)
                {
                    ReportGenerator.SetPageTemplate(drawingToyViewModel);
                    return;
                }
                else if (drawingToyViewModel.DrawingType == DrawingType.Figure)
                {
                    ReportGenerator.AddDrawingFigureToCurrentPage(drawingToyViewModel.Toy);
                }
                else
                {
                    UI.Interfaces.UI.Size drawingSize = drawingToyViewModel.GetPageMediaSize();
                    // The page uses the media size, while the view below is measured and arranged
                    // at PageWidth and PageHeight.
                    FixedPage drawingPage = ReportGenerator.GetNewPage(drawingToyViewModel.PageOrientation, new Size(drawingSize.Width,
                                                                                                                      drawingSize.Height));
                    DrawingViewModel drawingViewModel = new DrawingViewModel(ReportGenerator.PageNum);
                    _drawingView = new DrawingView(drawingViewModel);
                    _drawingView.Measure(new Size(drawingToyViewModel.PageWidth, drawingToyViewModel.PageHeight));
                    _drawingView.Arrange(new Rect(new Size(drawingToyViewModel.PageWidth, drawingToyViewModel.PageHeight)));

                    // The toy is loaded after Measure and Arrange, so the view already has its
                    // page-sized layout at that point.
                    drawingViewModel.LoadFromToy(drawingToyViewModel.Toy, true);

                    Grid overlayGrid = new Grid();
                    drawingPage.Children.Add(overlayGrid);

                    overlayGrid.Children.Add(_drawingView);

                    // The watermark is added after the drawing view in the same Grid, so it
                    // renders above the drawing.
                    if (UI.Injection.IoC.Current.Container.GetInstance<UI.Interfaces.ILicenseAndAnalyticsWrapper>().IsDemoLicense())
                    {
                        overlayGrid.Children.Add(ReportGenerator.GetDemoWatermarkViewbox());
                    }

                    // _drawingView keeps only the most recent view this provider created.
                    ReportGenerator.AddDrawingViewForPostProcessing(_drawingView);
                }

                // This line is reached for figure and full-page drawings, not for page templates.
                drawingToyViewModel.ReadOnly = false;
            }
        }
    }
}
