/*
 * Adds two attached behaviours to Telerik charts. Setting IsDragToSelectEnabled on a
 * RadCartesianChart wires mouse handlers. A left press inside the plot area records a start point,
 * captures the mouse and adds a rectangle element, built from SelectionRectangleStyle, to the
 * chart's "adornerContainer" canvas. Each move clamps the end point to the plot area, resizes the
 * rectangle and reselects the categorical data points whose layout centres fall inside it, and the
 * release removes the rectangle and makes a final selection pass. SelectedItems on a
 * ChartSelectionBehavior keeps a notifying collection and the chart's selected points in step both
 * ways, using a static table from weakly held collections to their behaviours and the static
 * isSyncingSelection flag so neither direction echoes into the other.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UI.BusinessLogic.Bindables.Components;

using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace UI.WpfCore.Behaviors
{
    public static class GarsaliaChartUtilities
    {
        /// <summary>
        /// The change callback adds or removes the mouse handlers, so only a change of this value
        /// has an effect; the default false leaves a chart without handlers.
        /// </summary>
        public static readonly DependencyProperty IsDragToSelectEnabledProperty
            = DependencyProperty.RegisterAttached("IsDragToSelectEnabled", typeof(bool), typeof(GarsaliaChartUtilities),
                                                  new PropertyMetadata(false, IsDragToSelectEnabledChanged));

        public static bool GetIsDragToSelectEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDragToSelectEnabledProperty);
        }

        public static void SetIsDragToSelectEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragToSelectEnabledProperty, value);
        }

        /// <summary>
        /// BuildSelectionRectangle creates an instance of this style's TargetType, so it must name
        /// a FrameworkElement type with a parameterless constructor and be set before a drag
        /// starts.
        /// </summary>
        public static readonly DependencyProperty SelectionRectangleStyleProperty
            = DependencyProperty.RegisterAttached("SelectionRectangleStyle", typeof(Style),
                                                  typeof(GarsaliaChartUtilities), new PropertyMetadata());

        public static Style GetSelectionRectangleStyle(DependencyObject obj)
        {
            return (Style)obj.GetValue(SelectionRectangleStyleProperty);
        }

        public static void SetSelectionRectangleStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(SelectionRectangleStyleProperty, value);
        }

        /// <summary>
        /// Drag start point in chart coordinates, as returned by e.GetPosition(chart), stored per
        /// chart.
        /// </summary>
        private static readonly DependencyProperty FromPositionProperty
            = DependencyProperty.RegisterAttached("FromPosition", typeof(Point), typeof(GarsaliaChartUtilities), new PropertyMetadata());

        private static Point GetFromPosition(DependencyObject obj)
        {
            return (Point)obj.GetValue(FromPositionProperty);
        }

        private static void SetFromPosition(DependencyObject obj, Point value)
        {
            obj.SetValue(FromPositionProperty, value);
        }

        /// <summary>
        /// Current drag end point; it starts equal to the start point and is clamped into the plot
        /// area on every move.
        /// </summary>
        private static readonly DependencyProperty ToPositionProperty
            = DependencyProperty.RegisterAttached("ToPosition", typeof(Point), typeof(GarsaliaChartUtilities), new PropertyMetadata());

        private static Point GetToPosition(DependencyObject obj)
        {
            return (Point)obj.GetValue(ToPositionProperty);
        }

        private static void SetToPosition(DependencyObject obj, Point value)
        {
            obj.SetValue(ToPositionProperty, value);
        }

        /// <summary>
        /// True only between a press that lands inside the plot area and the next release;
        /// MouseMove does nothing while it is false, so a press outside the plot area draws no
        /// rectangle.
        /// </summary>
        private static readonly DependencyProperty IsSelectionRectangleShownProperty
            = DependencyProperty.RegisterAttached("IsSelectionRectangleShown",
                                                  typeof(bool), typeof(GarsaliaChartUtilities), new PropertyMetadata(false));

        private static bool GetIsSelectionRectangleShown(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectionRectangleShownProperty);
        }

        private static void SetIsSelectionRectangleShown(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectionRectangleShownProperty, value);
        }

        /// <summary>
        /// Written into the rectangle's Tag so later lookups can find it among the chart's
        /// descendants by comparing Tag with Equals.
        /// </summary>
        private const string SelectionRectangleTag = "SelectionRectangleTag";

        /// <summary>
        /// A function that gets called when IsDragToSelectEnabled changes.
        /// </summary>
        private static void IsDragToSelectEnabledChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            // Only cartesian charts get handlers; on any other target the value is stored but does
            // nothing.
            if (!(target is RadCartesianChart chart))
                return;

            // The callback runs only on a real change, so exactly one of the two branches runs:
            // true to false unhooks, false to true hooks.
            if ((bool)args.OldValue)
            {
                chart.MouseLeftButtonDown -= chart_MouseLeftButtonDown;
                chart.MouseLeftButtonUp -= chart_MouseLeftButtonUp;
                chart.MouseMove -= chart_MouseMove;
            }

            if ((bool)args.NewValue)
            {
                chart.MouseLeftButtonDown += chart_MouseLeftButtonDown;
                chart.MouseLeftButtonUp += chart_MouseLeftButtonUp;
                chart.MouseMove += chart_MouseMove;
            }
        }


        /// <summary>
        /// One static flag shared by every chart, not per-chart state; the release handler uses it
        /// to decide whether to finish a drag.
        /// </summary>
        static bool inDrag = false;

        /// <summary>
        /// A function wired to the chart's MouseLeftButtonDown event to initiate a drag selection
        /// </summary>
        private static void chart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With any modifier key held, or with Space down, the press is left alone and no drag
            // begins.
            if (Keyboard.Modifiers != ModifierKeys.None || Keyboard.IsKeyDown(Key.Space))
                return;

            // Set before the plot-area test, so a release after a press outside the plot area
            // still runs the release handler, including its selection pass with a zero-size area.
            inDrag = true;

            RadCartesianChart chart = (RadCartesianChart)sender;
            Point from = e.GetPosition(chart);
            SetFromPosition(chart, from);
            // Both ends start at the press point, which gives a zero-size rectangle until the
            // first move.
            SetToPosition(chart, from);

            // PlotAreaClip is tested in offset coordinates, so the press point first gets the zoom
            // scroll offset added.
            Point plotAreaClipPoint = ConvertWindowToPlotAreaClip(from, chart);

            if (!chart.PlotAreaClip.Contains(plotAreaClipPoint.X, plotAreaClipPoint.Y))
            {
                return;
            }

            // Capture keeps MouseMove and MouseLeftButtonUp arriving at the chart while the
            // pointer is outside it.
            chart.CaptureMouse();

            // First throws if the chart's template has no Canvas named adornerContainer, so the
            // chart template must provide one.
            Canvas adornerContainer = chart.ChildrenOfType<Canvas>().First((c) => c.Name == "adornerContainer");
            FrameworkElement selectionElement = BuildSelectionRectangle(GetSelectionRectangleStyle(chart));
            adornerContainer.Children.Add(selectionElement);

            // Must come after the element is added, because the update finds the tagged element
            // with First.
            UpdateSelectionRectanglePositionAndSize(chart);

            // Set last; from here on MouseMove updates the rectangle and the selection.
            SetIsSelectionRectangleShown(chart, true);
        }

        /// <summary>
        /// A function wired to the chart's MouseLeftButtonUp event to end a drag selection
        /// </summary>
        private static void chart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!inDrag)
                return;
            inDrag = false;

            RadCartesianChart chart = (RadCartesianChart)sender;
            chart.ReleaseMouseCapture();

            Canvas adornerContainer = chart.ChildrenOfType<Canvas>().First((c) => c.Name == "adornerContainer");
            // FirstOrDefault because no rectangle exists when the press fell outside the plot
            // area.
            FrameworkElement selectionElement = chart.ChildrenOfType<FrameworkElement>().FirstOrDefault((r) => Equals(r.Tag, SelectionRectangleTag));

            if (selectionElement != null)
            {
                adornerContainer.Children.Remove(selectionElement);
            }

            // Final pass with the last clamped end point; after a click without movement the area
            // has zero size, so the nearest-point fallback runs.
            UpdateDataPointsInSelectionRectangle(chart);

            SetIsSelectionRectangleShown(chart, false);
        }

        /// <summary>
        /// A function wired to the chart's MouseMove event to facilitate a drag selection
        /// </summary>
        private static void chart_MouseMove(object sender, MouseEventArgs e)
        {
            RadCartesianChart chart = (RadCartesianChart)sender;

            if (!GetIsSelectionRectangleShown(chart))
            {
                return;
            }

            RadRect plotAreaClip = chart.PlotAreaClip;

            // The plot area's top-left corner converted to window coordinates; to_X and to_Y add
            // the full clip width and height to it.
            Point plotAreaClipStart = ConvertPlotAreaClipToWindow(new Point(plotAreaClip.X, plotAreaClip.Y), chart);
            double to_X = plotAreaClipStart.X + plotAreaClip.Width;
            double to_Y = plotAreaClipStart.Y + plotAreaClip.Height;

            Point windowToPoint = e.GetPosition(chart);

            // Clamps the pointer into the plot area: with the area starting at window X 40 and 300
            // wide, X 10 becomes 40 and X 500 becomes 340.
            windowToPoint.X = System.Math.Max(plotAreaClipStart.X, windowToPoint.X);
            windowToPoint.X = System.Math.Min(windowToPoint.X, to_X);

            windowToPoint.Y = System.Math.Max(plotAreaClipStart.Y, windowToPoint.Y);
            windowToPoint.Y = System.Math.Min(windowToPoint.Y, to_Y);

            SetToPosition(chart, windowToPoint);

            UpdateSelectionRectanglePositionAndSize(chart);
            // The selection is recomputed on every move, so points highlight live while dragging.
            UpdateDataPointsInSelectionRectangle(chart);
        }

        /// <summary>
        /// A function that updates the position and size of the selected rectangle.
        /// </summary>
        private static void UpdateSelectionRectanglePositionAndSize(RadCartesianChart chart)
        {
            Point from = GetFromPosition(chart);
            Point to = GetToPosition(chart);
            // Rect built from two points normalizes, so dragging up or left still gives a
            // non-negative width and height, with X and Y the smaller coordinates.
            Rect selectionArea = new Rect(from, to);
            // First requires the tagged rectangle to be present; both callers only run after it
            // has been added.
            FrameworkElement selectionElement = chart.ChildrenOfType<FrameworkElement>().First((r) => Equals(r.Tag, SelectionRectangleTag));
            Canvas.SetLeft(selectionElement, selectionArea.X);
            Canvas.SetTop(selectionElement, selectionArea.Y);
            selectionElement.Width = selectionArea.Width;
            selectionElement.Height = selectionArea.Height;
        }

        /// <summary>
        /// A function that updates the points that are inside the selected rectangle.
        /// </summary>
        private static void UpdateDataPointsInSelectionRectangle(RadCartesianChart chart)
        {
            // Both corners are moved into the offset coordinates used by each point's LayoutSlot
            // before testing containment.
            Point plotAreaClipPoint_from = ConvertWindowToPlotAreaClip(GetFromPosition(chart), chart);
            Point plotAreaClipPoint_to = ConvertWindowToPlotAreaClip(GetToPosition(chart), chart);
            Rect selectionArea = new Rect(plotAreaClipPoint_from, plotAreaClipPoint_to);

            bool pointSelected = false;

            foreach (var series in chart.Series)
            {
                // Every series is cast to CategoricalSeries and each of its points to
                // CategoricalDataPoint, so other series types throw here.
                foreach (CategoricalDataPoint point in ((CategoricalSeries)series).DataPoints)
                {
                    // A point counts as inside when the centre of its layout slot is inside;
                    // Rect.Contains includes the edges.
                    point.IsSelected = selectionArea.Contains(point.LayoutSlot.Center.X, point.LayoutSlot.Center.Y);
                    if (point.IsSelected) pointSelected = true;
                }
            }

            // Fallback for when the rectangle caught nothing: select at most the point nearest the
            // dragged spot.
            if (!pointSelected)
            {
                // The user did not select a point, find the closest data point to the dragged spot and select it.
                if (selectionArea.Height == 0 || selectionArea.Width == 0)
                {
                    // The user selected one point, make the area slightly larger so it can contain any nearby points.
                    double marginHeight = 0;
                    // The margin is the slot size of the first point of the last series that has
                    // more than one point; if no series has two points it stays 0 and the area is
                    // not enlarged.
                    double marginWidth = 0;
                    foreach (var series in chart.Series)
                    {
                        if (((CategoricalSeries)series).DataPoints.Count > 1)
                        {
                            marginHeight = (((CategoricalSeries)series).DataPoints[0]).LayoutSlot.Height;
                            marginWidth = (((CategoricalSeries)series).DataPoints[0]).LayoutSlot.Width;
                        }
                    }

                    // Example: a slot 10 wide and 20 high gives margins 12 and 24, so the area
                    // shifts left 6 and up 12 and grows by 12 and 24, staying centred on the same
                    // spot.
                    marginWidth = 1.2 * marginWidth;
                    marginHeight = 1.2 * marginHeight;

                    selectionArea.X = selectionArea.X - marginWidth / 2;
                    selectionArea.Y = selectionArea.Y - marginHeight / 2;
                    selectionArea.Height = selectionArea.Height + marginHeight;
                    selectionArea.Width = selectionArea.Width + marginWidth;
                }

                // Find all of the points within the area
                List<CategoricalDataPoint> selectedPts = new List<CategoricalDataPoint>();
                // Second pass over the enlarged area, or the unchanged one if it already had size;
                // every point is reassigned and the selected ones collected.
                foreach (var series in chart.Series)
                {
                    foreach (CategoricalDataPoint point in ((CategoricalSeries)series).DataPoints)
                    {
                        point.IsSelected = selectionArea.Contains(point.LayoutSlot.Center.X, point.LayoutSlot.Center.Y);
                        if (point.IsSelected)
                            selectedPts.Add(point);
                    }
                }
                // Deselect all of the points except for the one closest to the center of the selected area.
                if (selectedPts.Count > 1)
                {
                    // The centre of the searched area, used as the reference point for the
                    // nearest-point choice.
                    double centerRectX = selectionArea.X + selectionArea.Width / 2;
                    double centerRectY = selectionArea.Y + selectionArea.Height / 2;
                    // The minimum is seeded with the first point's distance and then taken over
                    // all collected points; distances go to each slot's X and Y corner, not its
                    // centre.
                    double minDistance = DistanceBetweenTwoPts(centerRectX, selectedPts[0].LayoutSlot.X,
                        centerRectY, selectedPts[0].LayoutSlot.Y);
                    minDistance = Enumerable.Concat(selectedPts.Select((pt) => 
                        DistanceBetweenTwoPts(centerRectX, pt.LayoutSlot.X, centerRectY, pt.LayoutSlot.Y)),
                        new double[] { minDistance }).Min();
                    // Only points whose distance differs from the minimum are cleared, so several
                    // points at exactly the same distance all stay selected.
                    foreach (CategoricalDataPoint pt in selectedPts.Where((pt) => 
                        DistanceBetweenTwoPts(centerRectX, pt.LayoutSlot.X, centerRectY, pt.LayoutSlot.Y) != minDistance))
                    {
                        pt.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// A function to calculate the distance between two points in X and Y.
        /// </summary>
        /// <returns>The distance in double</returns>
        private static double DistanceBetweenTwoPts(double x1, double x2, double y1, double y2)
        {
            // Plain Euclidean distance; note the argument order is x1, x2, y1, y2.
            var distanceX = x2 - x1;
            var distanceY = y2 - y1;
            return System.Math.Sqrt(System.Math.Pow(distanceX, 2) + System.Math.Pow(distanceY, 2));
        }

        /// <summary>
        /// Adds the zoom scroll offset: horizontally HorizontalZoomRangeStart × clip width × zoom
        /// width, e.g. 0.25 × 400 × 2 = 200; vertically (1 − VerticalZoomRangeEnd) × clip height ×
        /// zoom height.
        /// </summary>
        private static Point ConvertWindowToPlotAreaClip(Point from, RadCartesianChart chart)
        {
            return new Point
            {
                X = from.X + chart.HorizontalZoomRangeStart * chart.PlotAreaClip.Width * chart.Zoom.Width,
                Y = from.Y + ((1 - chart.VerticalZoomRangeEnd) * chart.PlotAreaClip.Height * chart.Zoom.Height)
            };
        }

        /// <summary>
        /// Exact inverse of ConvertWindowToPlotAreaClip: the same offsets are subtracted.
        /// </summary>
        private static Point ConvertPlotAreaClipToWindow(Point from, RadCartesianChart chart)
        {
            return new Point
            {
                X = from.X - chart.HorizontalZoomRangeStart * chart.PlotAreaClip.Width * chart.Zoom.Width,
                Y = from.Y - ((1 - chart.VerticalZoomRangeEnd) * chart.PlotAreaClip.Height * chart.Zoom.Height)
            };
        }

        private static FrameworkElement BuildSelectionRectangle(Style style)
        {
            // Activator uses the type's parameterless constructor; the as cast yields null when
            // the type is not a FrameworkElement.
            FrameworkElement selectionElement = System.Activator.CreateInstance(style.TargetType) as FrameworkElement;
            // The tag is how every later lookup finds this element, so it is set before the
            // element is added.
            selectionElement.Tag = SelectionRectangleTag;
            selectionElement.Style = style;
            return selectionElement;
        }
        /// <summary>
        /// Attached to a ChartSelectionBehavior; the value must also implement IList, because
        /// selection changes from the chart are written back through an IList cast.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
           DependencyProperty.RegisterAttached("SelectedItems", typeof(INotifyCollectionChanged),
               typeof(GarsaliaChartUtilities), new PropertyMetadata(null, OnSelectedItemsChanged));

        public static INotifyCollectionChanged GetSelectedItems(DependencyObject obj)
        {
            return (INotifyCollectionChanged)obj.GetValue(SelectedItemsProperty);
        }

        /// <summary>
        /// Sets the collection which will be synchronized with the selected data points.
        /// </summary>
        public static void SetSelectedItems(DependencyObject obj, INotifyCollectionChanged value)
        {
            obj.SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Called when the SelectedItems property value changes.
        /// </summary>
        private static void OnSelectedItemsChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            // Direct cast: the property only works on a ChartSelectionBehavior and throws on any
            // other target.
            ChartSelectionBehavior behavior = (ChartSelectionBehavior)target;

            // If there was a collection associated with this behavior, remove the association.
            INotifyCollectionChanged oldCollection = args.OldValue as INotifyCollectionChanged;
            // Unhooking both event directions and dropping the table entry keeps the old
            // collection out of later syncs.
            if (oldCollection != null)
            {
                behavior.SelectionChanged -= Behavior_SelectionChanged;
                oldCollection.CollectionChanged -= SelectedItems_CollectionChanged;
                RemoveAssociation(oldCollection, behavior);
            }

            // If there is a new collection associated with this behavior, apply the association.
            INotifyCollectionChanged newCollection = args.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                behavior.SelectionChanged += Behavior_SelectionChanged;
                newCollection.CollectionChanged += SelectedItems_CollectionChanged;
                // Registers the behaviour under the collection so collection events reach every
                // chart bound to it.
                AddAssociation(newCollection, behavior);

                // Begin invoking the OnSelectedItemsChanged method after the layout has finished.
                behavior.Dispatcher.BeginInvoke(new Action(() => OnSelectedItemsChanged(newCollection, null, (IList)newCollection)));
            }
        }

        /// <summary>
        /// Reset carries no item lists, so every point on every associated chart is cleared under
        /// the sync flag, and then the whole collection is applied again as new items.
        /// </summary>
        private static void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                isSyncingSelection = true;
                foreach (var behavior in GetOrCreateSelectionBehaviors((INotifyCollectionChanged)sender))
                    foreach (ChartSeries series in GetSeries(behavior.Chart))
                        foreach (DataPoint point in GetDataPoints(series))
                            point.IsSelected = false;
                isSyncingSelection = false;
                OnSelectedItemsChanged((INotifyCollectionChanged)sender, null, sender as IList);
                return;
            }

            // For Add, Remove, Replace and Move the old items are deselected and the new ones
            // selected.
            OnSelectedItemsChanged((INotifyCollectionChanged)sender, args.OldItems, args.NewItems);
        }

        /// <summary>
        /// Called when the collection of the ItemsSelected property changes to update all associated chart's data points
        /// accordingly.
        /// Called on a collection changed event.
        /// </summary>
        private static void OnSelectedItemsChanged(INotifyCollectionChanged collection, IList oldItems, IList newItems)
        {
            // While true, Behavior_SelectionChanged ignores the IsSelected changes this sync
            // makes, so they are not written back into the collection.
            isSyncingSelection = true;

            foreach (var behavior in GetOrCreateSelectionBehaviors(collection))
            {
                SyncSelection(behavior, oldItems, newItems);
            }

            isSyncingSelection = false;
        }

        /// <summary>
        /// Static, so one flag guards all collections and charts at once.
        /// </summary>
        static bool isSyncingSelection = false;

        /// <summary>
        /// Called when the selection is changed on one or more chart's data points to update the associated 
        /// collection accordingly.
        /// </summary>
        private static void Behavior_SelectionChanged(object sender, ChartSelectionChangedEventArgs args)
        {
            if (isSyncingSelection)
                return;

            ChartSelectionBehavior behavior = (ChartSelectionBehavior) sender;
            // Cast to IList; a collection that only implements INotifyCollectionChanged throws
            // here.
            IList collection = (IList) GetSelectedItems(behavior);

            // Only data items that are ErrorItemWrapper are mirrored; the Contains checks keep the
            // collection free of duplicates.
            foreach (DataPoint point in args.RemovedPoints)
            {
                ErrorItemWrapper item = point.DataItem as ErrorItemWrapper;
                if (item != null && collection.Contains(item))
                    collection.Remove(item);
            }

            foreach (DataPoint item in args.AddedPoints)
            {
                ErrorItemWrapper point = item.DataItem as ErrorItemWrapper;
                if (point != null && !collection.Contains(point))
                    collection.Add(point);
            }
        }

        /// <summary>
        /// Adds or removes items to the selected data points of the behavior according to the
        /// changes in the given collection.
        /// </summary>
        private static void SyncSelection(ChartSelectionBehavior behavior, IList oldItems, IList newItems)
        {
            // Deselect runs before select, so an item present in both lists, such as a Replace
            // with the same item, ends up selected.
            if (oldItems != null)
            {
                SetItemsSelection(behavior, oldItems, false);
            }

            if (newItems != null)
            {
                SetItemsSelection(behavior, newItems, true);
            }
        }

        /// <summary>
        /// Selects or deselects the data points of the behavior according to the given collection.
        /// </summary>
        /// <param name="behavior">The behavior which selected data points will be changed.</param>
        /// <param name="items">The items to be selected or deselected</param>
        /// <param name="shouldSelect">True to select the corresponding data points, false to deselect them.</param>
        private static void SetItemsSelection(ChartSelectionBehavior behavior, IList items, bool shouldSelect)
        {
            foreach (object item in items)
            {
                // A point matches when its DataItem is the very same object as the collection item
                // (reference ==), so equal-valued copies do not match.
                foreach (DataPoint dataPoint in GetDataPointsForItem(item, behavior))
                {
                    dataPoint.IsSelected = shouldSelect;
                }
            }
        }

        /// <summary>
        /// Finds the data points for a item.
        /// </summary>
        private static IEnumerable<DataPoint> GetDataPointsForItem(object item, ChartSelectionBehavior behavior)
        {
            // Lazy iterator: series and points are walked only when the caller enumerates.
            foreach (ChartSeries series in GetSeries(behavior.Chart))
            {
                foreach (DataPoint point in GetDataPoints(series))
                {
                    if (point.DataItem == item)
                    {
                        yield return point;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the series of a chart view.
        /// </summary>
        private static System.Collections.IEnumerable GetSeries(RadChartBase chartView)
        {
            // Cartesian and pie charts are recognized; any other chart is cast to RadPolarChart
            // and throws if it is not one.
            RadCartesianChart cartesianChart = chartView as RadCartesianChart;
            if (cartesianChart != null)
            {
                return cartesianChart.Series;
            }

            RadPieChart pieChart = chartView as RadPieChart;
            if (pieChart != null)
            {
                return pieChart.Series;
            }

            return ((RadPolarChart)chartView).Series;
        }

        /// <summary>
        /// Gets the data points of a series.
        /// </summary>
        private static System.Collections.IEnumerable GetDataPoints(ChartSeries series)
        {
            // Points are read by reflection from a property named DataPoints on the series'
            // runtime type; a series without one throws.
            return (System.Collections.IEnumerable)series.GetType().GetProperty("DataPoints").GetValue(series);
        }

        /// <summary>
        /// Pairs of a weakly referenced collection and the behaviours bound to it, scanned
        /// linearly; the weak reference does not keep a collection alive.
        /// </summary>
        static List<System.Tuple<WeakReference, List<ChartSelectionBehavior>>> collectionToSelectionBehaviors
            = new List<System.Tuple<WeakReference, List<ChartSelectionBehavior>>>();

        private static void AddAssociation(INotifyCollectionChanged collection, ChartSelectionBehavior behavior)
        {
            // Creates the entry on first use, so adding never fails for an unseen collection.
            List<ChartSelectionBehavior> selectionBehaviors = GetOrCreateSelectionBehaviors(collection);
            selectionBehaviors.Add(behavior);
        }

        /// <summary>
        /// Remove the association between the specified collection and behavior.
        /// </summary>
        private static void RemoveAssociation(INotifyCollectionChanged collection, ChartSelectionBehavior behavior)
        {
            List<ChartSelectionBehavior> selectionBehaviors = GetOrCreateSelectionBehaviors(collection);
            selectionBehaviors.Remove(behavior);

            // When the last behaviour leaves, CleanUp prunes every entry that is empty or whose
            // collection was collected, not only this one.
            if (selectionBehaviors.Count == 0)
            {
                CleanUp();
            }
        }

        /// <summary>
        /// Gets the association of a collection.
        /// </summary>
        private static List<ChartSelectionBehavior> GetOrCreateSelectionBehaviors(INotifyCollectionChanged collection)
        {
            // Match is by reference identity of the weak target; a collected collection's Target
            // is null and never matches.
            for (int i = 0; i < collectionToSelectionBehaviors.Count; i++)
            {
                if (collectionToSelectionBehaviors[i].Item1.Target == collection)
                {
                    return collectionToSelectionBehaviors[i].Item2;
                }
            }

            collectionToSelectionBehaviors.Add(
                new System.Tuple<WeakReference, List<ChartSelectionBehavior>>(
                    new WeakReference(collection), new List<ChartSelectionBehavior>()));

            // The entry was just appended, so the last index holds its new empty list.
            return collectionToSelectionBehaviors[collectionToSelectionBehaviors.Count - 1].Item2;
        }

        /// <summary>
        /// Remove the associations for all unused references.
        /// </summary>
        private static void CleanUp()
        {
            // Iterates backwards so RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = collectionToSelectionBehaviors.Count - 1; i >= 0; i--)
            {
                bool isAlive = collectionToSelectionBehaviors[i].Item1.IsAlive;
                bool hasUnusedAssociations = collectionToSelectionBehaviors[i].Item2.Count == 0;

                if (hasUnusedAssociations || !isAlive)
                {
                    collectionToSelectionBehaviors.RemoveAt(i);
                }
            }
        }
    }
}
