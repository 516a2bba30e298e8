// Stand-in for Telerik UI for WPF ChartView (RadCartesianChart, series, axes, behaviours): compile-only
// replacement holding the members the chart views call; it draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Charting
{
    public struct RadRect
    {
        public double X, Y, Width, Height;

        public RadRect(double x, double y, double width, double height)
        {
            X = x; Y = y; Width = width; Height = height;
        }

        public Point Center => new Point(X + Width / 2, Y + Height / 2);

        public bool Contains(double x, double y) => x >= X && x <= X + Width && y >= Y && y <= Y + Height;
    }

    public abstract class DataPoint
    {
        public bool IsSelected { get; set; }
        /// <summary>
        /// Nothing lays points out here, so the slot keeps whatever code sets and is otherwise all
        /// zero; in Telerik the chart computes it during layout.
        /// </summary>
        public RadRect LayoutSlot { get; set; }
        public object DataItem { get; set; }
    }

    public class CategoricalDataPoint : DataPoint
    {
        public object Category { get; set; }
        public double? Value { get; set; }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public abstract class ChartSeries : Control
    {
    }

    public abstract class CategoricalSeries : ChartSeries
    {
        public ObservableCollection<CategoricalDataPoint> DataPoints { get; } = new ObservableCollection<CategoricalDataPoint>();
    }

    public class LineSeries : CategoricalSeries
    {
    }

    public abstract class Axis : Control
    {
        public object Title { get; set; }
        public Style LabelStyle { get; set; }
    }

    public class CategoricalAxis : Axis
    {
    }

    public class LinearAxis : Axis
    {
    }

    public class CartesianChartGrid : Control
    {
        public GridLineVisibility MajorLinesVisibility { get; set; }
        public Style MajorXLineStyle { get; set; }
        public Style MajorYLineStyle { get; set; }
    }

    [Flags]
    public enum GridLineVisibility
    {
        None = 0,
        X = 1,
        Y = 2,
        XY = 3
    }

    public abstract class ChartAnnotation : Control
    {
    }

    public class CartesianGridLineAnnotation : ChartAnnotation
    {
        public Axis Axis { get; set; }
        public object Value { get; set; }
    }

    public abstract class ChartBehavior : DependencyObject
    {
        public RadChartBase Chart { get; internal set; }
    }

    public class ChartBehaviorCollection : Collection<ChartBehavior>
    {
        private readonly RadChartBase _owner;

        internal ChartBehaviorCollection(RadChartBase owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, ChartBehavior item)
        {
            item.Chart = _owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Chart = null;
            base.RemoveItem(index);
        }
    }

    public class ChartSelectionChangedEventArgs : EventArgs
    {
        public ChartSelectionChangedEventArgs(IList<DataPoint> addedPoints, IList<DataPoint> removedPoints)
        {
            AddedPoints = addedPoints;
            RemovedPoints = removedPoints;
        }

        public IList<DataPoint> AddedPoints { get; }
        public IList<DataPoint> RemovedPoints { get; }
    }

    public class ChartSelectionBehavior : ChartBehavior
    {
        /// <summary>
        /// This stub never raises the event, because nothing here handles clicks on points; Telerik
        /// raises it when the user selects or deselects data points.
        /// </summary>
        public event EventHandler<ChartSelectionChangedEventArgs> SelectionChanged;
    }

    public enum ChartPanZoomMode
    {
        None,
        Horizontal,
        Vertical,
        Both
    }

    public enum ChartDragMode
    {
        Zoom,
        Pan,
        None
    }

    public enum ChartMouseWheelMode
    {
        None,
        Zoom,
        Pan,
        PanAndZoom
    }

    public class ChartKeyCombination
    {
        public Collection<Key> Keys { get; } = new Collection<Key>();
        public Collection<MouseButton> MouseButtons { get; } = new Collection<MouseButton>();
    }

    public class ChartPanAndZoomBehavior : ChartBehavior
    {
        public ChartPanZoomMode PanMode { get; set; }
        public ChartPanZoomMode ZoomMode { get; set; }
        public ChartDragMode DragMode { get; set; }
        public ChartMouseWheelMode MouseWheelMode { get; set; }
        public double DragToZoomThreshold { get; set; }
        public Collection<ChartKeyCombination> DragToZoomKeyCombinations { get; } = new Collection<ChartKeyCombination>();
        public Collection<ChartKeyCombination> DragToPanKeyCombinations { get; } = new Collection<ChartKeyCombination>();
    }
}

namespace Telerik.Windows.Controls
{
    public abstract class RadChartBase : Control
    {
        protected RadChartBase()
        {
            Behaviors = new ChartBehaviorCollection(this);
        }

        public ChartBehaviorCollection Behaviors { get; }
        /// <summary>
        /// Zoom, PanOffset and PlotAreaClip are plain stored values here that change nothing on
        /// screen; in Telerik, zoom and pan are dependency properties that re-lay the plot, and
        /// layout computes the clip.
        /// </summary>
        public Size Zoom { get; set; } = new Size(1, 1);
        public Point PanOffset { get; set; }
        public RadRect PlotAreaClip { get; set; }
    }

    public class RadCartesianChart : RadChartBase
    {
        public CartesianChartGrid Grid { get; set; }
        public Axis HorizontalAxis { get; set; }
        public Axis VerticalAxis { get; set; }
        public ObservableCollection<CategoricalSeries> Series { get; } = new ObservableCollection<CategoricalSeries>();
        public ObservableCollection<ChartAnnotation> Annotations { get; } = new ObservableCollection<ChartAnnotation>();
        /// <summary>
        /// The zoom range values are only stored here; in Telerik, setting them changes the visible
        /// range of the plot.
        /// </summary>
        public double HorizontalZoomRangeStart { get; set; }
        public double VerticalZoomRangeEnd { get; set; } = 1;
    }

    public class RadPieChart : RadChartBase
    {
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
    }

    public class RadPolarChart : RadChartBase
    {
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
    }
}
