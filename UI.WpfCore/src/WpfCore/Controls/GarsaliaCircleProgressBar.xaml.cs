/*
 * Draws a circular progress ring as one WPF arc. Percentage is capped at 100 and turned into Angle
 * in degrees, and any change to Angle or Radius redraws the arc, the border size and the rotated
 * Threshold marker from the current Radius, StrokeThickness and Angle. StrokeThickness and
 * SegmentColor changes are written straight onto PathRoot, and LargeDisplay switches the control
 * between two fixed sizes. Property callbacks run only when a value actually changes, so the
 * constructor renders once by hand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// Interaction logic for GarsaliaCircleProgressBar.xaml
    /// </summary>
    public partial class GarsaliaCircleProgressBar : UserControl
    {
        // Ctor

        /// <summary>
        /// Instantiate a new instance of the Progress bar
        /// </summary>
        public GarsaliaCircleProgressBar()
        {
            // InitializeComponent has to run first because RenderArc writes to the named XAML
            // elements PathRoot, PathFigure, ArcSegment, TheBorder and Threshold.
            InitializeComponent();

            // With the default Percentage of 0 this assigns the unchanged Angle 0, so no callback
            // fires; the explicit RenderArc call below is what draws the initial empty state.
            Angle = (Percentage * 360) / 100;
            RenderArc();
        }

        /// <summary>
        /// Static fields initialize in textual order, so this brush must stay above
        /// SegmentColorProperty, whose metadata reads it as its default; if the resource is missing
        /// or is not a Brush, that default is null.
        /// </summary>
        private static readonly Brush _defaultInnerBrush = System.Windows.Application.Current.TryFindResource("AccentReversedGradient") as Brush;

        // Dependency Properties
        public static readonly DependencyProperty LargeDisplayProperty = DependencyProperty.Register("LargeDisplay", 
                                                                                                     typeof(bool),
                                                                                                     typeof(GarsaliaCircleProgressBar),
                                                                                                     new PropertyMetadata(true, AdjustDisplaySize));

        /// <summary>
        /// Changing Percentage does not redraw by itself: OnPercentageChanged derives Angle, and
        /// Angle's own callback then renders.
        /// </summary>
        public static readonly DependencyProperty PercentageProperty = DependencyProperty.Register("Percentage",
                                                                                                   typeof(double),
                                                                                                   typeof(GarsaliaCircleProgressBar),
                                                                                                   new PropertyMetadata(0.0, OnPercentageChanged));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness",
                                                                                                        typeof(int),
                                                                                                        typeof(GarsaliaCircleProgressBar),
                                                                                                        new PropertyMetadata(10, OnThicknessChanged));

        public static readonly DependencyProperty SegmentColorProperty = DependencyProperty.Register("SegmentColor",
                                                                                                     typeof(Brush),
                                                                                                     typeof(GarsaliaCircleProgressBar),
                                                                                                     new PropertyMetadata(_defaultInnerBrush, OnColorChanged));

        /// <summary>
        /// Radius and Angle share OnPropertyChanged, so a change to either one triggers a full
        /// RenderArc.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius",
                                                                                               typeof(int),
                                                                                               typeof(GarsaliaCircleProgressBar),
                                                                                               new PropertyMetadata(25, OnPropertyChanged));

        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle",
                                                                                              typeof(double),
                                                                                              typeof(GarsaliaCircleProgressBar),
                                                                                              new PropertyMetadata(0.0, OnPropertyChanged));


        /// <summary>
        /// Radius for a big canvas
        /// </summary>
        public int Radius
        {
            get { return (int)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets segment host canvas background
        /// </summary>
        public Brush SegmentColor
        {
            get { return (Brush)GetValue(SegmentColorProperty); }
            set { SetValue(SegmentColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets stroke thickness
        /// </summary>
        public int StrokeThickness
        {
            get { return (int)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets percentage value.
        /// this is the value to be rendered by the progress bar
        /// </summary>
        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }

        /// <summary>
        /// Gets or sets angle to be rendered
        /// </summary>
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public bool LargeDisplay
        {
            get { return (bool)GetValue(LargeDisplayProperty); }
            set { SetValue(LargeDisplayProperty, value); }
        }

        // Event Handlers

        private static void AdjustDisplaySize(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as GarsaliaCircleProgressBar)?.SetDisplaySize();
        }

        private static void OnColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as GarsaliaCircleProgressBar)?.SetColor((Brush)args.NewValue);
        }

        private static void OnThicknessChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as GarsaliaCircleProgressBar)?.SetTick((int)args.NewValue);
        }

        private static void OnPercentageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var progress = sender as GarsaliaCircleProgressBar;

            if (progress == null)
            {
                return;
            }

            // A value above 100 is written back as 100, which re-enters this callback with 100
            // before the outer call goes on; values at or below 100, negatives included, pass
            // through unchanged.
            if (progress.Percentage > 100)
            {
                progress.Percentage = 100;
            }

            // Maps 0 to 100 onto 0 to 360 degrees: 25 gives 90, and 150, capped to 100, gives 360.
            progress.Angle = (progress.Percentage * 360) / 100;
        }

        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as GarsaliaCircleProgressBar)?.RenderArc();
        }

        /// <summary>
        /// Runs only from the LargeDisplay callback, that is, when the value changes; true gives 52
        /// by 52 and false gives 24 by 24.
        /// </summary>
        public void SetDisplaySize()
        {
            if (LargeDisplay)
            {
                Height = 52;
                Width = 52;
            }
            else
            {
                Height = 24;
                Width = 24;
            }
        }

        public void SetTick(int n)
        {
            PathRoot.StrokeThickness = n;
        }

        public void SetColor(Brush n)
        {
            PathRoot.Stroke = n;
        }

        /// <summary>
        /// Draws inside a square of side 2 * Radius with its top-left corner at the origin,
        /// starting at top centre and sweeping clockwise by Angle degrees.
        /// </summary>
        public void RenderArc()
        {
            var startPoint = new Point(Radius, 0);
            var endPoint = ComputeCartesianCoordinate(Angle, Radius);
            // ComputeCartesianCoordinate measures from the circle's centre, so adding Radius to
            // both axes moves the point into the square; with Radius 25 and Angle 90, (25, 0)
            // becomes (50, 25), the right edge.
            endPoint.X += Radius;
            endPoint.Y += Radius;

            // The path box grows by StrokeThickness so the stroke, which straddles the geometry
            // line, is not clipped; the border adds two more units on top of that.
            PathRoot.Width = (Radius * 2) + StrokeThickness;
            PathRoot.Height = (Radius * 2) + StrokeThickness;
            PathRoot.Margin = new Thickness(StrokeThickness, StrokeThickness, 0, 0);
            TheBorder.Width = (Radius * 2) + StrokeThickness + 2;
            TheBorder.Height = (Radius * 2) + StrokeThickness + 2;
            // An ArcSegment between two points can go the short or the long way round; past 180
            // degrees it must take the long way, so 270 covers three quarters of the circle.
            var largeArc = Angle > 180.0;
            var outerArcsize = new Size(Radius, Radius);

            PathFigure.StartPoint = startPoint;

            // At Angle 0 or 360 the end point rounds onto the start point, (25, 0) for Radius 25,
            // and an arc whose ends coincide draws nothing; moving X by 0.01 keeps the segment
            // drawable, so 100 percent shows a nearly closed ring.
            if (startPoint.X == Math.Round(endPoint.X) && (startPoint.Y == Math.Round(endPoint.Y)))
            {
                endPoint.X -= 0.01;
            }

            ArcSegment.Point = endPoint;
            ArcSegment.Size = outerArcsize;
            ArcSegment.IsLargeArc = largeArc;

            // The marker is first shifted by -18 on both axes and then rotated by Angle + 45
            // degrees about the origin, so it turns in step with the arc's end.
            var tg = new TransformGroup();
            tg.Children.Add(new TranslateTransform(-18, -18));
            tg.Children.Add(new RotateTransform(Angle + 45));
            Threshold.RenderTransform = tg;

            // The marker shows only strictly between 0 and 100 percent, so an empty or a full ring
            // has none.
            if (Percentage > 0 && Percentage < 100)
            {
                Threshold.Visibility = Visibility.Visible;
            }
            else
            {
                Threshold.Visibility = Visibility.Collapsed;
            }
        }

        private static Point ComputeCartesianCoordinate(double angle, double radius)
        {
            const double DEGREES_TO_RADIANS_RATIO = Math.PI / 180.0;

            // Subtracting 90 degrees makes 0 point straight up, and because screen Y grows
            // downward, rising angles run clockwise: 180 gives (0, radius), the bottom of the
            // circle.
            double angleRad = DEGREES_TO_RADIANS_RATIO * (angle - 90);

            double x = (radius * Math.Cos(angleRad));
            double y = (radius * Math.Sin(angleRad));

            return new Point(x, y);
        }
    }
}
