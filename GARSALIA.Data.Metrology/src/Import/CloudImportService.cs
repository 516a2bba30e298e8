/*
 * Places parsed point results into a metrology building as point-cloud data. ImportCloudData
 * chooses the target from the parent cubby's toy: a new cloud inside an existing bundle, an
 * existing cloud itself, or a new bundle holding a first cloud. It converts each PointImportResult
 * from file units to building units. It sizes the bundle's voxels from the points' bounding box
 * through ComputeVoxelSize, then adds the points and reports progress once. The cancel token and
 * progress sink are held by ImportServiceBase.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology.Import
{
    public class CloudImportService : ImportServiceBase
    {
        public CloudImportService(CancellationTokenSource cancelToken = null, IUpdateProgress updateProgress = null)
            : base(cancelToken, updateProgress)
        {
        }

        /// <summary>
        /// Returns only the cubbies this call creates, so the list is empty when points are
        /// appended to an existing cloud. A null parent falls through to the new-bundle branch
        /// under building.Root.
        /// </summary>
        public List<Cubby> ImportCloudData(MetrologyBuilding building, ImportResults dataToImport, ImportTargetOptions targetOptions, Cubby parent = null)
        {
            Stopwatch watch = Stopwatch.StartNew();

            var cubbies = new List<Cubby>();

            Cubby pointCloudCubby = null;
            CloudToy pointCloudToy = null;

            CloudBundle bundle = null;

            var parentToy = parent?.GetToy();
            var bundleParent = parentToy as CloudBundle;
            if (bundleParent != null)
            {
                var scanBucket = bundleParent.GetScanBucket();
                // When targetOptions.ImportAsMeasurements is set, the new cloud is a measured
                // cloud and takes targetOptions.MeasurementInstrument; otherwise it is
                // non-measured.
                if (targetOptions.ImportAsMeasurements)
                {
                    pointCloudCubby = building.AddMeasuredPointCloud(scanBucket, dataToImport.SourceName);
                    ((MeasuredCloudToy)pointCloudCubby.GetToy()).SetInstrument(targetOptions.MeasurementInstrument);
                }
                else
                {
                    pointCloudCubby = building.AddNonMeasuredPointCloud(scanBucket, dataToImport.SourceName);
                }
                cubbies.Add(pointCloudCubby);

                pointCloudToy = pointCloudCubby.GetToy() as CloudToy;
                bundle = bundleParent;
            }
            else
            {
                // A cloud parent receives the points itself: no cubby is created and bundle stays
                // null, so no voxel size is computed.
                if (parentToy is CloudToy pointCloudParent)
                {
                    pointCloudToy = pointCloudParent;
                }
                else
                {
                    // Any other parent, or none, gets a new bundle and a first cloud named
                    // Strings.Pass_Noun followed by "1"; both cubbies are returned, bundle first.
                    var cubby = building.AddCloudBundle(parent ?? building.Root, dataToImport.SourceName, true, true);
                    bundle = (CloudBundle)cubby.GetToy();
                    Building.GiveToyUniqueNameUsingThingAugmenter(bundle, dataToImport.SourceName);
                    cubbies.Add(cubby);

                    if (targetOptions.ImportAsMeasurements)
                    {
                        pointCloudCubby = building.AddMeasuredPointCloud(bundle.GetScanBucket(), Strings.Pass_Noun + "1");
                        ((MeasuredCloudToy)pointCloudCubby.GetToy()).SetInstrument(targetOptions.MeasurementInstrument);
                    }
                    else
                    {
                        pointCloudCubby = building.AddNonMeasuredPointCloud(bundle.GetScanBucket(), Strings.Pass_Noun + "1");
                    }
                    cubbies.Add(pointCloudCubby);
                    
                    pointCloudToy = pointCloudCubby.GetToy() as CloudToy;
                }
            }

            // Only PointImportResult entries are used and other result types are dropped. Units
            // are converted before the box is measured, so the voxel size is in building units.
            var points = dataToImport.Results.OfType<PointImportResult>()
                .Select(p => p.Point.Convert(dataToImport.FileUnits, building.Converter.BuildingUnits).ToNPoint()).ToList();

            if (bundle != null)
            {
                //Compute voxel size
                BoundingBox extents = new BoundingBox();
                extents.SetMinHighAndMaxLow();
                foreach (var point in points)
                {
                    extents.ExpandToIncludePoint(point);
                }

                // Set only on a bundle this call created or received as parent.
                bundle.VoxelCloudVoxelSize = ComputeVoxelSize(extents);
            }

            building.AddCloudPoints(pointCloudToy, points);

            // Progress is reported once, as complete, after all points are added.
            _updateProgress?.UpdateProgress(100, 100);

            logger.Info($"ImportCloudData took {watch.Elapsed} for {points.Count} points.");

            return cubbies;
        }
        
        /// <summary>
        /// Returns 0.08 for an empty box; otherwise a thousandth of the largest dimension, with a
        /// floor of 0.02. A largest dimension of 10 gives 0.01, which is raised to 0.02; 45 gives
        /// 0.045.
        /// </summary>
        public static double ComputeVoxelSize(BoundingBox extents)
        {
            if (extents.IsEmpty())
            {
                return 0.08;
            }

            //For example, if cloud bounding box was 60 meters by 30 meters by 10 meters
            //it would be best to use a voxel size of 60 mm, because we don't need to detect anything smaller than
            //voxels at that dimension (that's our largest extent and it's 60 meters in size).
            var voxelSize = extents.GetLargestDimension() / 1000.0;

            if (voxelSize < 0.02)
                return 0.02;

            return voxelSize;
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CloudImportService");
    }
}
