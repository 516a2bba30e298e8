/*
 * Declares the feature extraction operations a provider offers. Every call takes a cancellation
 * token source. Plane, sphere and cylinder extraction work on a point cloud around a seed point
 * within a tolerance, and each can start from a guess shape. Thin circle and slot extraction work
 * from a nominal shape and a point list, using a radial offset and a band width.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using System.Collections.Generic;
using System.Threading;

namespace GARSALIA.Fitting.Geometry
{
	public interface IFeatureExtractionProvider
	{
        GeometryExtractionResult ExtractPlaneFromCloud(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double planeTolerance, int numPointsToRepresent, Plane guess);

        GeometryExtractionResult ExtractSphereFromCloud(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double sphereTolerance, Sphere guess);

        GeometryExtractionResult ExtractCylinderFromCloud(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double cylinderTolerance, Cylinder guess);

        /// <summary>
        /// Circles and slots come back as a list, so one call can yield several features from the
        /// cloud plane around the seed.
        /// </summary>
        List<GeometryExtractionResult> ExtractCirclesFromCloudPlane(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double Tolerance);

        List<GeometryExtractionResult> ExtractSlotsFromCloudPlane(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double Tolerance, bool Roundslot);

        GeometryExtractionResult ExtractThinCircle(CancellationTokenSource token, Circle nominalCircle, List<NPoint> pointCloud, double radialOffset, double radialBandWidth);

        GeometryExtractionResult ExtractThinSlot(CancellationTokenSource token, Slot nominalSlot, List<NPoint> pointCloud, double radialOffset, double radialBandWidth);
	}
}
