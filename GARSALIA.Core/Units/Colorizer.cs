using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GARSALIA.Core
{
    /// <summary>How a colour scale maps values to colours.</summary>
    public enum ColorizerStyleType
    {
        Continuous,
        TolerancedGoNoGo,
        TolerancedContinuous,
        TolerancedGoNoGoWithWarning,
        Discrete8Step,
        Discrete16Step,
        Discrete32Step,
        Equal,
        Growing,
        Shrinking,
        XButterfly_f0_0_0_f,
        XButterfly_0_f_0_f,
        XButterfly_0_0_f_f,
        XButterfly_0_f_f_f,
    }

    /// <summary>The role of a stop on the scale (low side to high side).</summary>
    public enum ColorizerStopType
    {
        Minus,
        LowLimit,
        LowTolerance,
        LowWarning,
        Percentage,
        HighWarning,
        HighTolerance,
        HighLimit,
        Plus,
    }

    /// <summary>Where a stop's value comes from.</summary>
    public enum StopValDataType
    {
        /// <summary>A number the user typed; kept as it is.</summary>
        Custom,
        MinError,
        MaxError,
        Minus3Sigma,
        Plus3Sigma,
        /// <summary>The tolerance times PercentOfLow/HighTolerance / 100.</summary>
        PercentOfToleranceRange,
        /// <summary>The tolerance itself (less the warning offset for warning stops).</summary>
        Source,
        /// <summary>A fixed fraction (Fraction) of the way from the low limit to the high limit.</summary>
        Percentage,
    }

    /// <summary>One stop of a colour scale: a value and the colours just below and above it.</summary>
    [Serializable]
    public class ColorizerStop
    {
        public ColorizerStopType StopType { get; set; }
        public StopValDataType ValType { get; set; }
        public double Val { get; set; }
        /// <summary>The stop is not in use (its side of the tolerance is off); it is skipped when colouring.</summary>
        public bool IgnoreStop { get; set; }
        /// <summary>For Percentage stops: 0 at the low limit, 1 at the high limit.</summary>
        public double Fraction { get; set; }
        public Color BelowColor { get; set; }
        public Color AboveColor { get; set; }

        public ColorizerStop()
        {
        }

        public ColorizerStop(ColorizerStopType stopType, StopValDataType valType, Color below, Color above)
        {
            StopType = stopType;
            ValType = valType;
            BelowColor = below;
            AboveColor = above;
        }
    }

    /// <summary>A style and its stops, in order from the low end to the high end.</summary>
    [Serializable]
    public class ColorizerStyle
    {
        public ColorizerStyleType StyleType { get; set; }
        internal readonly List<ColorizerStop> StopList = new List<ColorizerStop>();
        public IReadOnlyList<ColorizerStop> Stops => StopList;
        /// <summary>True: colours blend from stop to stop; false: each band has one colour.</summary>
        public bool Gradient { get; set; }
    }

    public static class ColorizerStyleFactory
    {
        private static readonly Color DeepBlue = Color.FromArgb(0, 0, 160);
        private static readonly Color DeepRed = Color.FromArgb(160, 0, 0);

        /// <summary>A new style of the given type with its default stops (values are set by Colorizer.UpdateStops).</summary>
        public static ColorizerStyle GetStyleFromStyleType(ColorizerStyleType type)
        {
            var style = new ColorizerStyle { StyleType = type };
            var stops = style.StopList;
            switch (type)
            {
                case ColorizerStyleType.Continuous:
                    style.Gradient = true;
                    stops.Add(new ColorizerStop(ColorizerStopType.LowLimit, StopValDataType.MinError, Color.Blue, Color.Blue));
                    stops.Add(new ColorizerStop(ColorizerStopType.Percentage, StopValDataType.Percentage, Color.Lime, Color.Lime) { Fraction = 0.5 });
                    stops.Add(new ColorizerStop(ColorizerStopType.HighLimit, StopValDataType.MaxError, Color.Red, Color.Red));
                    break;
                case ColorizerStyleType.Discrete8Step:
                case ColorizerStyleType.Discrete16Step:
                case ColorizerStyleType.Discrete32Step:
                {
                    int n = type == ColorizerStyleType.Discrete8Step ? 8 : type == ColorizerStyleType.Discrete16Step ? 16 : 32;
                    stops.Add(new ColorizerStop(ColorizerStopType.LowLimit, StopValDataType.MinError, DeepBlue, Hue(0, n)));
                    for (int i = 1; i < n; i++)
                        stops.Add(new ColorizerStop(ColorizerStopType.Percentage, StopValDataType.Percentage, Hue(i - 1, n), Hue(i, n)) { Fraction = (double)i / n });
                    stops.Add(new ColorizerStop(ColorizerStopType.HighLimit, StopValDataType.MaxError, Hue(n - 1, n), DeepRed));
                    break;
                }
                case ColorizerStyleType.TolerancedGoNoGo:
                    stops.Add(new ColorizerStop(ColorizerStopType.LowLimit, StopValDataType.PercentOfToleranceRange, DeepBlue, Color.Blue));
                    stops.Add(new ColorizerStop(ColorizerStopType.LowTolerance, StopValDataType.Source, Color.Blue, Color.Lime));
                    stops.Add(new ColorizerStop(ColorizerStopType.HighTolerance, StopValDataType.Source, Color.Lime, Color.Red));
                    stops.Add(new ColorizerStop(ColorizerStopType.HighLimit, StopValDataType.PercentOfToleranceRange, Color.Red, DeepRed));
                    break;
                case ColorizerStyleType.TolerancedGoNoGoWithWarning:
                case ColorizerStyleType.Shrinking:
                    style.Gradient = type == ColorizerStyleType.Shrinking;
                    stops.Add(new ColorizerStop(ColorizerStopType.LowLimit, StopValDataType.PercentOfToleranceRange, DeepBlue, Color.Blue));
                    stops.Add(new ColorizerStop(ColorizerStopType.LowTolerance, StopValDataType.Source, Color.Blue, Color.Yellow));
                    stops.Add(new ColorizerStop(ColorizerStopType.LowWarning, StopValDataType.Source, Color.Yellow, Color.Lime));
                    stops.Add(new ColorizerStop(ColorizerStopType.HighWarning, StopValDataType.Source, Color.Lime, Color.Yellow));
                    stops.Add(new ColorizerStop(ColorizerStopType.HighTolerance, StopValDataType.Source, Color.Yellow, Color.Red));
                    stops.Add(new ColorizerStop(ColorizerStopType.HighLimit, StopValDataType.PercentOfToleranceRange, Color.Red, DeepRed));
                    break;
                default:
                    // toleranced gradient: blue below the low limit, green inside the tolerance, red above the high limit
                    style.Gradient = true;
                    stops.Add(new ColorizerStop(ColorizerStopType.LowLimit, StopValDataType.PercentOfToleranceRange, Color.Blue, Color.Blue));
                    stops.Add(new ColorizerStop(ColorizerStopType.LowTolerance, StopValDataType.Source, Color.Cyan, Color.Cyan));
                    stops.Add(new ColorizerStop(ColorizerStopType.HighTolerance, StopValDataType.Source, Color.Yellow, Color.Yellow));
                    stops.Add(new ColorizerStop(ColorizerStopType.HighLimit, StopValDataType.PercentOfToleranceRange, Color.Red, Color.Red));
                    break;
            }
            return style;
        }

        /// <summary>Band i of n on a blue (240 degrees) to red (0 degrees) hue scale.</summary>
        private static Color Hue(int i, int n)
        {
            double h = 240.0 * (1.0 - (i + 0.5) / n);
            return FromHue(h);
        }

        internal static Color FromHue(double h)
        {
            double x = 1 - Math.Abs(h / 60.0 % 2 - 1);
            double r = 0, g = 0, b = 0;
            if (h < 60) { r = 1; g = x; }
            else if (h < 120) { r = x; g = 1; }
            else if (h < 180) { g = 1; b = x; }
            else { g = x; b = 1; }
            return Color.FromArgb((int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255));
        }
    }

    /// <summary>
    /// Colours values (errors, deviations) by a style's stops. Stop values come from the data
    /// (min, max, 3 sigma), from the tolerance (its bounds, percentages of it, warning offsets
    /// inside it) or from the user. RevisionLevel changes whenever the colouring may change.
    /// </summary>
    [Serializable]
    public class Colorizer
    {
        [NonSerialized] private Func<List<double>> _getValues;
        [NonSerialized] private Func<ToleranceDouble> _getTolerance;
        private ColorizerStyleType _currentStyleType = ColorizerStyleType.TolerancedContinuous;
        private long _revisionLevel;

        public ColorizerStyle WorkingStyle { get; private set; }

        /// <summary>Limits for PercentOfToleranceRange stops, in percent of the high and low tolerance.</summary>
        public double PercentOfHighTolerance { get; set; } = 200.0;
        public double PercentOfLowTolerance { get; set; } = 200.0;

        /// <summary>Distances of the warning stops inside the high and low tolerance.</summary>
        public double HighWarningOffset { get; set; }
        public double LowWarningOffset { get; set; }

        public Colorizer(Func<List<double>> getValues, Func<ToleranceDouble> getTolerance)
        {
            SetData(getValues, getTolerance);
            WorkingStyle = ColorizerStyleFactory.GetStyleFromStyleType(_currentStyleType);
            UpdateStops();
        }

        public void SetData(Func<List<double>> getValues, Func<ToleranceDouble> getTolerance)
        {
            _getValues = getValues;
            _getTolerance = getTolerance;
            _revisionLevel++;
        }

        public long RevisionLevel => _revisionLevel;

        /// <summary>Setting a new style replaces the stops with that style's defaults.</summary>
        public ColorizerStyleType CurrentStyleType
        {
            get { return _currentStyleType; }
            set
            {
                if (value == _currentStyleType && WorkingStyle != null) return;
                _currentStyleType = value;
                WorkingStyle = ColorizerStyleFactory.GetStyleFromStyleType(value);
                _revisionLevel++;
            }
        }

        public ColorizerStop GetStopFromStopType(ColorizerStopType stopType)
        {
            return WorkingStyle?.Stops.FirstOrDefault(s => s.StopType == stopType);
        }

        /// <summary>True when the stops in use rise from the low end to the high end.</summary>
        public bool StopsInOrder
        {
            get
            {
                var vals = WorkingStyle.Stops.Where(s => !s.IgnoreStop).Select(s => s.Val).ToList();
                for (int i = 1; i < vals.Count; i++)
                    if (vals[i] < vals[i - 1]) return false;
                return true;
            }
        }

        /// <summary>Percent-of-tolerance stops need both sides of the tolerance.</summary>
        public static bool AvoidUsingPercentToleranceType(Colorizer colorizer)
        {
            var tol = colorizer?._getTolerance?.Invoke();
            return tol == null || !tol.UseHigh || !tol.UseLow;
        }

        /// <summary>Recomputes every stop value that is not Custom, and which stops are in use.</summary>
        public void UpdateStops()
        {
            if (WorkingStyle == null)
                WorkingStyle = ColorizerStyleFactory.GetStyleFromStyleType(_currentStyleType);
            var values = _getValues?.Invoke() ?? new List<double>();
            var tol = _getTolerance?.Invoke();
            double min = values.Count > 0 ? values.Min() : 0.0;
            double max = values.Count > 0 ? values.Max() : 0.0;
            double mean = values.Count > 0 ? values.Average() : 0.0;
            double sigma = values.Count > 1 ? Math.Sqrt(values.Sum(v => (v - mean) * (v - mean)) / (values.Count - 1)) : 0.0;
            double high = tol != null && tol.UseHigh ? tol.HighTol : max;
            double low = tol != null && tol.UseLow ? tol.LowTol : min;

            foreach (var stop in WorkingStyle.Stops)
            {
                bool highSide = stop.StopType >= ColorizerStopType.HighWarning;
                switch (stop.ValType)
                {
                    case StopValDataType.MinError: stop.Val = min; break;
                    case StopValDataType.MaxError: stop.Val = max; break;
                    case StopValDataType.Minus3Sigma: stop.Val = mean - 3 * sigma; break;
                    case StopValDataType.Plus3Sigma: stop.Val = mean + 3 * sigma; break;
                    case StopValDataType.PercentOfToleranceRange:
                        stop.Val = highSide ? high * PercentOfHighTolerance / 100.0 : low * PercentOfLowTolerance / 100.0;
                        break;
                    case StopValDataType.Source:
                        if (stop.StopType == ColorizerStopType.HighWarning) stop.Val = high - HighWarningOffset;
                        else if (stop.StopType == ColorizerStopType.LowWarning) stop.Val = low + LowWarningOffset;
                        else stop.Val = highSide ? high : low;
                        break;
                }
                // a tolerance-based stop on a side whose tolerance is off is not used
                stop.IgnoreStop = tol != null && IsTolerance(stop) && (highSide ? !tol.UseHigh : !tol.UseLow);
            }
            var lowLimit = GetStopFromStopType(ColorizerStopType.LowLimit)?.Val ?? min;
            var highLimit = GetStopFromStopType(ColorizerStopType.HighLimit)?.Val ?? max;
            foreach (var stop in WorkingStyle.Stops.Where(s => s.ValType == StopValDataType.Percentage))
                stop.Val = lowLimit + (highLimit - lowLimit) * stop.Fraction;
            _revisionLevel++;
        }

        private static bool IsTolerance(ColorizerStop stop)
        {
            return stop.ValType == StopValDataType.Source || stop.ValType == StopValDataType.PercentOfToleranceRange;
        }

        public Color GetColor(double val)
        {
            var stops = WorkingStyle?.Stops.Where(s => !s.IgnoreStop).OrderBy(s => s.Val).ToList();
            if (stops == null || stops.Count == 0 || double.IsNaN(val)) return Color.Gray;
            if (val < stops[0].Val) return stops[0].BelowColor;
            for (int i = 0; i < stops.Count - 1; i++)
            {
                var a = stops[i];
                var b = stops[i + 1];
                if (val > b.Val) continue;
                if (!WorkingStyle.Gradient || b.Val <= a.Val) return a.AboveColor;
                return Blend(a.AboveColor, b.BelowColor, (val - a.Val) / (b.Val - a.Val));
            }
            var last = stops[stops.Count - 1];
            return val > last.Val ? last.AboveColor : last.BelowColor;
        }

        public List<Color> GetColors(IEnumerable<double> vals)
        {
            return vals?.Select(GetColor).ToList() ?? new List<Color>();
        }

        private static Color Blend(Color a, Color b, double t)
        {
            int Mix(int x, int y) => (int)Math.Round(x + (y - x) * t);
            return Color.FromArgb(Mix(a.A, b.A), Mix(a.R, b.R), Mix(a.G, b.G), Mix(a.B, b.B));
        }

        internal void Touch()
        {
            _revisionLevel++;
        }
    }

    /// <summary>Stop editing helpers used by the colour-bar commands.</summary>
    public static class ColorizerManagerExtensions
    {
        public static StopValDataType DetermineCurrentValType(this Colorizer colorizer, ColorizerStopType stopType)
        {
            return colorizer.GetStopFromStopType(stopType)?.ValType ?? StopValDataType.Custom;
        }

        public static bool DetermineIfStopTypeSelected(this Colorizer colorizer, ColorizerStopType stopType, StopValDataType valType)
        {
            var stop = colorizer.GetStopFromStopType(stopType);
            return stop != null && stop.ValType == valType;
        }

        /// <summary>Makes the stop take its value from valType and recomputes the stops.</summary>
        public static void SetStopValTypeFromStopType(this Colorizer colorizer, ColorizerStopType stopType, StopValDataType valType)
        {
            var stop = colorizer.GetStopFromStopType(stopType);
            if (stop == null) return;
            stop.ValType = valType;
            colorizer.UpdateStops();
        }

        public static void SetStopVal(this Colorizer colorizer, ColorizerStop stop, double value)
        {
            if (stop == null) return;
            stop.Val = value;
            colorizer.Touch();
        }
    }
}
