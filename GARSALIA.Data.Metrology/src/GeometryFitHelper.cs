/*
 * Moves measured point data and offset settings into geometry fits, and turns fit results back
 * into error sets. PushDataIntoFit appends one FitPoint per PointToy. The two Push…SettingsIntoFit
 * methods translate the planar and radial setting enums into the fit's flags before the fit runs.
 * GetErrorSet then reads the per-point errors back out, while its list overload builds an unnamed
 * error set from bare values.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    public static class GeometryFitHelper
    {
        /// <summary>
        /// Points are appended to fit.points without clearing it, so repeated calls accumulate;
        /// each FitPoint keeps its PointToy as source entity so errors can be traced back.
        /// </summary>
        public static void PushDataIntoFit(this List<PointToy> data, GeometryFit fit, Plane projectionPlane = null)
        {
            foreach (var p in data)
            {
                FitPoint fp = new FitPoint { name = p.Name, sourceEntity = p };
                fp.pt.Set(p.Point);
                // With a plane given, the copied coordinates are replaced by the point's
                // projection onto it.
                if (projectionPlane != null)
                {
                    fp.pt = projectionPlane.ProjectPointToPlane(p.Point);
                }

                var targetOffsets = p.GetTargetOffsets();
                // Offsets are copied only when the point has target offsets; otherwise the
                // FitPoint keeps its own defaults.
                if (targetOffsets != null)
                {
                    fp.offset = targetOffsets.Offset;
                    fp.offsetRadial = targetOffsets.OffsetRadial;
                }

                fp.probingDir = p.GetProbingDirection();
                fp.approachDir = p.GetApproachDirection();
                fp.instrumentDir = p.GetInstrumentDirection();


                fit.points.Add(fp);
            }
        }

        public static void PushPlanarSettingsIntoFit(GeometryPlanarSettings planarSet, PlanarGeometryFit fit)
        {
            // A null argument leaves the fit unchanged.
            if (planarSet == null || fit == null)
                return;

            // Reset first so that leaving Ignore mode turns offsets back on; in Ignore mode
            // MeasuredOnPositiveNormalSide keeps whatever value it had.
            fit.IgnorePlanarOffset = false;
            if (planarSet.PlanarOffsetMode == GeometryPlanarSettings.Mode.Ignore)
            {
                fit.IgnorePlanarOffset = true;
            }
            else if (planarSet.PlanarOffsetMode == GeometryPlanarSettings.Mode.Auto)
            {
                fit.MeasuredOnPositiveNormalSide = true;
            }
            else
            {
                // ReverseOffset lands here and measures on the negative normal side.
                fit.MeasuredOnPositiveNormalSide = false;
            }

            fit.ReverseFinalPlaneNormal = planarSet.ReverseDirection;
        }

        public static void PushRadialSettingsIntoFit(GeometryRadialSettings radialSet, GeometryFit fit)
        {
            if (radialSet == null || fit == null)
                return;

            // Auto lets the fit decide inside or outside, Ignore disables offsets, and Inside or
            // Outside fixes the side, e.g. Inside sets MeasuredOutside to false; in Auto and
            // Ignore MeasuredOutside is left as it was.
            fit.IgnoreOffset = false;
            if (radialSet.RadialOffsetMode == GeometryRadialSettings.OffsetMode.Auto)
            {
                fit.SetMeasuredOutsideAutomatically = true;
            }
            else if (radialSet.RadialOffsetMode == GeometryRadialSettings.OffsetMode.Ignore)
            {
                fit.IgnoreOffset = true;
            }
            else
            {
                fit.SetMeasuredOutsideAutomatically = false;
                fit.MeasuredOutside = radialSet.RadialOffsetMode == GeometryRadialSettings.OffsetMode.Outside;
            }


            // Nullable override: null for Auto leaves the normal direction to the fit, true for
            // Inward, false for Outward.
            fit.InwardPositiveNormalOverride = null;
            if (radialSet.RadialSurfaceDirection == GeometryRadialSettings.SurfaceDirection.Inward)
            {
                fit.InwardPositiveNormalOverride = true;
            }
            else if (radialSet.RadialSurfaceDirection == GeometryRadialSettings.SurfaceDirection.Outward)
            {
                fit.InwardPositiveNormalOverride = false;
            }
        }

        public static ErrorSet GetErrorSet(this GeometryFit fit)
        {
            // Only circle and slot fits report radial and planar components per point; every other
            // fit gets plain errors, one item per point in order.
            bool showRadialPlanarErrors = (fit is CircleFit || fit is SlotFit);

            ErrorSet es = new ErrorSet();
            foreach (var fp in fit.points)
            {
                ErrorItem eItem;
                if (showRadialPlanarErrors)
                {
                    eItem = new ErrorItemRadialPlanar()
                    {
                        Name = fp.name,
                        SourceEntity = fp.sourceEntity,
                        Value = fp.error,
                        Radial = fp.errorRadial,
                        Planar = fp.errorPlanar
                    };
                }
                else
                {
                    eItem = new ErrorItem()
                    {
                        Name = fp.name,
                        SourceEntity = fp.sourceEntity,
                        Value = fp.error
                    };
                }
                es.ErrorList.Add(eItem);
            }
            return es;
        }

        public static ErrorSet GetErrorSet(this IList<double> errors)
        {
            // Null or empty input returns null rather than an empty set; the items carry only a
            // value, with no name or source entity.
            if ((errors != null) && errors.Any())
            {
                ErrorSet es = new ErrorSet();
                es.ErrorList.ReplaceWith(errors.Select(e => new ErrorItem { Value = e }));
                return es;
            }
            return null;
        }
    }
}
