/*
 * Relays measurement data to subscribers: each internal Fire method wraps its arguments in the
 * matching event-args type and raises one of four events. When there is no subscriber the call
 * does nothing, and the class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using LanreFen.A2M.API.Interfaces;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.A2M.API.Model
{
    public class MetrologyMeasurements : IMetrologyMeasurements
    {
        public event EventHandler<MeasurementPointEventArgs> OnMeasurementPoint;
        public event EventHandler<MeasurementPointsEventArgs> OnMeasurementPoints;
        public event EventHandler<MeasurementStreamPointsEventArgs> OnMeasurementStreamPoints;
        public event EventHandler<MeasurementLinesEventArgs> OnMeasurementLines;

        internal MetrologyMeasurements()
        {
        }

        internal void FireMeasurementPoint(IMeasurementInfo info, MeasurementPoint point)
            => OnMeasurementPoint?.Invoke(this, new MeasurementPointEventArgs(info, point));

        internal void FireMeasurementStreamPoints(IMeasurementInfo info, List<MeasurementPoint> points) 
            => OnMeasurementStreamPoints?.Invoke(this, new MeasurementStreamPointsEventArgs(info, points));

        internal void FireMeasurementPoints(IMeasurementInfo info, IEnumerable<LanreFen.FennoVan.Core.Math.Point> points)
            => OnMeasurementPoints?.Invoke(this, new MeasurementPointsEventArgs(info, points));

        /// <summary>
        /// Takes ready-made args, while the other Fire methods build theirs from the info and
        /// points.
        /// </summary>
        internal void FireMeasurementLines(MeasurementLinesEventArgs e)
            => OnMeasurementLines?.Invoke(this, e);
    }
}
