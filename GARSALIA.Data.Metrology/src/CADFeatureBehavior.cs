/*
 * Builds a CAD surface feature by projecting measured points, or points taken from clouds, onto
 * the nominal CAD feature and keeping the signed distances. BuildIt reads the nominal and inputs
 * under the construction lock, projects at most 10000 query points, stores each projection in
 * ProjectionData and sets the construction's fit results and, for discrete points, a per-point
 * error set. GetCriteriaSetInFrame and GetLinearAndAngularErrors derive max, min and RMS criteria
 * and a linear error array from ProjectionData, so they reflect the last BuildIt.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CADFeatureBehavior : GeometryBehavior
    {

        public override MetrologyBuildingToy MakeToy()
        {
            return new CADFeatureToy();
        }

        public override string DescriptiveName => Strings.Surface;

        public GeometryConstructionBehaviorSettings TypedSettings => Settings as GeometryConstructionBehaviorSettings;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CADFeatureBehavior");

        /// <summary>
        /// Serializable projection results of the last build; cleared at the start of every BuildIt
        /// and read by the criteria and error methods.
        /// </summary>
        public GARSALIAByteableList<ProjectionDataByteable> ProjectionData = new GARSALIAByteableList<ProjectionDataByteable>();

        public CADFeatureBehavior()
        {
            Settings = new GeometryConstructionBehaviorSettings();
        }

        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {
            // Earlier results are cleared before any early return, so a failed build leaves no
            // stale criteria or errors.
            if (ProjectionData == null) ProjectionData = new GARSALIAByteableList<ProjectionDataByteable>();
            ProjectionData.Clear();
            construction.LastFitResults = null;
            construction.LastErrorSet = null;

            List<Toy> toysFromData;
            CADFeatureToy cadFeatureToy;
            lock (construction)
            {
                toysFromData = data.GetChildToysAndDrillContainers();
                cadFeatureToy = construction.GetNominal() as CADFeatureToy;
            }

            bool projectToCloud;
            // Any cloud input switches projection to cloud points, and invalid physical inputs
            // then no longer stop the build.
            var cloudData = InputBucket.GetCloudsForAnalysis(toysFromData, false);
            projectToCloud = cloudData.Count > 0;



            if (!projectToCloud && toysFromData != null && data.AreAnyPhysicalInputsInvalid(toysFromData))
            {
                return false;
            }

            //Convert measurement pts to NVector
            bool projectToVector;
            var measPoints = DataExtractionHelpers.ExtractPointsOrReduciblePoints(toysFromData);
            projectToVector = measPoints.Count > 0;
            // Discrete points are reduced to at most 10000 query positions.
            var queryPoints =
                measPoints
                    .Select(pointToy => pointToy.GetNVector()).ToList().GetLimitedSubset(10000).ToList();

            if (cadFeatureToy == null)
            {
                return false;
            }
            var cadTargets = new List<IProjectionTarget> { cadFeatureToy };

            // With clouds, at most 10000 clipped cloud points replace the discrete query points,
            // and projectToVector is cleared so no per-point error set is made. If no cloud point
            // remains, queryPoints is empty and the build fails below.
            if (projectToCloud)
            {
                projectToVector = false;
                //Use clouds to expand CAD
                var cloudPoints = CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(cloudData, 10000);
                if (cloudPoints.Count < 1)
                {
                    projectToCloud = false;
                }

                queryPoints = cloudPoints.Select(pt => pt.GetNVector()).ToList();
            }

            if (!queryPoints.Any())
            {
                return false;
            }
            List<ProbeOffsetCompensationBundle> resultBundles;
            ComparisonToy.PerformComparisonProjection(measPoints, projectToVector, queryPoints, cadTargets, out resultBundles);

            var projectionData = resultBundles.Select((probeOffsetCompensationBundle) => new ProjectionDataByteable(probeOffsetCompensationBundle));
            ProjectionData.ReplaceWith(projectionData);

            var errorList = ProbeOffsetHelper.GetSignedErrorList(resultBundles);
            if (errorList != null && errorList.Any())
            {
                construction.LastFitResults = new FitResults(errorList);
                if (projectToVector)
                {
                    ErrorSet errSet = new ErrorSet();
                    // Error items are matched to projection bundles by index; if any point lacks a
                    // bundle, the whole error set is dropped and LastErrorSet becomes null.
                    for (int i = 0; i < measPoints.Count; i++)
                    {
                        var pointToy = measPoints[i];

                        if (!resultBundles.HasIndex(i))
                        {
                            errSet = null;
                            break;
                        }

                        errSet.ErrorList.Add(new ErrorItem() { Name = pointToy.Name, SourceEntity = pointToy, Value = resultBundles[i].ProbeCompResult.signedDistance });
                    }
                    construction.LastErrorSet = errSet;

                    //if there are no points directions, make the vectogram to point towards the curvature center
                    parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(measPoints, cadFeatureToy);

                }

            }

            return true;
        }

        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            // Without a parent construction this returns null, not an empty set.
            if (parentConstruction == null)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            // Criteria use a nominal of 0. Example: distances -0.02, 0.01 and 0.03 give max 0.03,
            // min -0.02 and RMS about 0.022.
            var returnSet = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet();

            var d = ProjectionData?.Select(pd => pd.signedDistance)?.ToList();
            if (d != null && d.Any())
            {
                var max = new CriteriaLength(){ Name = Strings.Max, Tag = Criteria.Type.Max, Nominal = 0, Actual = d.Max()};
                max.ComputeDelta();
                returnSet.Items.Add(max);
                
                var min = new CriteriaLength(){ Name = Strings.Min, Tag = Criteria.Type.Min, Nominal = 0, Actual = d.Min()};
                min.ComputeDelta();
                returnSet.Items.Add(min);
                
                var crit = new CriteriaLength(){ Name = Strings.RMS, Tag = Criteria.Type.Rms, Nominal = 0, Actual = d.RMS()};
                crit.ComputeDelta();
                returnSet.Items.Add(crit);
            }

            return returnSet;
        }

        /// <summary>
        /// Signed distances become the linear errors and the angular array is empty; null is
        /// returned when the last build stored no projections.
        /// </summary>
        public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
        {
            var d = ProjectionData?.Select(pd => pd.signedDistance)?.ToArray();
            if (d != null && d.Any())
            {
                return new Tuple<double[], double[]>(d, new double[0]);
            }
            else
            {
                return null;
            }
        }

        public override List<System.Type> ValidGdtCheckTypesForBehavior()
        {
            return base.ValidGdtCheckTypesForBehavior();
        }

        /// <summary>
        /// Restores non-null Settings and ProjectionData when the deserialized state lacks them, so
        /// BuildIt and the criteria methods can use them directly.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();

            if (TypedSettings == null)
            {
                Settings = new GeometryConstructionBehaviorSettings();
            }

            if (ProjectionData == null) ProjectionData = new GARSALIAByteableList<ProjectionDataByteable>();
        }
    }
}
