using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;
using System;
using System.Collections.Generic;

namespace LanreFen.A2M.API.Interfaces
{
    /// <summary>
    /// Args for the <see cref="IMetrologyMeasurements.OnMeasurementPoint"/> event.
    /// </summary>
    public class MeasurementPointEventArgs : EventArgs
    {
        public IMeasurementInfo Info { get; }

        public MeasurementPoint Point { get; }

        /// <summary>
        /// Both values are stored as given, with no null checks, so handlers should allow for null.
        /// </summary>
        public MeasurementPointEventArgs(IMeasurementInfo info, MeasurementPoint point)
        {
            Info = info;
            Point = point;
        }
    }

    /// <summary>
    /// Args for the <see cref="IMetrologyMeasurements.OnMeasurementStreamPoints"/> event.
    /// </summary>
    public class MeasurementStreamPointsEventArgs : EventArgs
    {
        public IMeasurementInfo Info { get; }

        /// <summary>
        /// A sequence that may be deferred; enumerating it more than once can repeat any work
        /// behind it.
        /// </summary>
        public IEnumerable<MeasurementPoint> Points { get; }

        /// <summary>
        /// Points is held by reference rather than copied, so the handler sees the caller's
        /// sequence.
        /// </summary>
        public MeasurementStreamPointsEventArgs(IMeasurementInfo info, IEnumerable<MeasurementPoint> points)

        {
            Info = info;
            Points = points;
        }
    }

    /// <summary>
    /// Args for the <see cref="IMetrologyMeasurements.OnMeasurementPoints"/> event.
    /// </summary>
    public class MeasurementPointsEventArgs : EventArgs
    {
        public IMeasurementInfo Info { get; }

        /// <summary>
        /// Plain Points, unlike the MeasurementPoint values carried by the stream and single-point
        /// events.
        /// </summary>
        public IEnumerable<Point> Points { get; }

        public MeasurementPointsEventArgs(IMeasurementInfo info, IEnumerable<Point> points)
        {
            Info = info;
            Points = points;
        }
    }

    /// <summary>
    /// Args for the <see cref="IMetrologyMeasurements.OnMeasurementLines"/> event.
    /// </summary>
    public class MeasurementLinesEventArgs : EventArgs
    {
        public IMeasurementInfo Info { get; }

        /// <summary>
        /// Each inner sequence is one line of points, and lines are taken as not intersecting one
        /// another.
        /// </summary>
        public IEnumerable<IEnumerable<Point>> Lines { get; }

        /// <summary>
        /// The outer and inner sequences are both held by reference, so handlers see the caller's
        /// own lists.
        /// </summary>
        public MeasurementLinesEventArgs(IMeasurementInfo info, IEnumerable<IEnumerable<Point>> lines)
        {
            Info = info;
            Lines = lines;
        }
    }

    /// <summary>
    /// Interface for the A2M measurement component.
    /// </summary>
    public interface IMetrologyMeasurements
    {
        /// <summary>
        /// Raised when a single <see cref="MeasurementPoint"/> is received for a <see cref="IMeasurementInfo"/>.
        /// </summary>
        event EventHandler<MeasurementPointEventArgs> OnMeasurementPoint;

        /// <summary>
        /// Raised when a <see cref="Point"/> collection is received for a <see cref="IMeasurementInfo"/>.
        /// </summary>
        event EventHandler<MeasurementPointsEventArgs> OnMeasurementPoints;

        /// <summary>
        /// Raised when a <see cref="MeasurementPoint"/> collection is received for a <see cref="IMeasurementInfo"/>.
        /// </summary>
        event EventHandler<MeasurementStreamPointsEventArgs> OnMeasurementStreamPoints;

        /// <summary>
        /// Raised when a <see cref="Point"/> collection, where each <see cref="Point"/> collection is considered a non-intersecting line, is received for a <see cref="IMeasurementInfo"/>.
        /// </summary>
        event EventHandler<MeasurementLinesEventArgs> OnMeasurementLines;
    }
}
