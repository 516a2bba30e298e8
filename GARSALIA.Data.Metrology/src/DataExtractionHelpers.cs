using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Linq;


namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Static helpers that pull points, point features and axes out of lists of toys, keeping
    /// nominal and actual toys apart.
    /// </summary>
    public static class DataExtractionHelpers
    {
        /// <summary>
        /// Pull all Point or PointReducible types from the list. If it has an underlying point then use that.
        /// </summary>
        /// <param name="inputToys">The list of toys.</param>
        public static List<PointToy> ExtractPointsOrReduciblePoints(this List<Toy> inputToys)
        {
            List<PointToy> inputPoints = new List<PointToy>();

            // A null list gives an empty list rather than null, so callers can iterate the result
            // without checking.
            if (inputToys == null)
            {
                return inputPoints;
            }

            foreach (IPointReducible toy in inputToys.GetSpecificToys<IPointReducible>())
            {
                // A PointToy is added as the same instance; any other reducible toy is wrapped in
                // a new PointToy that carries its name.
                if (toy is PointToy)
                {
                    inputPoints.Add(toy as PointToy);
                }
                else
                {
                    var point = toy.GetReduciblePoint();
                    // Reducible toys that yield no point are skipped, so the result can be shorter
                    // than the input.
                    if (point != null)
                    {
                        inputPoints.Add(new PointToy() {Name = (toy as Toy)?.Name, Point = point });
                    }
                }
            }

            return inputPoints;
        }

        /// <summary>
        /// Pull all PointBehaviorConstructions from the list. 
        /// </summary>
        /// <returns>actual point toy, construction</returns>
        public static Dictionary<PointToy, GeometryConstruction> ExtractPointFeatures(List<Toy> inputToys)
        {
            Dictionary<PointToy, GeometryConstruction> featureList = new Dictionary<PointToy, GeometryConstruction>();

            if (inputToys == null)
            {
                return featureList;
            }

            // Distinct drops repeated references to the same construction, so listing one
            // construction twice does not make Add throw.
            IEnumerable<GeometryConstruction> pointList = inputToys.OfType<GeometryConstruction>().Where(p => p.Behavior is PointBehavior).Distinct();

            foreach (GeometryConstruction p in pointList)
            {
                if (p.GetActual() is PointToy pToy)
                {
                    // Add throws if two different constructions return the same actual PointToy
                    // instance, because the key must be unique.
                    featureList.Add(pToy, p);
                }
            }

            return featureList;
        }

        /// <summary>
        /// Extracts the axes from the toys.
        ///      PointToys: will fit a line to all points in the list (will not take group into account)
        /// </summary>
        /// <param name="originResults">Optional set of \Origins. If it is null, the function will continue as normal. If not null, the origin will be used
        ///  for \Origin/\XAxis extractions</param>
        public static AxisExtractionResults ExtractAxisFromBucket(this MetrologyBuildingToy thisToy, OriginExtractionResults originResults = null)
        {
            AxisExtractionResults axisResults = new AxisExtractionResults();

            (List<PhysicalToy> nomToys, List<PhysicalToy> actualToys) = GetNominalAndActualToys(thisToy.GetChildToysAndDrillContainers());

            // Nominal and actual are extracted separately, each against the matching half of the
            // origin results; a null originResults gives null origins to both.
            axisResults.nominal = ExtractAxisFromToys(nomToys, originResults?.nominal);
            axisResults.actual = ExtractAxisFromToys(actualToys, originResults?.actual);

            return axisResults;
        }

        /// <summary>
        /// Returns null when any toy is invalid or no axis can be derived. Order of precedence: the
        /// first plane or line wins outright, then a fitted line through two or more points, then a
        /// single frame, then a line from the origin to a single point.
        /// </summary>
        private static AxisExtractionItem ExtractAxisFromToys(IList<PhysicalToy> physToys, OriginExtractionItem originItem)
        {

            // One invalid toy rejects the whole set, even if the others alone would give an axis.
            if (physToys.Any(toy => toy.Valid == false))
            {
                return null;
            }

            AxisExtractionItem axisResult = new AxisExtractionItem();

            List<NVector> pointList = new List<NVector>();
            List<NTransform> frames = new List<NTransform>();

            foreach (var t in physToys) //axis built from inputToys
            {
                // The first plane or line found returns at once, ignoring every point gathered
                // before it and every toy after it.
                if (t is PlaneToy || t is LineToy)
                {
                    axisResult.geometry = t.GetGeometry();
                    axisResult.axis = axisResult.geometry?.Frame;
                    return (axisResult.axis == null ? null : axisResult);
                }

                var p = t.GetNVector();
                var d = (t as IDirection)?.GetDirection();
                var g = t.GetGeometry();

                // A position plus a direction makes a frame directly; otherwise the geometry's own
                // frame is used, if there is one.
                if ((d != null) && (p != null))
                {
                    frames.Add(new NTransform(p, d));
                }
                else if (g != null)
                {
                    frames.Add(new NTransform(g.Frame));
                }

                if (p != null)
                    pointList.Add(p);
            }

            // Two or more points always take the fit path, even when frames were also collected.
            // If the fit fails, the method returns null and does not fall back to a frame.
            if (pointList.Count >= 2)
            {
                //build line geometry and axis
                LineFit fit = new LineFit();
                foreach (NVector vector in pointList)
                {
                    fit.points.Add(new FitPoint(vector));
                }
                // Guess seeds the parameters that RunFit refines; short-circuiting means RunFit
                // never runs if Guess fails.
                if (fit.Guess() && fit.RunFit())
                {
                    axisResult.geometry = (Line)fit.GetGeometryFromParams();
                    axisResult.axis = axisResult.geometry.Frame;
                    return axisResult;
                }
            }
            else if (frames.Count == 1)
            {
                axisResult.axis = frames[0];
                return axisResult;
            }
            else if (pointList.Count == 1)
            {
                // A lone point with no direction or frame needs the origin as the second point of
                // the line; without an origin, no axis results.
                if (originItem?.origin != null)
                {
                    axisResult.geometry = new Line(originItem.origin, pointList[0]);
                    axisResult.axis = axisResult.geometry.Frame;
                    return axisResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the Nominal portion of a list.
        /// Because the nominal is not necessary, a fallback is attempted if the orig. value is null
        /// </summary>
        public static (List<PhysicalToy> nominal, List<PhysicalToy> actual) GetNominalAndActualToys(this List<Toy> inputToys)
        {
            (List<Construction> constructions, List<PhysicalToy> indepentantPhysicalToys) = GetConstructionsAndIndependantPhysicalToys(inputToys);

            // Constructions whose nominal cannot be found or computed are dropped, so nomToys and
            // actToys can differ in length and are not index-aligned.
            var nomToys = constructions.Select(t => t.GetNominalOrComputedNominal()).Where(t => t != null).ToList();
            var actToys = constructions.Select(t => t.GetActualPhysicalToy()).Where(t => t != null).ToList();

            // Physical toys that stand on their own count only as actuals, never as nominals.
            if (indepentantPhysicalToys?.Any() == true)
            {
                //all the physical toys we can find to be actuals get added as well.
                actToys.AddRange(indepentantPhysicalToys);
            }

            return (nomToys, actToys);
        }

        /// <summary>
        /// Returns the constructions and the physical toys of a list.
        /// </summary>
        public static (List<Construction> constructions, List<PhysicalToy> indepentantPhysicalToys) GetConstructionsAndIndependantPhysicalToys(this List<Toy> inputToys)
        {

            List<Construction> constructions = inputToys.GetSpecificToys<Construction>();
            List<PhysicalToy> indepentantPhysicalToys = inputToys.GetSpecificToys<PhysicalToy>();

            return (constructions, indepentantPhysicalToys);
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DataExtractionHelpers");

        /// <summary>
        /// Both items start as empty objects, but ExtractAxisFromBucket replaces them, possibly
        /// with null.
        /// </summary>
        public class AxisExtractionResults
        {
            public AxisExtractionItem nominal = new AxisExtractionItem();
            public AxisExtractionItem actual = new AxisExtractionItem();
        }

        public class AxisExtractionItem
        {
            public NTransform axis;
            public GeometryBase geometry;
            /// <summary>
            /// Not assigned anywhere in this file.
            /// </summary>
            public Instrument soleInputInstrument;
        }
    }


}
