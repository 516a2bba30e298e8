using System;
using System.Collections.Generic;
using System.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using GARSALIA.CAD;
using GARSALIA.CAD.HOOPSExchange;
using GARSALIA.Core;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using Xunit;

namespace CADExchange.Tests
{
    public class CADExchangeTests
    {
        static readonly UnitsProfile Mm = new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Millimeter };
        static string BlockFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "block.prc");

        static CADModel Import(string file = null)
        {
            var model = CADImporterFactoryHOOPSExchange.GetInstance().ImportCADFile(file ?? BlockFile, false, 0, Mm, false,
                new CADImportListenerTestDouble { CompletedEvent = new ManualResetEvent(false) }, () => new UnitlessPromptResult { Units = CADModelUnits.Inch }, out bool _);
            CADAnalysisFactoryHOOPSExchange.GetInstance().PrepareCADModelsForAnalysis(new[] { model }, new CancellationTokenSource());
            return model;
        }

        static string FacePath(CADModel model, int index)
        {
            model.EnumerateCADPaths(out var paths, out var types);
            return paths.Where(p => types[p] == 10).ElementAt(index);
        }

        /// <summary>The geometry exported as a feature to file, imported back.</summary>
        static CADModel ExportedAndImportedBack(GeometryBase geom, string file)
        {
            var bundle = new ExportBundle { Title = "features" };
            bundle.Items.Add(new ExportItemGeom { Name = "plane", Geom = geom });
            new ContainerConfiguration().WithAssembly(typeof(CADImporterFactoryHOOPSExchange).Assembly).CreateContainer().GetExport<ICADExporter>().ExportToCADFile(file, Mm, bundle, Mm);
            return Import(file);
        }

        [Fact]
        public void ImportGivesModelWithUnitsAndTree()
        {
            var model = Import();

            Assert.Equal(CADModelUnits.Millimeter, model.Units);
            Assert.Equal(CADModel.AnalysisPrepState.Success, model.PrepForAnalysisState);
            model.DumpModelTree(out var tree);
            Assert.Equal("ModelFile", tree[0].Split(' ')[0]);
            Assert.Equal(3, tree.Count(l => l.TrimStart().StartsWith("TopoFace")));
            Assert.Equal(1, model.GetNumBrepsAndPolyBreps());
        }

        [Fact]
        public void FileWithoutUnitsAsksForThem_AndNonModelFilesAreRefused()
        {
            var text = File.ReadAllText(BlockFile).Replace("\"Millimeter\"", "\"Unit\"");
            var file = Path.Combine(Path.GetTempPath(), "unitless.prc");
            File.WriteAllText(file, text);

            Assert.Equal(CADModelUnits.Inch, Import(file).Units);
            var importer = CADImporterFactoryHOOPSExchange.GetInstance();
            Assert.False(importer.FileIsSupported(Path.ChangeExtension(file, ".csv")));
            File.WriteAllText(Path.ChangeExtension(file, ".stp"), "not a model");
            Assert.False(importer.FileIsSupported(Path.ChangeExtension(file, ".stp")));
        }

        [Fact]
        public void ProjectPointsGivesClosestFacePointNormalAndEdgeFlag()
        {
            var model = Import();
            var inches = new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Inch };
            var pts = new[] { new NVector(2, 3, 9), new NVector(5, 10.5, 2), new NVector(-1, 3, 9) }
                .Select(p => new NVector(p).Scale(1 / 25.4)).ToList();

            var res = CADAnalysisFactoryHOOPSExchange.GetInstance().ProjectPointsToCADModels(new[] { model }, null, pts, inches, 2);

            Assert.True(res.Success);
            Assert.True(res.Results[0].ProjPoint.GetNVector().IsEqualWithinTolerance(new NVector(2, 3, 5).Scale(1 / 25.4), 1e-9));
            Assert.Equal(1, res.Results[0].ProjNormal.z, 9);
            Assert.False(res.Results[0].IsEdge);
            Assert.Equal(2.0 / 25.4, res.Results[1].ProjPoint.GetNVector().Distance(new NVector(5, 10, 2).Scale(1 / 25.4)), 9);
            Assert.True(res.Results[2].IsEdge);
            Assert.Same(model, res.Results[0].Model);
            Assert.Contains(res.FaceLoopMap.Keys, k => k.Item2 == res.Results[0].FeatPath);
        }

        [Fact]
        public void ExtractFeatureFromFaceSelection()
        {
            var model = Import();
            var holePath = FacePath(model, 2);

            var res = model.ExtractGeometryFromCAD(Mm, new NVector(7, 10, 1), holePath, false);

            var cyl = Assert.IsType<Cylinder>(res.SelectionGeometry);
            Assert.Equal(2, cyl.Radius, 9);
            Assert.Equal(5, cyl.Length, 9);
            Assert.True(res.SelectionPoint.IsEqualWithinTolerance(new NVector(7, 10, 1), 1e-9));
            Assert.True(res.FaceMesh.IsMeshValid());
            var edge = model.ExtractClosestEdgePointFromCADFaceSelection(Mm, new NVector(7, 10, 1), holePath);
            Assert.Equal(0, edge.EdgePoint.z, 9);
            var nominal = model.GetNominalForActualFeature(Mm, new Plane(new NVector(3, 3, 5.01), new NUnitVector(0, 0, 1)), 0.1);
            Assert.Equal(5, nominal.Item1.GetOrigin().z, 9);
        }

        [Fact]
        public void ReadPMIAndPoints()
        {
            var model = Import();

            var gdt = model.ExtractGDTFromCAD(Mm);
            var points = model.ExtractPointsFromCAD(new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Centimeter });

            Assert.IsType<GDTDatum>(gdt[0]);
            Assert.Equal(0.05, Assert.IsType<GDTCheckFlatness>(gdt[1]).Tolerance, 12);
            var pos = Assert.IsType<GDTCheckTruePosition>(gdt[2]);
            Assert.Equal(GDTMatMod.MMC, pos.Mod);
            Assert.Equal(GDTTruePositionZoneType.Cylindrical, pos.ZoneType);
            Assert.Same(gdt[0], pos.Datums.Single().Datum);
            Assert.True(points.Single().Coord.IsEqualWithinTolerance(new NVector(0.1, 0.2, 0.3), 1e-12));
        }

        [Fact]
        public void ExportWritesModelAndPointsThatImportBack()
        {
            var model = Import();
            var exporter = new ContainerConfiguration().WithAssembly(typeof(CADImporterFactoryHOOPSExchange).Assembly).CreateContainer().GetExport<ICADExporter>();
            var bundle = new ExportBundle { Title = "out" };
            bundle.Items.Add(new ExportItemCAD { Name = "block", Model = model });
            bundle.Items.Add(new ExportItemPoint { Name = "pt", Pt = new NVector(1, 1, 1) });
            var file = Path.Combine(Path.GetTempPath(), "export.stp");

            exporter.ExportToCADFile(file, new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Inch }, bundle, new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Centimeter });

            var back = Import(file);
            Assert.Equal(CADModelUnits.Centimeter, back.Units);
            Assert.Contains(back.ExtractPointsFromCAD(Mm), p => p.Name == "pt" && p.Coord.IsEqualWithinTolerance(new NVector(25.4, 25.4, 25.4), 1e-9));
            var top = back.ExtractGeometryFromCAD(Mm, new NVector(2, 3, 9), null, false);
            Assert.Equal(5, top.SelectionPoint.z, 9);
        }

        [Fact]
        public void ExportedPlaneImportsBackAsAPlaneWithItsOutline()
        {
            var plane = new BoundedPlane(new Plane(new NVector(1, 2, 5), new NUnitVector(0, 0, 1)));
            plane.SetBoundingPoints(10, 20);

            var back = ExportedAndImportedBack(plane, Path.Combine(Path.GetTempPath(), "plane.stp"));

            var face = back.ExtractGeometryFromCAD(Mm, new NVector(3, 4, 9), FacePath(back, 0), false);
            var backPlane = Assert.IsType<BoundedPlane>(face.SelectionGeometry);
            Assert.Equal(5, backPlane.GetOrigin().z, 9);
            Assert.Equal(1, backPlane.GetNormal().z, 9);
            // a point past the outline's edge (x from -4 to 6) lands on that edge
            var res = CADAnalysisFactoryHOOPSExchange.GetInstance().ProjectPointsToCADModels(new[] { back }, null, new List<NVector> { new NVector(20, 2, 9) }, Mm, 1);
            Assert.True(res.Results[0].ProjPoint.GetNVector().IsEqualWithinTolerance(new NVector(6, 2, 5), 1e-9));
        }

        [Fact]
        public void PlaneExtractedFromAFaceExportsWithTheFaceOutline()
        {
            var model = Import();
            var top = model.ExtractGeometryFromCAD(Mm, new NVector(3, 4, 9), FacePath(model, 0), false);

            var back = ExportedAndImportedBack(top.SelectionGeometry, Path.Combine(Path.GetTempPath(), "extracted.prc"));

            // the top face spans x 0..10, y 0..20: a point past its far corner lands on that corner
            var res = CADAnalysisFactoryHOOPSExchange.GetInstance().ProjectPointsToCADModels(new[] { back }, null, new List<NVector> { new NVector(20, 30, 9) }, Mm, 1);
            Assert.True(res.Results[0].ProjPoint.GetNVector().IsEqualWithinTolerance(new NVector(10, 20, 5), 1e-9));
        }

        [Fact]
        public void DeletedFaceIsGoneAfterReload_AndModelSurvivesSerialization()
        {
            var model = Import();
            var topPath = FacePath(model, 0);

            Assert.True(model.DeleteFacesFromModel(new List<string> { topPath }, new CancellationTokenSource()));
            var res = model.ExtractGeometryFromCAD(Mm, new NVector(2, 3, 9), null, false);
            Assert.IsType<Cylinder>(res.SelectionGeometry); // the hole wall is now closest
            var file = Path.Combine(Path.GetTempPath(), "saved.prc");
            Assert.True(model.ExportToFile(file, new CADModel.ExportToFileOptions()));
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, model);
            stream.Position = 0;
            var copy = (CADModel)formatter.Deserialize(stream);

            Assert.Equal(CADModel.AnalysisPrepState.Success, copy.PrepForAnalysisState);
            copy.DumpModelTree(out var tree);
            Assert.Equal(2, tree.Count(l => l.TrimStart().StartsWith("TopoFace")));
            Assert.DoesNotContain("\"Top\"", File.ReadAllText(file));
        }
    }
}
