using System;
using System.Collections.Generic;
using System.Composition;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using PdfSharp.Xps;
using Telerik.Windows.Controls;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Graphics3D.Views;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Settings;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Reporting.Reports;
using UI.Reporting.Wpf.Helpers;
using UI.Reporting.Wpf.ViewModels;
using UI.Reporting.Wpf.Views;
using UI.Settings;
using UI.Settings.Base;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using PageOrientation = UI.Settings.PageOrientation;
using Size = System.Windows.Size;
using Strings = UI.Localization.Strings;
using Thickness = System.Windows.Thickness;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace UI.Reporting.Wpf.Reports
{
  /// <summary>
  /// Paginates report sections into one FixedDocument per page and saves them as a single PDF or
  /// XPS file. Providers call back into it to place elements, so per-report state is reset in
  /// BuildDocument and released in Cleanup.
  /// </summary>
  [Export(typeof(IReportGenerator))]
  public class ReportGenerator : IReportGenerator
  {
    private readonly ReportProviderFactory _providerFactory = new ReportProviderFactory();
    private readonly List<IReportProvider> _providersUsed = new List<IReportProvider>();
    private readonly List<DrawingView> _drawingViewsToCleanup = new List<DrawingView>();
    private readonly List<GraphicsPaneView> _graphicsToReplaceWithImages = new List<GraphicsPaneView>();

    private IFacade _facade;
    private int _pageNum;

    private double _availableHeight;
    private double _availableWidth;

    private List<FixedDocument> _docList;
    private StackPanel _currContentPanel;
    private DrawingToyViewModel _currentPageTemplate;
    private PageOrientation _currentPageOrientation;
    private Size _currentPageSize;

    private IReportToyViewModel _reportToyViewModel;

    private string _reportFileName;

    private IDispatcher Dispatcher => IoC.Current.Container.GetInstance<IDispatcher>();

    public string GenerateReport(IReportToyViewModel reportToyViewModel, string reportFileName = "")
    {
      if (reportToyViewModel == null) {
        return null;
      }

      _reportToyViewModel = reportToyViewModel;
      _reportFileName = string.IsNullOrWhiteSpace(reportFileName) ? GenerateReportFullPath() : reportFileName;

      //Get Report generation context
      _facade = _reportToyViewModel.Facade;

      //First build the document to print
      //Facade must be accessed over dispatcher as it is not thread save and not all via viewmodels are accessible over threads
      List<FixedDocument> docs = null;
      FixedDocumentSequence theReport = null;
      // Document building touches the facade and WPF elements, so it runs on the dispatcher
      // thread. Wait is called afterwards so that docs and theReport are set before they are used.
      Dispatcher.Invoke(() =>
      {
        docs = BuildDocument();
        theReport = new FixedDocumentSequence();
        foreach (var doc in docs) {
          var docRef = new DocumentReference();
          docRef.SetDocument(doc);
          theReport.References.Add(docRef);
        }
      });
      Dispatcher.Wait();

      //Now prepare to save the image
      _facade.GraphicsPaneMgr.WaitForQueueToCatchUp();
      // This must run before export, so that the saved file holds bitmaps rather than live
      // graphics panes.
      ReplaceGraphicsWithImages();

      //Save the document (Xps or pdf)
      if (ApplicationSettings.Instance.ReportFormat == ReportFormats.PDF) {
        ExportToPdf(theReport);
      }
      else {
        ExportToXps(theReport);
      }

      //Cleanup
      Cleanup();

      return _reportFileName;
    }

    private List<FixedDocument> BuildDocument()
    {
      // Page state is reset on every build. The page size starts at portrait Letter until a
      // section supplies a template.
      _docList = new List<FixedDocument>();
      _pageNum = 0;
      _availableHeight = 0;
      _availableWidth = 0;
      _currContentPanel = null;
      _currentPageTemplate = null;
      _currentPageOrientation = PageOrientation.Portrait;
      var size = PageLayoutSettings.Instance.GetSizeForPageSettings(_currentPageOrientation, System.Drawing.Printing.PaperKind.Letter.ToString());
      _currentPageSize = new Size(size.Width, size.Height);

      var inspRepSectionToys = _reportToyViewModel.GetToy().GetSpecificDescendentToys<ReportSectionToy>();
      foreach (var inspRepSectionToy in inspRepSectionToys) {
        //Set page template
        var repSectVm = _facade.ViewModelForToy(inspRepSectionToy) as ReportSectionToyViewModel;
        if (repSectVm != null) {
          var pageTempVm = _facade.ViewModelForToy(repSectVm.Template) as DrawingToyViewModel;
          if (pageTempVm != null) {
            SetPageTemplate(pageTempVm);
          }
          var items = inspRepSectionToy.Children.OfType<Cubby>().Select(c => c.GetToy() as ReportItemToy)
            .Where(r => r != null).ToList();
          ProcessReportItems(items);
        }
      }
      // A page opened for a template or page break that never got content is dropped here. Without
      // this the report would end with a blank page.
      CleanupUnusedFlowPage();

      // The result always holds at least one page, even when no section produced content.
      if (_docList.Count == 0) {
        CreateAndInitNewPage();
      }

      // This runs only after pagination, because page-total fields need the final page count.
      DrawingPostProcessing();

      return _docList;
    }

    private void ProcessReportItems(List<ReportItemToy> reportItems)
    {
      foreach (var reportItem in reportItems) {
        var options = (ReportItemOptionsToyViewModel) _facade.ViewModelForToy(reportItem.GetReportOptions());

        //Its ok if ref frame is null as we look at the options to see if we are using working frame or the new frame fom the report item.
        var itemFrameOfRef = reportItem.GetFrameOfReference();

        IReportProvider provider = _providerFactory.GetReportProvider(reportItem.GetItemToReport(), _facade, options, itemFrameOfRef, this);
        if (provider != null) {
          var pageBreakOptions = options as ReportItemOptionsPageBreakToyViewModel;
          // A page break is only forced when the item actually has a provider, so skipped items
          // never create empty pages.
          if (pageBreakOptions != null && pageBreakOptions.StartNewPageValue.BuildingValue) {
            CreateAndInitNewPage();
          }

          provider.GenerateReportItems();
          _providersUsed.Add(provider);
        }
      }
    }

    public double AvailableWidth => _availableWidth;

    public double AvailableHeight => _availableHeight;

    public int PageNum => _pageNum;

    public void AddElementToCurrentPage(UIElement newElement)
    {
      bool newPageJustCreated = false;
      //The content panel will be null when changing pages.
      if (_currContentPanel == null) {
        CreateAndInitNewPage();
        newPageJustCreated = true;
      }

      var desSize = MeasureUiElement(newElement);

      //If room for element, otherwise make new page and don't worry about if element will fit or not. Resize it.
      if (!newPageJustCreated && desSize.Height > _availableHeight) {
        CreateAndInitNewPage();
      }

      _currContentPanel.Children.Add(newElement);
      // This can go negative after an oversized element. The next element then always starts a new
      // page.
      _availableHeight -= desSize.Height;
    }

    public void AddDrawingFigureToCurrentPage(DrawingToy figureToy)
    {
      bool newPageJustCreated = false;
      //The content panel will be null when changing pages.
      if (_currContentPanel == null) {
        CreateAndInitNewPage();
        newPageJustCreated = true;
      }

      var drawVm = (DrawingToyViewModel) _facade.ViewModelForToy(figureToy);
      var viewSizeToUse = new Size
      {
        Width = drawVm.PageWidth,
        Height = drawVm.PageHeight
      };
      // The figure is scaled proportionally. For example, a 1000 by 800 figure with 500 available
      // width becomes 500 by 400.
      if (viewSizeToUse.Width > this._availableWidth) {
        // scale down the figure by width
        double scaleFactorWidth = this._availableWidth / viewSizeToUse.Width;
        viewSizeToUse.Width *= scaleFactorWidth;
        viewSizeToUse.Height *= scaleFactorWidth;
      }

      //If doesn't fit on page, move to the next page.
      if (viewSizeToUse.Height > _availableHeight && !newPageJustCreated) {
        CreateAndInitNewPage();
      }
      if (viewSizeToUse.Height > _availableHeight) {
        // scale down the figure
        double scaleFactor = this._availableHeight / viewSizeToUse.Height;
        viewSizeToUse.Width *= scaleFactor;
        viewSizeToUse.Height *= scaleFactor;
      }

      //Create new viewModel for the drawing
      var drawingViewModel = new DrawingViewModel(PageNum);

      //Create the drawing view and set the view model (Which draws the shape) and measure/arrange it.
      var drawView = new DrawingView(drawingViewModel);
      // The view is measured and arranged at the target size before LoadFromToy, so the drawing is
      // laid out against the final size.
      drawView.Measure(viewSizeToUse);
      drawView.Arrange(new Rect(viewSizeToUse));

      drawingViewModel.LoadFromToy(figureToy, true);
      AddDrawingViewForPostProcessing(drawView);

      var viewBox = new Viewbox();
      viewBox.Width = viewSizeToUse.Width;
      viewBox.Height = viewSizeToUse.Height;
      viewBox.Margin = new Thickness(0, 0, 0,20);
      viewBox.Child = drawView;
      _currContentPanel.Children.Add(viewBox);
      // Only height minus 10 is deducted, even though the viewbox also has a bottom margin of 20.
      _availableHeight -= viewBox.Height-10;
    }

    /// <summary>
    /// Each page is its own FixedDocument, which lets pages in one sequence have different sizes.
    /// The content panel is nulled, so the caller must create a new one.
    /// </summary>
    public FixedPage GetNewPage(PageOrientation orientation, Size size)
    {
      //make sure the current page has elements on it
      CleanupUnusedFlowPage();

      var doc = new FixedDocument();
      _docList.Add(doc);
      doc.DocumentPaginator.PageSize = size;
      var newPage = new FixedPage
      {
        Width = doc.DocumentPaginator.PageSize.Width,
        Height = doc.DocumentPaginator.PageSize.Height
      };

      var pageContent = new PageContent();
      pageContent.Child = newPage;
      doc.Pages.Add(pageContent);
      // _pageNum is incremented before the template's DrawingViewModel reads PageNum, so
      // page-number fields show the number of this new page.
      _pageNum++;

      _currContentPanel = null;
      return newPage;
    }

    public void CreateAndInitNewPage()
    {
      var curPage = GetNewPage(_currentPageOrientation, _currentPageSize);

      var grid = new Grid();
      grid.Background = Brushes.White;
      grid.Width = curPage.Width;
      grid.Height = curPage.Height;
      curPage.Children.Add(grid);

      _currContentPanel = new StackPanel();

      if (_currentPageTemplate != null) {
        //Create new viewModel for the drawing
        var drawingViewModel = new DrawingViewModel(PageNum);

        var drawView = new DrawingView(drawingViewModel);
        drawingViewModel.LoadFromToy(_currentPageTemplate.Toy, true);
        AddDrawingViewForPostProcessing(drawView);
        grid.Children.Add(drawView);

        //The content panel size will have to accommodate the template drawing. (Assume the first one is the only one if this presents more than 1 frame.
        var pageMarginFromParam = (Thickness) drawingViewModel.ViewModel.PageMargin;
        var pageMarginFromRegion = (Thickness) drawingViewModel.ViewModel.GetPageMarginFromContentRegion(new UI.Interfaces.UI.Size(curPage.Width, curPage.Height));
        _currContentPanel.Margin = new Thickness(
          Math.Max(pageMarginFromRegion.Left, pageMarginFromParam.Left),
          Math.Max(pageMarginFromRegion.Top, pageMarginFromParam.Top), 
          Math.Max(pageMarginFromRegion.Right, pageMarginFromParam.Right),
          Math.Max(pageMarginFromRegion.Bottom, pageMarginFromParam.Bottom));
      }
      else {
        // When there is no template, a fixed 45-unit margin is used on every side.
        _currContentPanel.Margin = new Thickness(45);
      }

      grid.Children.Add(_currContentPanel);

      // The watermark is added after the content panel, so it is drawn on top of it.
      if (IoC.Current.Container.GetInstance<ILicenseAndAnalyticsWrapper>().IsDemoLicense()) {
        grid.Children.Add(GetDemoWatermarkViewbox());
      }

      // The available space is the page size minus the panel margins. For example, a 1056 high
      // page with 45 top and bottom margins leaves 966.
      _availableHeight = curPage.Height - _currContentPanel.Margin.Top - _currContentPanel.Margin.Bottom;
      _availableWidth = curPage.Width - _currContentPanel.Margin.Left - _currContentPanel.Margin.Right;
    }

    public void SetPageTemplate(DrawingToyViewModel drawVm)
    {
      _currentPageTemplate = drawVm;
      _currentPageOrientation = drawVm.PageOrientation;
      var size = drawVm.GetPageMediaSize();
      _currentPageSize = new Size(size.Width, size.Height);
      // A page is only forced if one is already open, so a template set before any content is used
      // by the next page. The page that was open may then be left empty and is dropped by
      // CleanupUnusedFlowPage.
      if (_currContentPanel != null)
        //We add a new page right away if this already has elements "content panel" to ensure the new page template is used.
      {
        CreateAndInitNewPage();
      }
    }

    public static Viewbox GetDemoWatermarkViewbox()
    {
      var demoText = new TextBlock();
      demoText.FontSize = 35;
      demoText.FontWeight = FontWeights.Bold;
      //faded grey
      demoText.Text = Strings.Demo_License;
      // An alpha of 50 out of 255 gives faint black text.
      demoText.Foreground = new SolidColorBrush(Color.FromArgb(50, 0, 0, 0));
      demoText.VerticalAlignment = VerticalAlignment.Center;
      demoText.HorizontalAlignment = HorizontalAlignment.Center;
      demoText.LayoutTransform = new RotateTransform(-45);

      return new Viewbox
      {
        Child = demoText,
        HorizontalAlignment = HorizontalAlignment.Stretch
      };
    }

    private Size MeasureUiElement(UIElement element)
    {
      //We don't care about height as the elements can break across pages.
      var availSize = new Size(AvailableWidth, double.PositiveInfinity);
      element.Measure(availSize);
      return element.DesiredSize;
    }

    private void CleanupUnusedFlowPage()
    {
      // The null-conditional means there is no action when no page is open.
      if (_currContentPanel?.Children.Count == 0)
        //No elements were added to this page so remove it from the doc list.
      {
        // This assumes the empty panel belongs to the last document. That holds because a panel is
        // only created for the newest page.
        _docList.RemoveAt(_docList.Count - 1);
        _pageNum--;
        _currContentPanel = null;
      }
    }

    /// <summary>
    /// This function should be called after all pages have been created and the page count is known.
    /// </summary>
    private void DrawingPostProcessing()
    {
      var pageTotal = _docList.Count;
      foreach (var view in _drawingViewsToCleanup) {
        foreach (var viewModel in view.ViewModel.TextBoxAnnotationViewModelsForReporting) {
          viewModel.PageTotal = pageTotal;
          viewModel.UpdateField(typeof(RtbPageTotalField)); //Force the field to output the right value
        }
      }
    }

    /// <summary>
    /// Generates the full path the report should be saved as.
    /// </summary>
    /// <returns></returns>
    private string GenerateReportFullPath()
    {
      //Create a report file path, that is not locked by other programs.
      var count = 1;
      // The file extension comes from the format enum name in lower case, for example Pdf gives
      // "pdf".
      var reportExtension = ApplicationSettings.Instance.ReportFormat.ToString().ToLower();
      var theDir = Path.GetTempPath();
      var reportFileName = string.Format("{0}{1}{2}.{3}", theDir, Strings.Report, count, reportExtension);
      // The name advances only when a file exists and is locked. An existing unlocked file is
      // overwritten.
      while (File.Exists(reportFileName) && reportFileName.IsFileLocked()) //can this file be written to
      {
        ++count;
        reportFileName = string.Format("{0}{1}{2}.{3}", theDir, Strings.Report, count, reportExtension);
      }

      return reportFileName;
    }

    /// <summary>
    /// Generated a PDF direct from the FixedDocumentSequence.
    /// This was done because of a bug in the Telerik XPS to PDF code where it missed lines, circles etc. on the page
    /// if they crossed the edge of the page. So it is better not to have content on toys extend past the page edges.
    /// </summary>
    private void ExportToPdf(FixedDocumentSequence theReport)
    {
      Dispatcher.Invoke(() =>
      {
        // generate the XPS document in memory
        using (var stream = new MemoryStream())
        using (Package insightPackage = Package.Open(stream, FileMode.Create))
        using (var xpsDocument = new XpsDocument(insightPackage)) {
          XpsDocument.CreateXpsDocumentWriter(xpsDocument).Write(theReport.DocumentPaginator);
          // The package must be closed to flush its parts into the stream before PdfSharp reads
          // that stream back.
          xpsDocument.Close();
          insightPackage.Close();
          var xpsInput = PdfSharp.Xps.XpsModel.XpsDocument.Open(stream);
          XpsConverter.Convert(xpsInput, _reportFileName, 0);
          xpsInput.Close();
        }
      });
    }

    /// <summary>
    /// This should be a Fixed document. If a new Fixed doc is sent (with diff. page sizes), it must not use any of the toys 
    /// that have already been used in the old Fixedtdoc.
    /// </summary>
    private void ExportToXps(FixedDocumentSequence theReport)
    {
      // generate from docs
      using (
        var xps = new XpsDocument(_reportFileName, FileAccess.Write, CompressionOption.Normal)) {
        // The writer reads WPF visuals, so it runs on the dispatcher thread.
        Dispatcher.Invoke(() => {
          XpsDocument.CreateXpsDocumentWriter(xps).Write(theReport);
        });
        xps.Close();
      }
    }

    /// <summary>
    /// There is locking on the graphic pane used for the charts / drawing in the toy,
    /// so they can only be in one place at a time.
    /// </summary>
    private void Cleanup()
    {
      Dispatcher.Invoke(() =>
      {
        // Providers and drawing views are released so their graphics panes can be used elsewhere.
        foreach (var _provider in _providersUsed) {
          _provider.CleanUp();
        }
        _providersUsed.Clear();

        foreach (var drawingView in _drawingViewsToCleanup) {
          drawingView.Cleanup();
        }
        _drawingViewsToCleanup.Clear();

        foreach (var p in _docList.SelectMany(document => document.Pages)) {
          // Page children are cleared to detach toy visuals, so they can be re-parented in later
          // views.
          p.Child.Children.Clear();
        }
      });
    }

    public void AddDrawingViewForPostProcessing(DrawingView drawingView)
    {
      _drawingViewsToCleanup.Add(drawingView);

      // The 3D panes inside drawing items are queued to be swapped for bitmaps before export.
      foreach (var childViewbox in drawingView.RawArea.Children.OfType<DrawingItemWrapper>()) {
        var gPanel = UI.WpfCore.Services.UiHelper.FindVisualChildren<GraphicsPaneView>((FrameworkElement) childViewbox.Content).FirstOrDefault();

        if (gPanel != null) {
          AddGraphicsToReplaceWithImage(gPanel);
        }
      }
    }

    private void AddGraphicsToReplaceWithImage(GraphicsPaneView paneView)
    {
      _graphicsToReplaceWithImages.Add(paneView);
    }

    private void ReplaceGraphicsWithImages()
    {
      Dispatcher.Invoke(() =>
      {
        foreach (var paneView in _graphicsToReplaceWithImages) {
          // The capture is deferred until the pane exists. It runs immediately or later, depending
          // on the pane's state.
          paneView.GraphicsPaneViewModel.AddOnPaneCreatedAction(() => {

          paneView.ResizeTriad();
          //Save graphic as an image and display it on the chart so that it doesnt conflict across views.
          System.Drawing.Image image = paneView.GraphicsPane.CaptureGraphicsToImage(3);
          var dwg = new System.Drawing.Bitmap(image.Width, image.Height);
          using (var graphics = System.Drawing.Graphics.FromImage(dwg)) {
            graphics.DrawImage(image, 0, 0);
          }

          var img = new System.Windows.Controls.Image();
          img.Source = BitmapToImageSource(dwg);
          image.Dispose();
          dwg.Dispose();

          var parent = (Panel) paneView.Parent;
          var children = parent.Children;
          var index = children.IndexOf(paneView);
          // The image takes the pane's exact index, so panel order and layout are kept.
          children.RemoveAt(index);
          children.Insert(index, img);

          //Copy the row and column over since the grid position doesnt persist like width and height do.
          Grid.SetRow(img, Grid.GetRow(paneView));
          Grid.SetColumn(img, Grid.GetColumn(paneView));
        });
      }
        // This clear runs right after the actions are queued, not after they have run.
        _graphicsToReplaceWithImages.Clear();
      });
      Dispatcher.Wait();
    }

    private static BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
    {
      using (MemoryStream memory = new MemoryStream()) {
        bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
        memory.Position = 0;
        BitmapImage bitmapimage = new BitmapImage();
        bitmapimage.BeginInit();
        bitmapimage.StreamSource = memory;
        // OnLoad reads the whole image at EndInit. This is required because the stream is disposed
        // when the method returns.
        bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapimage.EndInit();

        return bitmapimage;
      }
    }
  }
}
