using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;



namespace GARSALIA.Fitting.Geometry
{
    /// <summary>
    /// Class will be used as a returned object from IFeatureExtractionProvider class.
    /// </summary>
    public class GeometryExtractionResult
    {
        /// <summary>
        /// Reports whether extraction produced a usable shape; the extraction double sets it true
        /// for every single-shape call.
        /// </summary>
        public bool Successful { get; set; }

        /// <summary>
        /// No result built by the test double sets this, so it stays at the default 0; StdDev
        /// behaves the same way.
        /// </summary>
        public double MaxError { get; set; }

        public double StdDev{ get; set; }

        /// <summary>
        /// Typed as the base class, so callers cast to the concrete shape; the plane call stores a
        /// BoundedPlane here rather than a plain Plane.
        /// </summary>
        public GeometryBase GeometryResult { get; set; }
     }

    /// <summary>
    /// Defined to allow testing components that need ot consume an IFeatureExtractionProvider 
    /// </summary>
    public class FeatureExtractionProviderTestDouble : IFeatureExtractionProvider
    {
       
        /// <summary>
        /// None of the arguments, including the token and the guess, are read; any input yields a
        /// default BoundedPlane flagged successful.
        /// </summary>
        public GeometryExtractionResult ExtractPlaneFromCloud(CancellationTokenSource token, NPointCloud pointCloud,
            NPoint seedPoint, double planeTolerance, int numPointsToRepresent, Plane guess)
        {

            var result = new GeometryExtractionResult();
            var resultPlane = new BoundedPlane();
            result.GeometryResult = resultPlane;
            result.Successful = true;
            return result;
        }

        /// <summary>
        /// Same pattern as the plane call: a default Sphere marked successful, whatever cloud, seed
        /// point or tolerance is given.
        /// </summary>
        public GeometryExtractionResult ExtractSphereFromCloud(CancellationTokenSource token, NPointCloud pointCloud,
            NPoint seedPoint, double sphereTolerance, Sphere guess)
        {
            var result = new GeometryExtractionResult();
            var resultSphere = new Sphere();
            result.GeometryResult = resultSphere;
            result.Successful = true;

            return result;
        }

        public GeometryExtractionResult ExtractCylinderFromCloud(CancellationTokenSource token, NPointCloud pointCloud,
            NPoint seedPoint, double cylinderTolerance, Cylinder guess)
        {
            var result = new GeometryExtractionResult();
            var resultCyl = new Cylinder();
            result.GeometryResult = resultCyl;
            result.Successful = true;
            return result;

        }

        public List<GeometryExtractionResult> ExtractCirclesFromCloudPlane(CancellationTokenSource token,
            NPointCloud pointCloud,
            NPoint seedPoint, double Tolerance)
        {
            var resultsList = new List<GeometryExtractionResult>();

            var resultCircle = new Circle();
            var result = new GeometryExtractionResult();
            result.GeometryResult = resultCircle;
            result.Successful = false;

            // The returned list is empty, so a caller iterating it finds no circles; the circle
            // result built above is not placed in it.
            return resultsList;

        }

        public List<GeometryExtractionResult> ExtractSlotsFromCloudPlane(CancellationTokenSource token, NPointCloud pointCloud,
            NPoint seedPoint, double Tolerance, bool Roundslot)
        {
            var resultsList = new List<GeometryExtractionResult>();

            var resultSlot = new Slot();
            var result = new GeometryExtractionResult();
            result.GeometryResult = resultSlot;
            result.Successful = false;

            // Also returns an empty list, whatever the Roundslot flag says.
            return resultsList;
        }

        /// <summary>
        /// Ignores the nominal circle, the offset and the band width; the result is a default
        /// Circle marked successful.
        /// </summary>
        public GeometryExtractionResult ExtractThinCircle(CancellationTokenSource token, Circle nominalCircle,
            List<NPoint> pointCloud, double radialOffset, double radialBandWidth)
        {
            var result = new GeometryExtractionResult
                         {
                             GeometryResult = new Circle(),
                             Successful = true
                         };
            return result;
        }

        public GeometryExtractionResult ExtractThinSlot(CancellationTokenSource token, Slot nominalSlot,
            List<NPoint> pointCloud, double radialOffset, double radialBandWidth)
        {
            var result = new GeometryExtractionResult
                         {
                             GeometryResult = new Slot(),
                             Successful = true
                         };
            return result;
        }
    }

