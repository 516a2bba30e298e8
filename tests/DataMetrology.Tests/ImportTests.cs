/*
 * Tests importing text point files and binary PSL scan files into a building. Each test instance
 * gets its own temporary folder, created in the constructor and deleted with all its contents in
 * Dispose, and writes its input files there. Text imports share one CSV layout from MillimetreCsv
 * and go through the building's ImportFile. PSL files are generated in memory by PslFile and read
 * by the scan-line importer. In one test they are also carried through a ScanBuffer into a
 * measured cloud.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Import;
using Xunit;

namespace DataMetrology.Tests
{
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// The GUID in N format adds 32 hex digits without hyphens, so separate test instances
        /// never share a folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "DataMetrologyTests_" + Guid.NewGuid().ToString("N"));

        public ImportTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// One header line is skipped, and each remaining line is read as name, x, y, z in
        /// millimetres.
        /// </summary>
        private static FileParseDetails MillimetreCsv(ImportType type) => new FileParseDetails
        {
            ImportType = type,
            DelimeterType = DelimeterType.Comma,
            LinesToSkip = 1,
            FieldsToImport = new List<ImportField> { ImportField.Name, ImportField.X, ImportField.Y, ImportField.Z },
            FileUnits = new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Millimeter },
        };

        [Fact]
        public void TextPointFile_BecomesAPointGroupInBuildingUnits_CommentsAndBadLinesLeftOut()
        {
            var path = Path.Combine(dir, "points.csv");
            // P1 and P2 are valid. The comment line, P3 with its non-numeric x, and the blank line
            // are expected to be left out, while P4 after the blank line is still read.
            File.WriteAllText(path, "name,x,y,z\nP1,25.4,0,0\n# a comment\nP2,0,50.8,-25.4\nP3,abc,1,2\n\nP4,1,2,3\n");
            var bld = TestBuilding.New();

            var cubbies = bld.ImportFile(path, MillimetreCsv(ImportType.Points), new ImportTargetOptions());

            var group = (PointGroupToy)cubbies[0].GetToy();
            Assert.Equal("points.csv", group.Name);
            var points = group.GetSpecificChildToysAndDrillContainers<PointToy>().ToDictionary(p => p.Name);
            // Sorted because Dictionary enumeration order is not guaranteed.
            Assert.Equal(new[] { "P1", "P2", "P4" }, points.Keys.OrderBy(k => k));
            TestBuilding.Near(new NVector(1, 0, 0), points["P1"].Point);   // the building works in inches
            // 50.8 mm and -25.4 mm become 2 and -1 inches.
            TestBuilding.Near(new NVector(0, 2, -1), points["P2"].Point);
        }

        [Fact]
        public void TextPointFile_AsPointFeatures_MakesOnePointFeaturePerLineWithItsNominal()
        {
            var path = Path.Combine(dir, "features.csv");
            File.WriteAllText(path, "name,x,y,z\nA,25.4,25.4,0\nB,0,0,254\n");
            var bld = TestBuilding.New();

            var cubbies = bld.ImportFile(path, MillimetreCsv(ImportType.PointFeatures), new ImportTargetOptions());

            var features = cubbies.Select(c => c.GetToy()).OfType<GeometryConstruction>().ToList();
            Assert.Equal(new[] { "A", "B" }, features.Select(f => f.Name));
            // B's 254 mm in z is 10 inches, held by the nominal of the second feature.
            TestBuilding.Near(new NVector(0, 0, 10), ((PointToy)features[1].GetNominal()).Point);
        }

        [Fact]
        public void CancelledImport_ReturnsNull_AndAddsNothing()
        {
            var path = Path.Combine(dir, "cancelled.csv");
            File.WriteAllText(path, "name,x,y,z\nP1,1,2,3\n");
            var bld = TestBuilding.New();
            int before = bld.Root.GetAllDescendents(false, false).Count;
            var cancel = new System.Threading.CancellationTokenSource();
            // The token is cancelled before ImportFile runs, so the import must stop and leave the
            // tree's descendant count unchanged.
            cancel.Cancel();

            Assert.Null(bld.ImportFile(path, MillimetreCsv(ImportType.Points), new ImportTargetOptions(), null, cancel));
            Assert.Equal(before, bld.Root.GetAllDescendents(false, false).Count);
        }

        /// <summary>A PSL file: 0x200-byte header, then per pass a 0x40 header and per line a 0x40 header plus float triples.</summary>
        private static byte[] PslFile(params NVector[][][] passes)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            var header = new byte[0x200];
            Encoding.ASCII.GetBytes("PSLF").CopyTo(header, 0);
            BitConverter.GetBytes(passes.Length).CopyTo(header, 136);
            w.Write(header);
            foreach (var pass in passes)
            {
                // Each pass header starts with its line count, and each line header starts with
                // its point count followed by three floats. The points come after each line
                // header.
                var passHeader = new byte[0x40];
                BitConverter.GetBytes(pass.Length).CopyTo(passHeader, 0);
                w.Write(passHeader);
                foreach (var line in pass)
                {
                    var lineHeader = new byte[0x40];
                    BitConverter.GetBytes(line.Length).CopyTo(lineHeader, 0);
                    BitConverter.GetBytes(0f).CopyTo(lineHeader, 4);
                    BitConverter.GetBytes(0f).CopyTo(lineHeader, 8);
                    BitConverter.GetBytes(1f).CopyTo(lineHeader, 12);
                    w.Write(lineHeader);
                    foreach (var p in line)
                    {
                        // Coordinates are written as 4-byte floats, so each point takes 12 bytes.
                        w.Write((float)p.x);
                        w.Write((float)p.y);
                        w.Write((float)p.z);
                    }
                }
            }
            return ms.ToArray();
        }

        [Fact]
        public void PslScanFile_IsReadIntoOneCloudPerPass_WithItsScanLinesAndExtents()
        {
            var path = Path.Combine(dir, "scan.psl");
            // Two passes: the first has lines of 2 and 3 points, the second a single line with one
            // point.
            File.WriteAllBytes(path, PslFile(
                new[] { new[] { new NVector(0, 0, 0), new NVector(1, 0, 0) }, new[] { new NVector(0, 1, 0), new NVector(1, 1, 0), new NVector(2, 1, 0) } },
                new[] { new[] { new NVector(-1, 5, 2) } }));

            var importer = new LanroVelScanLineImporter();
            Assert.True(importer.ImportPSLFile(path));

            Assert.Equal(2, importer.Scans.Count);
            Assert.Equal(new[] { 2, 3 }, importer.Scans[0].Lines.Select(l => l.points.Count));
            Assert.Equal(2.0, importer.Scans[0].Lines[1].points[2].x);
            TestBuilding.Near(new NVector(1, 1, 0), importer.Scans[0].Lines[1].scannerFrame.GetTranslation());
            // The extents span both passes: x from -1 to 2, y from 0 to 5 and z from 0 to 2, where
            // -1, 5 and 2 come from the second pass's point.
            TestBuilding.Near(new NVector(-1, 0, 0), importer.ExtentsOfData.Min);
            TestBuilding.Near(new NVector(2, 5, 2), importer.ExtentsOfData.Max);
        }

        [Fact]
        public void ImportedPslPass_TransfersThroughAScanBufferIntoAMeasuredCloud()
        {
            var path = Path.Combine(dir, "pass.psl");
            File.WriteAllBytes(path, PslFile(new[] { new[] { new NVector(0, 0, 0), new NVector(1, 0, 0), new NVector(2, 0, 0) } }));
            var importer = new LanroVelScanLineImporter();
            Assert.True(importer.ImportPSLFile(path));
            var bld = TestBuilding.New();
            var inst = bld.AddTestInstrument("Scanner");
            var buffer = new ScanBuffer(inst);
            // The buffer holds the first pass's three points for the instrument until the building
            // transfers them.
            buffer.AddMeasuredCloudData(inst, importer.Scans[0], DateTime.Now);
            var cloud = (MeasuredCloudToy)bld.AddMeasuredPointCloud(bld.Root, "Pass 1").GetToy();

            Assert.True(bld.TransferMeasuredCloudData(cloud, buffer));
            Assert.Equal(3ul, cloud.ComputePointCount());
            // After a successful transfer the buffer reports no data left.
            Assert.False(buffer.HasData());
        }

        [Fact]
        public void CutShortPslFile_ReportsFailure()
        {
            var path = Path.Combine(dir, "short.psl");
            var bytes = PslFile(new[] { new[] { new NVector(0, 0, 0), new NVector(1, 0, 0) } });
            // Dropping the last 6 bytes leaves the final point with only half of its 12 bytes,
            // which the importer must report as a failure.
            File.WriteAllBytes(path, bytes.Take(bytes.Length - 6).ToArray());

            Assert.False(new LanroVelScanLineImporter().ImportPSLFile(path));
        }
    }
}
