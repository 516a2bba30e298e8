/*
 * Checks three analyses end to end: a comparison of measured points against a reference plane, the
 * same comparison giving a vector group with outlier rejection, and a cross section of a point
 * cloud against a CAD model. Each test builds a TestBuilding and wires reference and input items
 * into the analysis's buckets by wrapping them in Cubby objects. It then flags the analysis with
 * OnThingChanged and runs Sweep before asserting. The cross-section test puts a stub CAD provider
 * into the static ProviderStubHub slot and restores the previous one in a finally block, because
 * every test in the process shares that slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Xunit;

namespace DataMetrology.Tests
{
    public class AnalysisTests
    {
        [Fact]
        public void Comparison_GivesTheSignedDeviationsOfMeasuredPointsFromAReferencePlane()
        {
            var bld = TestBuilding.New();
            var inst = bld.AddTestInstrument("Tracker");
            var reference = new PlaneToy();
            bld.AddToy(bld.Root, "Floor", reference);
            // Normal (0,0,1) with offset 0 makes the reference the z = 0 plane, so each
            // measurement's signed deviation is just its z value.
            reference.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(0, 0, 1), 0);

            var comparison = bld.AddComparisonToy(bld.Root, "Floor deviation", new ComparisonToy()).Toy<ComparisonToy>();
            comparison.GetReferenceBucket().AddChild(new Cubby(reference));
            // The z values 0.25, -0.5 and 0.1 are the expected deviations. The statistics below
            // take -0.5 as the minimum and 0.25 as the maximum, so MinMagnitude is signed rather
            // than absolute.
            bld.AddMeasurement(comparison.GetInputBucket(), "m1", new ObservationXyz { Measurement = new NVector(1, 0, 0.25) }, inst);
            bld.AddMeasurement(comparison.GetInputBucket(), "m2", new ObservationXyz { Measurement = new NVector(0, 3, -0.5) }, inst);
            bld.AddMeasurement(comparison.GetInputBucket(), "m3", new ObservationXyz { Measurement = new NVector(-2, 1, 0.1) }, inst);
            // Flagging the comparison lets the following Sweep recompute it from the reference and
            // inputs just added.
            bld.OnThingChanged(comparison);
            bld.Sweep();

            Assert.True(comparison.ComputationValid, comparison.ReasonComputationIsInvalid);
            Assert.Equal(3, comparison.Statistics.Count);
            Assert.Equal(-0.5, comparison.Statistics.MinMagnitude, 6);
            Assert.Equal(0.25, comparison.Statistics.MaxMagnitude, 6);
            Assert.Equal(3ul, comparison.GetColoredCloud().ComputePointCount());   // the default output: a cloud coloured by deviation
        }

        [Fact]
        public void VectorGroup_TagsEachVectorWithThePointItCameFrom_WhenAnOutlierIsRejected()
        {
            var bld = TestBuilding.New();
            var inst = bld.AddTestInstrument("Tracker");
            var reference = new PlaneToy();
            bld.AddToy(bld.Root, "Floor", reference);
            reference.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(0, 0, 1), 0);

            var comparison = bld.AddComparisonToy(bld.Root, "Floor deviation", new ComparisonToy()).Toy<ComparisonToy>();
            comparison.Settings.DesiredOutput = ComparisonSettings.OutputMode.VectorGroup;
            comparison.Settings.RejectOutliers = true;
            // With a tolerance of 1, the point at z = 5 (deviation 5) falls outside and is
            // dropped, while -0.5 and 0.1 stay within it.
            comparison.Settings.OutlierRejectionTolerance = 1;
            comparison.GetReferenceBucket().AddChild(new Cubby(reference));
            bld.AddMeasurement(comparison.GetInputBucket(), "far", new ObservationXyz { Measurement = new NVector(1, 0, 5) }, inst);
            bld.AddMeasurement(comparison.GetInputBucket(), "m2", new ObservationXyz { Measurement = new NVector(0, 3, -0.5) }, inst);
            bld.AddMeasurement(comparison.GetInputBucket(), "m3", new ObservationXyz { Measurement = new NVector(-2, 1, 0.1) }, inst);
            bld.OnThingChanged(comparison);
            bld.Sweep();

            Assert.True(comparison.ComputationValid, comparison.ReasonComputationIsInvalid);
            // "far" lies 5 off the floor and is rejected; the other two keep their own names.
            Assert.Equal(new[] { "m2", "m3" }, comparison.GetVectorGroup().GetSourceEntities().Select(s => (s as Toy)?.Name));
        }

        /// <summary>A CAD model standing for the plane z = 0.</summary>
        [Serializable]
        private sealed class FloorModel : CADModel
        {
        }

        /// <summary>Projects onto the z = 0 plane of every FloorModel, as a CAD kernel would onto its faces.</summary>
        private sealed class FloorAnalysis : ICADAnalysis
        {
            public double GeomExtractMaxTolInches { get; set; }

            public void FlushCachedData() { }

            public void PrepareCADModelsForAnalysis(IEnumerable<CADModel> cadModels, CancellationTokenSource CancelToken) { }

            public CADModel CreateCADModelFromFaces(IEnumerable<CADModelEntity> sourceFaces, out CADAnalysisErrorCode errCode)
            {
                // Reports a failure code and no model for any faces.
                errCode = CADAnalysisErrorCode.FailedToCreateCADModelFromFaces;
                return null;
            }

            /// <summary>
            /// Each point is dropped straight onto z = 0 with a +z normal, so a point's signed
            /// distance to the model equals its z. First throws if no FloorModel is among the
            /// models, and the plane, units, thread count and token are not used.
            /// </summary>
            public PointProjectionResults ProjectPointsToCADModels(IEnumerable<CADModel> cadModels, Plane intersectPlane,
                IEnumerable<NVector> pts, UnitsProfile ptsUnits, int numThreads, CancellationTokenSource cancelToken = null)
            {
                var model = cadModels.OfType<FloorModel>().First();
                return new PointProjectionResults
                {
                    Success = true,
                    Results = pts.Select(p => new PointProjectionResult
                    {
                        GotPoint = true, ProjPoint = new NPoint(p.x, p.y, 0),
                        GotNormal = true, ProjNormal = new NPoint(0, 0, 1),
                        Model = model,
                    }).ToList(),
                };
            }
        }

        [Fact]
        public void CrossSection_CutsTheCloudWithItsPlane_AndGivesWhiskersToTheCADSurface()
        {
            var previous = ProviderStubHub.CADAnalysis;
            // The CAD provider is a process-wide static, so the previous one is kept here and put
            // back in the finally block even when an assertion throws.
            ProviderStubHub.CADAnalysis = new FloorAnalysis();
            try
            {
                var bld = TestBuilding.New();
                var cloud = bld.AddNonMeasuredPointCloud(bld.Root, "Scan").Toy<CloudToy>();
                // An 11 by 11 grid with x and y from -5 to 5 at height 0.1 gives 121 points, 11 of
                // them in the x = 0 column.
                var grid = from x in Enumerable.Range(-5, 11) from y in Enumerable.Range(-5, 11) select new NPoint(x, y, 0.1);
                bld.AddCloudPoints(cloud, grid.ToList());
                var cad = new CADToy(new FloorModel());
                bld.AddToy(bld.Root, "Floor CAD", cad);
                var cutPlane = new PlaneToy();
                bld.AddToy(bld.Root, "Cut x=0", cutPlane);
                // Normal (1,0,0) with offset 0 puts the section plane at x = 0.
                cutPlane.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(1, 0, 0), 0);

                var csa = bld.AddCrossSectionAnalysis(bld.Root, "Section").Toy<CrossSectionAnalysis>();
                csa.GetNominalInputBucketOrAdd().AddChild(new Cubby(cad));
                csa.GetMeasurementInputBucketOrAdd().AddChild(new Cubby(cloud));
                csa.GetSectionPlaneInputBucketOrAdd().AddChild(new Cubby(cutPlane));
                bld.OnThingChanged(csa);
                bld.Sweep();

                Assert.True(csa.ComputationValid, csa.ReasonComputationIsInvalid);
                var cut = csa.GetSectionCuts().Single();
                Assert.True(cut.Valid);
                Assert.Same(cutPlane, cut.PlaneToyObject);
                Assert.Equal(11, cut.SignedMagnitudes.Count);   // only the grid column at x = 0 lies in the section
                // Each whisker runs from z = 0.1 down to the stub's projection at z = 0, hence
                // 0.1.
                Assert.All(cut.SignedMagnitudes, m => Assert.Equal(0.1, m, 6));
                Assert.All(cut.GetCloudSlice().GetClippedPointsInWorldFrame(), p => Assert.Equal(0.0, p.x, 6));
            }
            finally
            {
                ProviderStubHub.CADAnalysis = previous;
            }
        }
    }
}
