/*
 * Treats a group of child points as a single measurement target and projection target. The child
 * PointToy entries, reached through GetSpecificChildToysAndDrillContainers, feed the average
 * location, the shared-instrument check, the debug dump and the export list. The measurement count
 * counts TargetToy children instead. Projection fans out over every child IProjectionTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    #region PointGroupToy

    [Serializable]
    public class PointGroupToy : PhysicalToy, IMeasurementTarget, IDrillableContainer, IProjectionTarget, IExportablePoints
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PointGroupToy");

        public override string DescriptiveName
        {
            get
            {
                return Strings.Point_Group;
            }
        }

        public MetrologyBuildingToy GetMeasurementTarget()
        {
            return this;
        }

        public int GetMeasurementCount()
        {
            return GetSpecificChildToysAndDrillContainers<TargetToy>().Count;
        }

        /// <summary>
        /// The group accepts target measurements but not clouds, and is not a single-point
        /// measurement.
        /// </summary>
        public bool CanUseTargets { get { return true; } }
        public bool CanUseClouds { get { return false; } }
        public bool SinglePointMeasurement { get { return false; } }

        public void DebugValues()
        {
            //dump values into app log
            var points = GetSpecificChildToysAndDrillContainers<PointToy>();
            logger.Info("PointGroup: " + Name);
            foreach (var p in points)
            {
                logger.Info(string.Format(" {0}, {1}", p.Name, p.Point));
            }
        }

        /// <summary>
        /// A group has a sole instrument only when every child point reports the same one; a group
        /// with no points gives null.
        /// </summary>
        public override Instrument GetSoleInstrument()
        {
            var points = GetSpecificChildToysAndDrillContainers<PointToy>();
            return MetrologyBuildingToy.GetSoleInstrument(points);
        }

        /// <summary>
        /// Averages the child points' vectors; an empty group gives null rather than a zero vector.
        /// </summary>
        public override NVector GetNVector()
        {
            var ptList = GetSpecificChildToysAndDrillContainers<PointToy>().Select(p => p.GetNVector()).ToList();
            if (ptList.Any())
                return NVectorListExtensions.Avg(ptList);
            return null;
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            return this.ProjectPointUsingMultiple(measuredPt);
        }
        public override IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts, System.Threading.CancellationTokenSource cancelToken = null)
        {
            List<IProjectionTarget> projTargs = null;
            // Only the gathering of child targets happens under the lock on this instance; the
            // projection over the resulting ProjectionBundle runs outside it.
            lock (this)
            {
                projTargs = GetSpecificChildToysAndDrillContainers<IProjectionTarget>();
            }

            var projBundle = new ProjectionBundle(projTargs);
            return projBundle.ProjectPoints(measuredPts, cancelToken);
        }

        public (List<PointToy> ptToyList, List<NPoint> cloudPointList) GetPointsForExport()
        {
            var pointToys = GetSpecificChildToysAndDrillContainers<PointToy>();
            // A group never supplies cloud points, so the second element is null.
            return (pointToys, null);
        }
    }

    #endregion PointGroupToy
}
