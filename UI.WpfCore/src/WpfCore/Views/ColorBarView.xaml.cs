/*
 * Builds a vertical color legend from a colorizer view model. A gradient-filled border sits behind
 * a grid whose star-height rows follow the value gaps between consecutive display stops, with a
 * thin separator and a text label for each tick. Setting the view model or the name unregisters
 * from the old view model's refresh list, registers with the new one and rebuilds; later rebuilds
 * come through ProcessorRefresh. Every rebuild is queued on the dispatcher and starts from an
 * empty grid. When the control is too short for all labels, the size handler raises a shrink level
 * and rebuilds with some labels left out, lowering it again as space returns.
 */
#region Imports
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GARSALIA.Core;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Data;
using UI.Localization;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
#endregion
namespace UI.WpfCore.Views
{
  public partial class ColorBarView : UserControl, IRefreshable
  {
    /// <summary>
    /// The view model this control is currently registered with, kept so the next SetupRefreshes
    /// can remove that registration before adding a new one.
    /// </summary>
    private BusinessLogic.Bindables.ColorizerBindable _lastViewModel;
    /// <summary>
    /// Compact property-panel styling: smaller labels, no padding columns, a 23-pixel bar and theme
    /// brushes. The callback does not read the new value, so any change applies this styling;
    /// CreateTick also checks the flag and then adds only rows, with no separators or labels.
    /// </summary>
    public static readonly DependencyProperty InPropertyPanelProperty =
      DependencyProperty.Register(nameof(InPropertyPanel), typeof(bool), typeof(ColorBarView),
                                  new PropertyMetadata(false, (o, args) =>
                                  {
                                    if (!(o is ColorBarView colorbar))
                                      return;
                                    colorbar.LabelFontSize = 6;
                                    colorbar.highlight.Margin = new Thickness(0);
                                    colorbar.Bar.Width = new GridLength(23);
                                    colorbar.Pad1.Width = new GridLength(0);
                                    colorbar.Pad2.Width = new GridLength(0);
                                    colorbar.Pad3.Width = new GridLength(0);
                                    colorbar.highlight.SetResourceReference(BorderBrushProperty, "ControlHighlightGradientBrush");
                                    colorbar.SetResourceReference(ForegroundProperty,"ControlBorderBrush");
                                    colorbar.SetResourceReference(BorderBrushProperty, "ControlBorderBrush");

                                  }));

    /// <summary>
    /// This property and ColorBarName both route through PropertyChangedCallback, so a change to
    /// either re-registers for refreshes and rebuilds the bar.
    /// </summary>
    public static readonly DependencyProperty ColorizerBindableProperty =
      DependencyProperty.Register(nameof(ColorizerBindable), typeof(IColorizerBindable), typeof(ColorBarView),
                                  new PropertyMetadata(default(IColorizerBindable), PropertyChangedCallback));

    /// <summary>
    /// Forces a black foreground and border; the tick, label and border bindings read Foreground
    /// and BorderBrush from the element named ColorBar.
    /// </summary>
    public static readonly DependencyProperty InDrawingProperty =
      DependencyProperty.Register(nameof(InDrawing), typeof(bool), typeof(ColorBarView),
                                  new PropertyMetadata(false, (o, args) =>
                                  {
                                    if (!(o is ColorBarView colorbar))
                                      return;
                                    colorbar.Foreground = new SolidColorBrush(Colors.Black);
                                    colorbar.BorderBrush = colorbar.Foreground;
                                  }));

    public static readonly DependencyProperty ColorBarNameProperty =
      DependencyProperty.Register("ColorBarName", typeof (ITextValue), typeof (ColorBarView),
        new PropertyMetadata(default(ITextValue), PropertyChangedCallback));

    /// <summary>
    /// Sets the label font size and margins in CreateTick and is the per-label height estimate in
    /// Highlight_OnSizeChanged; changing it does not rebuild by itself.
    /// </summary>
    public double LabelFontSize { get; set; } = 14;

    /// <summary>
    /// Zero shows every label. Above zero, a rebuild with considerSizeWhenLabeling labels a stop
    /// and then leaves later stops unlabeled until (index + 1) is a multiple of 2 × _levelsShrunk:
    /// a level of 1 labels stops 0, 2, 4…, and a level of 2 labels stops 0, 4….
    /// </summary>
    private int _levelsShrunk;

    public ColorBarView()
    {
      InitializeComponent();
      // The queued build returns early while no view model is set; setting ColorizerBindable later
      // triggers a fresh build.
      SetContent();
    }

