/*
 * A container toy that acts as a measurement target: it returns itself as the target and accepts
 * both targets and clouds. GetMeasuredToys extends the base list with toys measured by nested
 * Constructions. It does so only when this bucket is the clipping-plane bucket of a parent
 * CloudBundle, or an input of a parent Alignment, and it uses RecursionSafety to stop cycles.
 * MakePrescribedChild creates named sub-buckets for the stock child ids. The static
 * GetCloudsForAnalysis collects clouds from bundles and direct cloud toys. GetPointsForExport
 * returns the bin's points if there are any, and cloud points otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
        /// <summary>
    /// Toy holding inputs for analysis and depicts a measurement target
    /// </summary>
    [Serializable]
    public class InputBucket : MetrologyBuildingToy, IMeasurementTarget, IDrillableContainer, IExportablePoints
    {
        public MetrologyBuildingToy GetMeasurementTarget()
        {
            // The bucket itself is the target, so measurements attach to this toy rather than to a
            // child.
            return this;
        }

        public bool CanUseTargets => true;
        public bool CanUseClouds => true;
        public bool SinglePointMeasurement => false;

        public override IList<MetrologyBuildingToy> GetMeasuredToys(RecursionSafety circularSafety = null)
        {
            // The base list is fetched without the safety object; only the Construction walk below
            // shares circularSafety.
            var lMeasured = base.GetMeasuredToys().ToList();
            //---------------------
            if (circularSafety == null)
                circularSafety = new RecursionSafety();
            // On a revisit only the base list is returned, so cyclic parent and child graphs
            // terminate.
            if (circularSafety.HaveBeenHereBefore(this))
                return lMeasured;
            // Push before the walk and Pop after it mark only the current path, so this bucket can
            // still be reached again through a separate branch.
            circularSafety.Push(this);
            //---------------------
            bool lCheckRealMeasures = false;
            var lParentCloudBundle = this.GetParent() as CloudBundle;
            // Nested constructions count only in two roles: as the parent CloudBundle's
            // clipping-plane bucket, or as one of a parent Alignment's input cubbies.
            if (lParentCloudBundle != null
                && ReferenceEquals(lParentCloudBundle.GetClippingPlaneBucket(), this))
                lCheckRealMeasures = true;

            var lParentAlignment = this.GetParent() as Alignment;
            if (lParentAlignment != null)
            {
                var inputs = lParentAlignment.GetInputCubbies();
                foreach (var lAlignmentCubby in inputs)
                    if (ReferenceEquals(lAlignmentCubby.GetToy(), this))
                    {
                        lCheckRealMeasures = true;
                        break;
                    }
            }

            if (lCheckRealMeasures)
            {
                // Drilling into containers means Constructions nested inside drillable
                // sub-containers contribute as well.
                var lInnerConstructions = GetSpecificChildToysAndDrillContainers<Construction>();
                foreach (var tConstruction in lInnerConstructions)
                    lMeasured.AddRange(tConstruction.GetMeasuredToys(circularSafety));
            }

            circularSafety.Pop();
            return lMeasured;
        }

        public int GetMeasurementCount()
        {
            // Counts TargetToy children, including those inside drillable containers.
            return GetSpecificChildToysAndDrillContainers<TargetToy>().Count;
        }

        public override GARSALIA.Data.Framework.Cubby MakePrescribedChild(int id)
        {
            // Any int is cast, and ids that are not listed below fall through to the base.
            StockChildIds lTypedId = (StockChildIds)id;
            GARSALIA.Data.Framework.Cubby newChild = null;
            switch (lTypedId)
            {
                // Each stock id here gets a new child InputBucket with a localized name, attached
                // through AddChild.
                case StockChildIds.PrimaryAxis:
                    {
                        newChild = new Cubby(new InputBucket() { Name = Strings.Primary_Axis }, id);
                        AddChild(newChild, true);
                    }
                    break;
                case StockChildIds.SecondaryAxis:
                    {
                        newChild = new Cubby(new InputBucket() { Name = Strings.Secondary_Axis }, id);
                        AddChild(newChild, true);
                    }
                    break;
                case StockChildIds.Origin:
                    {
                        newChild = new Cubby(new InputBucket() { Name = Strings.Origin }, id);
                        AddChild(newChild, true);
                    }
                    break;
                case StockChildIds.CAD:
                    {
                        newChild = new Cubby(new InputBucket() { Name = Strings.CAD_or_Mesh }, id);
                        AddChild(newChild, true);
                    }
                    break;
                case StockChildIds.Measurement:
                    {
                        newChild = new Cubby(new InputBucket() { Name = Strings.Measurements }, id);
                        AddChild(newChild, true);
                    }
                    break;
                case StockChildIds.CutPlaneBucket:
                    {
                        newChild = new Cubby(new InputBucket() { Name = Strings.Cut_Planes }, id);
                        AddChild(newChild, true);
                    }
                    break;
            }
            if (newChild == null)
                newChild = base.MakePrescribedChild(id);

            return newChild;
        }

        public bool AreAnyPhysicalInputsInvalid(List<Toy> inputToys = null)
        {
            // An explicit list replaces the bucket's own children. Only PhysicalToy entries are
            // checked, so an empty list, or one with no physical toys, gives false.
            var inputs = inputToys ?? GetChildToysAndDrillContainers();
            if (inputs == null)
                return false;

            return inputs.OfType<PhysicalToy>().Any((physical) => !physical.Valid);
        }

        public static List<CloudToy> GetCloudsForAnalysis(List<Toy> inputToys, bool onlyRaw = false)
        {
            List<CloudToy> lResults = new List<CloudToy>();
            // A null input gives an empty list, never null.
            if (inputToys == null)
                return lResults;

            //for cloud bundles we select the voxel reduced reference cloud, or the raw if there is
            foreach (var tBundle in inputToys.GetSpecificToys<CloudBundle>())
            {
                // With onlyRaw, the raw scan passes are taken. Otherwise the voxel-reduced cloud
                // is preferred, and raw passes are used only when it is null.
                if (onlyRaw)
                {
                    var lRaw = tBundle.GetRawScanPasses(true);
                    if (lRaw != null)
                        lResults.AddRange(lRaw);
                }
                else
                {
                    var lReduced = tBundle.GetVoxelReducedCloud();
                    if (lReduced != null)
                    {
                        lResults.Add(lReduced);
                    }
                    else
                    {
                        var lRaw = tBundle.GetRawScanPasses(true);
                        if (lRaw != null)
                            lResults.AddRange(lRaw);
                    }
                }
            }

            // Clouds passed in directly are appended after the bundle clouds.
            var lDirectClouds = inputToys.GetSpecificToys<CloudToy>();
            if (lDirectClouds.Count > 0)
                lResults.AddRange(lDirectClouds);

            foreach (var tCloud in lResults)
                logger.Debug($"    cloud: {tCloud}");

            return lResults;
        }

        //=========================================================================================
        public (List<PointToy> ptToyList, List<NPoint> cloudPointList) GetPointsForExport()
        {
            var lBinContents = GetChildToysAndDrillContainers();
            if (lBinContents == null)
                return (null, null);

            // Point toys and reducible points take priority; if any are found, clouds are not
            // consulted.
            var lPoints = DataExtractionHelpers.ExtractPointsOrReduciblePoints(lBinContents);
            if (lPoints.Any())
                return (lPoints, null);

            //check for clouds
            var lClouds = lBinContents.GetSpecificToys<CloudToy>();
            var lPressedPoints = new List<NPoint>();
            foreach (var lCloud in lClouds)
            {
                var lShotPoints = lCloud.GetPointsForExport();
                // Clouds whose export has a null or empty point list are skipped.
                if (lShotPoints.cloudPointList?.Any() ?? false)
                    lPressedPoints.AddRange(lShotPoints.cloudPointList);
            }

            if (lPressedPoints.Any())
                return (null, lPressedPoints);
            //--------------------------------------------
            return (null, null);
        }   //--------------------------------------

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InputBucket");
    }
}