    /// <summary>
    /// Gives a factory that can be used statically to get an instance of IFeatureExtractionProvider with is a TestDouble in this case.
    /// Used to help with test to use the subsystem.
    /// </summary>
    public static class FeatureExtractionProviderFactoryTestDouble
    {

        /// <summary>
        /// The single shared double, assigned once in the static constructor; being readonly, it
        /// cannot be swapped afterwards.
        /// </summary>
        private static readonly FeatureExtractionProviderTestDouble Instance;

        public static IFeatureExtractionProvider GetInstance()
        {
            return FeatureExtractionProviderFactoryTestDouble.Instance;
        }

        /// <summary>
        /// The runtime runs this before the first access to the class, so GetInstance returns the
        /// instance built here rather than null.
        /// </summary>
        static FeatureExtractionProviderFactoryTestDouble()
        {
            FeatureExtractionProviderFactoryTestDouble.Instance = new FeatureExtractionProviderTestDouble();
        }
    }

    public static class GeomFitProviderInstance
    {
        /// <summary>
        /// Public and not readonly, so code can assign a different IGeomFitProvider; until then it
        /// holds the failing double created in the static constructor.
        /// </summary>
        public static GARSALIA.Fitting.Geometry.IGeomFitProvider geomFitProvider;
        static GeomFitProviderInstance()
        {
            geomFitProvider = new GeomFitProviderTestDouble();
        }
    }

    /// <summary>
    /// Has no access modifier, so it is internal to the assembly; outside code reaches it through
    /// GeomFitProviderInstance.
    /// </summary>
    class GeomFitProviderTestDouble : GARSALIA.Fitting.Geometry.IGeomFitProvider
    {

        public bool DoPlaneFit(Plane nominalPlane, IEnumerable<FitPoint> pointsToFit, GARSALIA.Fitting.Geometry.PlaneFitMethod planeFitMethod, UnitsProfile unitsProfile, bool lockPlaneOrientation,
            out Plane actualPlane)
        {
            // Every fit in this class sets its out shape to null and returns false, so callers
            // take their failure path.
            actualPlane = null;
            return false;
        }

        public bool DoCylinderFit(Cylinder nominalCylinder, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, GARSALIA.Fitting.Geometry.CylinderFitMethod cylinderFitMethod, UnitsProfile unitsProfile, bool lockCylinderRadius, bool lockCylinderOrientation,
            out Cylinder actualCylinder)
        {
            actualCylinder = null;
            return false;
        }

        public bool DoCircleFit(Circle nominalCircle, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, GARSALIA.Fitting.Geometry.CircleFitMethod circleFitMethod, GARSALIA.Core.UnitsProfile unitsProfile, bool lockCircleRadius,
            out Circle actualCircle)
        {
            actualCircle = null;
            return false;
        }

        public bool DoEllipseFit(Ellipse nominalEllipse, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, GARSALIA.Fitting.Geometry.EllipseFitMethod ellipseFitMethod, GARSALIA.Core.UnitsProfile unitsProfile,
            out Ellipse actualEllipse)
        {
            actualEllipse = null;
            return false;
        }

        public bool DoSlotFit(Slot nominalSlot, Slot.TypeOfSlot slotType,bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, GARSALIA.Fitting.Geometry.SlotFitMethod slotFitMethod,
            GARSALIA.Fitting.Geometry.SlotFitType slotFitType, GARSALIA.Core.UnitsProfile unitsProfile,
            out Slot actualSlot)
        {
            actualSlot = null;
            return false;
        }

        public bool DoConeFit(Cone nominalCone, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, GARSALIA.Fitting.Geometry.ConeFitMethod coneFitMethod, GARSALIA.Core.UnitsProfile unitsProfile,
            out Cone actualCone)
        {
            actualCone = null;
            return false;
        }

        public bool DoTorusFit(Torus nominalTorus, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, GARSALIA.Fitting.Geometry.TorusFitMethod torusFitMethod, GARSALIA.Core.UnitsProfile unitsProfile,
            out Torus actualTorus)
        {
            actualTorus = null;
            return false;
        }
    }

}