    private void SetContent(bool considerSizeWhenLabeling = false)
    {
      // The build is queued rather than run inline, and the view model is read when the action
      // runs, so it uses the value current at that moment.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        var viewModel = vm;
        // vm is also null when ColorizerBindable is some other IColorizerBindable than the
        // concrete ColorizerBindable class; the previous content is then left as it was.
        if (viewModel is null)
          return;
        // Rows and children are rebuilt from scratch on every call, so the row indexes below count
        // from zero.
        ColorBoxes.Children.Clear();
        ColorBoxes.RowDefinitions.Clear();
        var displayStopList = viewModel.ReverseDisplayStopList;
        var span = viewModel.ValueSpan;
        var zeroTick = vm.ZeroTick;
        // Row 0 is a fixed 10-pixel header so the first label, pulled up by its negative top
        // margin, is not clipped. Tick n therefore lives in row n + 1, and the border starts at
        // row 1.
        ColorBoxes.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Pixel)});
        var border = new Border();
        var borderBinding = new System.Windows.Data.Binding
        {
          ElementName = "ColorBar",
          Path = new PropertyPath("BorderBrush")
        };
        border.SetBinding(Border.BorderBrushProperty, borderBinding);
        border.BorderThickness = new Thickness(1);
        // Fallback when there is nothing valid to draw: no stops, stops out of order, or a span of
        // zero within 1e-14, which would otherwise divide by zero below. It draws two equal rows
        // and a final zero-height row, all labeled with the zero-tick text, on the invalid brush
        // with a rotated message.
        if (displayStopList is null || !viewModel.AreStopsInOrder || span.IsZeroWithinTolerance(1e-14))
        {
          CreateTick(0, 50, zeroTick.BindableText);
          CreateTick(1, 50, zeroTick.BindableText);
          CreateTick(2, 0, zeroTick.BindableText, true);
          border.SetResourceReference(BackgroundProperty, "InvalidColorBarBackgroundBrush");
          ColorBoxes.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
          var text = new TextBlock
          {
            Text = Strings.Invalid,
            FontWeight = FontWeights.Bold,
            Foreground = Brushes.White,
            LayoutTransform = new RotateTransform {Angle = 90},
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
          };
          ColorBoxes.Children.Add(text);
          Grid.SetRow(text, 0);
          // Spans every row added so far, so the message centers on the whole bar.
          Grid.SetRowSpan(text, ColorBoxes.RowDefinitions.Count);
          Grid.SetColumn(text, 1);
        }
        else
        {
          // Index of the last stop. Each earlier stop opens an interval to the next stop; the last
          // stop gets only a closing tick.
          double end = displayStopList.Count - 1;
          int i = 0;
          // False while labels are being skipped; it only becomes false when
          // considerSizeWhenLabeling is true.
          var updateText = true;
          var gs = new GradientStopCollection();
          // When any stop is ignored, the finite intervals share 85% of the height, and each
          // interval touching an ignored end gets a fixed 0.15.
          var hasIgnore = displayStopList.Any(displayStop => displayStop.Stop.IgnoreStop);
          var pcent = 1.0 - (hasIgnore ? 0.15 : 0.0);
          double position = 0;
          for (var index = 0; index < displayStopList.Count; index++)
          {
            var displayStop = displayStopList[index];
            var stop1 = new GradientStop { Color = (Color)displayStop.BelowColor, Offset = position };
            gs.Add(stop1);
            // An ignored Minus stop gets the infinity label with a plus sign and an ignored Plus
            // stop the one with a minus sign; other stops show their value text.
            var isMinus = displayStop.Stop.StopType == ColorizerStopType.Minus && displayStop.Stop.IgnoreStop;
            var isPlus  = displayStop.Stop.StopType == ColorizerStopType.Plus  && displayStop.Stop.IgnoreStop;
            string label;
            if (isMinus)
              label = $"+{'\u221E'}";
            else if (isPlus)
              label = $"-{'\u221E'}";
            else
              label = displayStop.Value.BindableText;
            
            if (index < end)
            {
              var nextDisplayStop = displayStopList[index + 1];
              var isNextPlus  = nextDisplayStop.Stop.StopType == ColorizerStopType.Plus  && nextDisplayStop.Stop.IgnoreStop;
              // Star height of this interval. An ignored Minus followed by an ignored Plus fills
              // the bar (1.0); one ignored end gives 0.15; otherwise it is the value gap as a
              // fraction of the span, e.g. stops 10 and 4 with a span of 20 and no ignored stops
              // give 0.3.
              var val = isMinus && isNextPlus ? 1.0
                      : isMinus || isNextPlus ? 0.15 
                      : (pcent * (displayStop.BuildingValue - nextDisplayStop.BuildingValue) / span);
              // Running gradient offset: the interval is painted from this stop's BelowColor at
              // its start offset to the next stop's AboveColor at its end offset.
              position += val;
              // An interval that crosses zero is split into two rows so a zero tick sits at the
              // exact point: values 5 and -15 with val 1.0 give pos = 5/20 = 0.25 and pos2 = 0.75.
              if (!displayStop.Stop.IgnoreStop && !nextDisplayStop.Stop.IgnoreStop && displayStop.BuildingValue > 0 && nextDisplayStop.BuildingValue < 0)
              {
                var pos = val * displayStop.BuildingValue / (displayStop.BuildingValue - nextDisplayStop.BuildingValue);
                var pos2 = val - pos;
                CreateTick(i++, pos, label);
                CreateTick(i++, pos2, zeroTick.BindableText, zero: true);
              }
              else
              {
                if (!updateText)
                {
                  // Skipped label: the row is still added and i advanced, so later rows keep their
                  // heights and positions, just without a tick or text.
                  ColorBoxes.RowDefinitions.Add(new RowDefinition { Height = new GridLength(val, GridUnitType.Star) });
                  i++;
                  if ((index + 1) % (_levelsShrunk * 2) == 0)
                    updateText = true;
                }
                else
                {
                  CreateTick(i++, val, label);
                  // Skipping starts after a labeled tick. The skipping test divides by 2 ×
                  // _levelsShrunk, so callers pass true only when it is above zero, as
                  // Highlight_OnSizeChanged does.
                  if (considerSizeWhenLabeling)
                    updateText = false;
                }
              }

              var stop2 = new GradientStop { Color = (Color)nextDisplayStop.AboveColor, Offset = position };
              gs.Add(stop2);
            }
            else
              CreateTick(i++, 0, label, true);

          }

          // Vertical gradient from top center to bottom center, matching the top-to-bottom order
          // of the rows.
          var stop = new LinearGradientBrush
          {
            GradientStops = gs, StartPoint = new Point(0.5, 0), EndPoint = new Point(0.5, 1)
          };
          border.Background = stop;
        }

        ColorBoxes.Children.Add(border);
        Grid.SetRow(border, 1);
        // The border spans one row per stop, or two rows when the list is missing or empty.
        if (displayStopList is null || displayStopList.Count == 0)
          Grid.SetRowSpan(border, 2);
        else
          Grid.SetRowSpan(border, displayStopList.Count);
        Grid.SetColumn(border, 1);
        // A negative Z-index keeps the separators and labels drawn above the gradient.
        Panel.SetZIndex(border, -1);
        // Optional caption in an auto-height row after all tick rows, spanning every column. It is
        // bound one way to the name's BindableText, so text changes show without a rebuild.
        if (ColorBarName != null)
        {
          ColorBoxes.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
          var text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
          var textBinding = new System.Windows.Data.Binding("BindableText")
          {
            Source = ColorBarName,
            Mode = System.Windows.Data.BindingMode.OneWay
          };
          text.SetBinding(TextBlock.TextProperty, textBinding);
          var foregroundBinding = new System.Windows.Data.Binding
          {
            ElementName = "ColorBar",
            Path = new PropertyPath("Foreground")
          };
          text.SetBinding(TextBlock.ForegroundProperty, foregroundBinding);
          ColorBoxes.Children.Add(text);
          Grid.SetRow(text, ColorBoxes.RowDefinitions.Count - 1);
          Grid.SetColumn(text, 0);
          Grid.SetColumnSpan(text, ColorBoxes.ColumnDefinitions.Count);
        }
      }));
    }

    /// <summary>
    /// Adds the star row for a tick (grid row index + 1) with relative height boxheight. Unless in
    /// the property panel, it also adds a 1-pixel top separator across columns 1–2 and a label in
    /// column 3. Non-zero separators and zero-tick labels are drawn at 35% opacity.
    /// </summary>
    private void CreateTick(int index, double boxheight, string displayValue, bool last = false, bool zero = false)
    {
      ColorBoxes.RowDefinitions.Add(new RowDefinition { Height = new GridLength(boxheight, GridUnitType.Star) });
      if (InPropertyPanel)
        return;
      var separator = new Border();
      // Separators after the first are pulled up one pixel.
      if (index > 0)
        separator.Margin = new Thickness(0, -1, 2, 0);
      else
        separator.Margin = new Thickness(0, 0, 2, 0);
      var tickBinding = new System.Windows.Data.Binding
      {
        ElementName = "ColorBar",
        Path = new PropertyPath("BorderBrush")
      };
      if (zero)
        separator.SetBinding(Border.BorderBrushProperty, tickBinding);
      else
      {
        separator.SetBinding(Border.BorderBrushProperty, tickBinding);
        separator.Opacity = .35;
      }
      separator.BorderThickness = new Thickness(0, 1, 0, 0);
      separator.Height = 1;
      separator.VerticalAlignment = VerticalAlignment.Top;
      separator.HorizontalAlignment = HorizontalAlignment.Stretch;
      ColorBoxes.Children.Add(separator);
      Grid.SetRow(separator, index + 1);
      Grid.SetColumn(separator, 1);
      Grid.SetColumnSpan(separator, 2);
      var textBinding = new System.Windows.Data.Binding
      {
        ElementName = "ColorBar",
        Path = new PropertyPath("Foreground")
      };
      // The label starts 10 pixels above its row so it centers on the separator line; the last
      // label shifts up by its font size instead and gets a -10 bottom margin. Spanning 10 rows
      // lets the text overflow short rows. The font is loaded from the UI.WpfCore pack resource.
      var label = new TextBlock
      {
        FontFamily = new FontFamily(new System.Uri("pack://application:,,,/UI.WpfCore;component/"), "./Fonts/#Myriad CAD"),
        FontWeight = FontWeights.Normal,
        FontSize = LabelFontSize,
        Margin = new Thickness(5, last ? -LabelFontSize : -10, 0, last ? -10 : 0),
        Text = displayValue,
        VerticalAlignment = VerticalAlignment.Top,
        HorizontalAlignment = HorizontalAlignment.Left
      };
      label.SetBinding(TextBlock.ForegroundProperty, textBinding);
      if (zero)
        label.Opacity = .35;
      ColorBoxes.Children.Add(label);
      Grid.SetRow(label, index + 1);
      Grid.SetColumn(label, 3);
      Grid.SetRowSpan(label, 10);
    }

    public IColorizerBindable ColorizerBindable
    {
      get => (IColorizerBindable)GetValue(ColorizerBindableProperty);
      set => SetValue(ColorizerBindableProperty, value);
    }

    public bool InPropertyPanel
    {
      get => (bool)GetValue(InPropertyPanelProperty);
      set => SetValue(InPropertyPanelProperty, value);
    }

    public bool InDrawing
    {
      get => (bool)GetValue(InDrawingProperty);
      set => SetValue(InDrawingProperty, value);
    }

    /// <summary>
    /// Shared by ColorizerBindable and ColorBarName; objects that are not a ColorBarView are
    /// ignored.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (!(d is ColorBarView view))
        return;

      view.SetupRefreshes();
    }

    BusinessLogic.Bindables.ColorizerBindable vm => ColorizerBindable as BusinessLogic.Bindables.ColorizerBindable;

    public ITextValue ColorBarName
    {
      get => (ITextValue) GetValue(ColorBarNameProperty);
      set => SetValue(ColorBarNameProperty, value);
    }

    /// <summary>
    /// Order matters: unregister the previous view model, register the current one, rebuild, and
    /// only then remember it, so the next call removes exactly this registration. A name change
    /// re-registers the same view model.
    /// </summary>
    private void SetupRefreshes()
    {
      _lastViewModel?.RemoveRefresh(this);
      vm?.AddRefresh(this);
      SetContent();
      _lastViewModel = vm;
    }

    /// <summary>
    /// IRefreshable entry point. It rebuilds with every label shown, leaving _levelsShrunk
    /// unchanged until the next size change.
    /// </summary>
    public void ProcessorRefresh() => SetContent();

    private void Highlight_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Each labeled tick adds a separator and a label beside the single border, so this roughly
      // counts the visible labels. In the property panel it is 0, and nothing shrinks.
      var levels = (ColorBoxes.Children.Count - 1) / 2;
      // Shrink: raise the level until levels / (2 × level), using integer division, labels fit.
      // For example, 20 labels at size 14 with a height of 100: level 1 needs 140 and level 2
      // needs 70, so it stops at 2.
      if (levels * LabelFontSize > ActualHeight)
      {
        _levelsShrunk++;
        while (ActualHeight < (levels / (_levelsShrunk * 2)) * LabelFontSize)
        {
          _levelsShrunk++;
        }
        SetContent(true);
      }               
                      
      // Expand: when the labels would fit twice over, lower the level, then keep lowering it while
      // the height exceeds levels × a growing factor × 2 × font size. Reaching zero rebuilds with
      // every label.
      if (_levelsShrunk > 0 && levels * LabelFontSize * 2 < ActualHeight)
      {
        _levelsShrunk--;
        int imexpandable = 2;
        while (_levelsShrunk > 0 && ActualHeight > levels * imexpandable * 2 * LabelFontSize)
        {
          imexpandable++;
          _levelsShrunk--;
        }

        if (_levelsShrunk == 0)
        {
          SetContent();
          return;
        }

        SetContent(true);
      }
    }
  }
}
