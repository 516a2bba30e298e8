/*
 * Drives the Reshaper meshing, feature-extraction and CAD-alignment providers through
 * ProviderStubHub and checks their failed results. Init returns false, meshing and plane fits fail
 * with empty results, and alignments fail with an identity transform or a count of 0. Two paths
 * are expected to succeed: averaging deviation values onto mesh vertices, and filling filtered and
 * edge clouds from a cloud without stripe data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.CADAlignment;
using GARSALIA.CADAlignment.Reshaper;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Meshing;
using GARSALIA.Meshing.Reshaper;
using GARSALIA.Reshaper.Common;
using Xunit;
using ZalviRio.Cloud;

namespace Reshaper.Tests
{
    /// <summary>
    /// The Reshaper providers as the start installs them into ProviderStubHub. The kernel stand-in has no
    /// licence, so every job stops behind the kernel's refusal; these tests follow each provider's failed path.
    /// </summary>
    public class ReshaperProviderTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this constructor fills the static
        /// ProviderStubHub before every test reads it.
        /// </summary>
        public ReshaperProviderTests()
        {
            ProviderStubHub.MeshingOperations = MeshingOperationsFactoryReshaper.GetInstance();
            ProviderStubHub.FeatureExtractionProvider = FeatureExtractionProviderFactoryReshaper.GetInstance();
            ProviderStubHub.CADAlignment = CADAlignmentFactoryReshaper.GetInstance();
        }

        /// <summary>A 10 x 10 grid of points on the plane z = 0, spacing 1.</summary>
        private static List<NPoint> PlanePoints()
        {
            // Index i becomes x = i % 10 and y = i / 10, so i = 37 gives (7, 3, 0), and the list
            // holds 100 points.
            return Enumerable.Range(0, 100).Select(i => new NPoint(i % 10, i / 10, 0)).ToList();
        }

        /// <summary>One triangle (3, 0, 1, 2) over the first three vertices given.</summary>
        private static NMesh Triangle(params NPoint[] vertices)
        {
            NMesh mesh = new NMesh();
            foreach (NPoint v in vertices)
            {
                mesh.Vertices.Add(v);
                // One +z normal per vertex keeps Normals as long as Vertices, including any vertex
                // past the third that no face uses.
                mesh.Normals.Add(new NVector(0, 0, 1));
            }
            mesh.Faces.AddRange(new[] { 3, 0, 1, 2 });
            return mesh;
        }

        [Fact]
        public async Task KernelLicenceRefusalIsReportedOnEveryInit()
        {
            IMeshingOperations meshing = ProviderStubHub.MeshingOperations;
            Assert.False(await meshing.Init());
            // A later call activates again and reports the refusal, not success.
            Assert.False(await meshing.Init());
        }

        [Fact]
        public void MeshingACloudFailsBehindTheKernel()
        {
            IMeshPassAccumulator accumulator = ProviderStubHub.MeshingOperations.CreatePassAccumulator(new MeshCreationGridSettings());
            NValueMesh mesh = new NValueMesh();
            string reason = "";
            // With 100 points the call gets past the point-count check and fails in the algorithm,
            // setting reason to the Mesh_algorithm_failed key and leaving mesh without vertices.
            Assert.False(accumulator.CreateGeneralMesh(PlanePoints(), 2.0, 1.0, true, ref mesh, ref reason, null));
            Assert.Equal(Strings.GetKey(() => Strings.Mesh_algorithm_failed), reason);
            Assert.Empty(mesh.Vertices);

            // Under 20 points nothing is meshed.
            Assert.False(accumulator.CreateGeneralMesh(PlanePoints().Take(19).ToList(), 2.0, 1.0, true, ref mesh, ref reason, null));
            // The same reason variable is reused, so this checks that the second call overwrote
            // the earlier key.
            Assert.Equal(Strings.GetKey(() => Strings.Insufficient_Data), reason);
        }

        [Fact]
        public void MeshingScannedPassesGivesNoMeshBehindTheKernel()
        {
            IMeshPassAccumulator accumulator = ProviderStubHub.MeshingOperations.CreatePassAccumulator(new MeshCreationGridSettings());
            NScannedPointCloud pass = new NScannedPointCloud();
            for (int line = 0; line < 5; line++)
            {
                // Five scan lines of ten points each, at y = line, each with a scanner frame at
                // (5, line, 100) and axis (0, 0, 1).
                pass.AddScanLine(new NScanLine
                {
                    points = Enumerable.Range(0, 10).Select(i => new NPoint(i, line, 0)).ToList(),
                    scannerFrame = new NTransform(new NVector(5, line, 100), new NUnitVector(0, 0, 1))
                });
            }
            // Adding the pass is expected to succeed; the failure shows up only when GetOutputMesh
            // is asked for the mesh.
            Assert.True(accumulator.AddPassToAccumulator(pass, null));
            NValueMesh mesh = new NValueMesh();
            Assert.False(accumulator.GetOutputMesh(mesh, null));
            Assert.Empty(mesh.Vertices);
        }

        [Fact]
        public void DeviationsAreAveragedOntoTheNearestVertexAndCoincidentOnes()
        {
            // Vertices 0 and 3 coincide; vertex 2 gets no point.
            NMesh mesh = Triangle(new NPoint(0, 0, 0), new NPoint(10, 0, 0), new NPoint(0, 10, 0), new NPoint(0, 0, 0));
            List<NPoint> pts = new List<NPoint> { new NPoint(0.1, 0, 0), new NPoint(-0.1, 0, 0), new NPoint(9, 0, 0) };
            // Worked through: (0.1,0,0) and (-0.1,0,0) are both nearest the position (0,0,0),
            // which gives (0.2 + 0.4) / 2 = 0.3 for vertices 0 and 3 alike. (9,0,0) is nearest
            // vertex 1 at (10,0,0), which gives -1.0. Vertex 2 receives no point and stays NaN.
            CreateMeshResult result = ProviderStubHub.MeshingOperations.AssociateDeviationValuedPointsWithMesh(mesh, pts, new List<double> { 0.2, 0.4, -1.0 });

            Assert.True(result.Successful);
            // There is one value per mesh vertex, including the fourth vertex that the face does
            // not use.
            Assert.Equal(4, result.MeshResult.Values.Count);
            Assert.Equal(0.3, result.MeshResult.Values[0], 12);
            Assert.Equal(-1.0, result.MeshResult.Values[1], 12);
            Assert.True(double.IsNaN(result.MeshResult.Values[2]));
            Assert.Equal(0.3, result.MeshResult.Values[3], 12);
        }

        [Fact]
        public void ExtractingAPlaneFromACloudFailsBehindTheKernel()
        {
            NPointCloud cloud = new NPointCloud { Points = PlanePoints() };
            GeometryExtractionResult result = ProviderStubHub.FeatureExtractionProvider.ExtractPlaneFromCloud(null, cloud, new NPoint(5, 5, 0), 0.1, 10, null);

            Assert.False(result.Successful);
            // The failed result still carries a BoundedPlane object rather than null.
            Assert.IsType<BoundedPlane>(result.GeometryResult);
            // The plane-based extractions hand back null when the plane fit fails.
            Assert.Null(ProviderStubHub.FeatureExtractionProvider.ExtractCirclesFromCloudPlane(null, cloud, new NPoint(5, 5, 0), 0.1));
        }

        [Fact]
        public void CloudToCADAlignmentFailsBehindTheKernel()
        {
            NMesh cad = Triangle(new NPoint(0, 0, 0), new NPoint(10, 0, 0), new NPoint(0, 10, 0));
            // The CAD side is a single triangle and the cloud is the 10 x 10 grid; on failure the
            // returned transform is expected to be the identity.
            CADAlignmentResults result = ProviderStubHub.CADAlignment.DoCloudToCADAlignment(null, cad, PlanePoints(), 0.5, 0, 2);

            Assert.False(result.Success);
            Assert.True(result.Result.IsIdentity());
        }

        [Fact]
        public void CloudToCloudAlignmentFailsWhenTheKernelFitIsRefused()
        {
            // The second cloud is the first shifted by 1 in x, so a successful fit would have a
            // known answer; here it must fail with a Count of 0.
            List<NPoint> moved = PlanePoints().Select(p => new NPoint(p.x + 1, p.y, p.z)).ToList();
            CADAlignmentResults result = ProviderStubHub.CADAlignment.DoCloudToCloudAlignment(null, PlanePoints(), moved, 0.5, 0);

            Assert.False(result.Success);
            Assert.Equal(0, result.Count);
        }

        [Fact]
        public void ACloudWithoutStripeDataFillsTheCallersFilteredAndEdgeClouds()
        {
            NScannedPointCloud cloud = new NScannedPointCloud();
            cloud.AddPoints(PlanePoints());
            MGCloud filtered = new MGCloud();
            MGCloud edge = new MGCloud();

            // The caller creates both output clouds and they are filled in place. Each must end up
            // holding all 100 input points.
            Assert.True(Operations.ConvertNScannedPointCloudToFilteredAndEdgeCloud(cloud, new ScanPassAccumulatorOptions(), 0, 0, filtered, edge));
            Assert.Equal(100ul, (ulong)filtered.GetNumber());
            Assert.Equal(100ul, (ulong)edge.GetNumber());
        }
    }
}
