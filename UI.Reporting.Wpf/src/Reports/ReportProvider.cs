/*
 * Base report provider that carries the toy view model, facade, options, optional frame and
 * generator, and collects built elements in a shared list. Overrides of GenerateReportItems fill
 * that list; with a ReportGenerator set, elements also go onto its current page, and without one
 * GetProviderElements runs generation and returns the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Reporting.Reports;
using UI.Reporting.Views;
using UI.WpfCore.ViewModels;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Size = System.Windows.Size;

namespace UI.Reporting.Wpf.Reports
{
  public class ReportProvider : IReportProvider
  {
    protected readonly List<FrameworkElement> _generatedElements = new List<FrameworkElement>();

    public IToyViewModel ToyVmToReport { get; set; }
    public IFacade Facade { get; set; }
    public ReportGenerator ReportGenerator { get; set; }
    protected bool ForReport => ReportGenerator != null;
    public ReportItemOptionsToyViewModel ReportItemOptions { get; set; }
    public FrameToy NonWorkingFrameOfReference { get; set; }

    public virtual void GenerateReportItems()
    {
    }

    public virtual void CleanUp()
    {
      _generatedElements.Clear();
    }

    public List<object> GetProviderElements()
    {
      // Elements accumulate across calls; only CleanUp empties the list.
      GenerateReportItems();
      return _generatedElements.Cast<object>().ToList();
    }

    /// <summary>
    /// A frame set on the item takes precedence over the building's working frame.
    /// </summary>
    protected NTransform FrameOfReference => NonWorkingFrameOfReference != null
      ? NonWorkingFrameOfReference.Frame
      : Converter.WorkingFrameRef;

    protected DisplayConverter Converter => Facade?.Building.Converter;

    protected Size MeasureUiElement(UIElement element)
    {
      //We don't care about height as the elements can break across pages.
      var availSize = new Size(ReportGenerator?.AvailableWidth ?? double.PositiveInfinity, double.PositiveInfinity);
      element.Measure(availSize);
      return element.DesiredSize;
    }

    protected static void MeasureAndArrangeElement(UIElement element)
    {
      var tmpSize = new Size(double.MaxValue, double.MaxValue);
      element.Measure(tmpSize);
      element.Arrange(new Rect(tmpSize));
    }

    protected void AddFitGraphToReport(IFitDetailsBindable fitDetails)
    {
      var cView = new ErrorSetChartView { ShowChartTitle = true };

      // configure graph view model
      var graphableData = new ErrorSetChartViewModel { FacadeHolder = fitDetails };

      cView.DataContext = graphableData;
      cView.ConfigureViewForReporting();

      // Report mode fixes the height so the generator can budget page space; otherwise a fixed
      // width is used.
      if (ForReport)
        cView.Height = 200;
      else
        cView.Width = 300;

      _generatedElements.Add(cView);

      // The generator measures the chart and starts a new page when its height exceeds the space
      // left.
      if (ForReport)
        ReportGenerator.AddElementToCurrentPage(cView);
    }
  }
}
