/*
 * Checks the CAD exchange layer against small model files read from a Data folder beside the test
 * binaries: import and analysis preparation, point projection, feature and edge extraction, PMI
 * and point reading, export with import back, face deletion with serialization, and feature
 * extraction into a building. Every model the tests use comes from Import, which imports with
 * millimetre settings and then prepares the model for analysis. Round-trip tests write to the temp
 * folder through ExportedAndImportedBack, or through an exporter found by composition, and read
 * the file back through Import.
 */
using System;
using System.Collections.Generic;
using System.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.CAD;
using GARSALIA.CAD.HOOPSExchange;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using Xunit;

namespace CADExchange.Tests
{
    public class CADExchangeTests
    {
        /// <summary>
        /// Millimetre profile used for import and for most extraction and export calls, so
        /// coordinates passed to and read from those calls are in millimetres, e.g. the block's top
        /// face at z 5.
        /// </summary>
        static readonly UnitsProfile Mm = new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Millimeter };
        static string BlockFile => DataFile("block.prc");
        /// <summary>
        /// Files resolve against the test run's base directory rather than the working directory,
        /// so the Data folder has to sit next to the test assembly.
        /// </summary>
        static string DataFile(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);

        /// <summary>
        /// Imports a model, block.prc by default, and prepares it for analysis before returning it.
        /// The listener double gets an unsignalled event and the unit prompt always answers Inch,
        /// so a file without stored units comes back in inches; the out flag from the import is
        /// dropped.
        /// </summary>
        static CADModel Import(string file = null)
        {
            var model = CADImporterFactoryHOOPSExchange.GetInstance().ImportCADFile(file ?? BlockFile, false, 0, Mm, false,
                new CADImportListenerTestDouble { CompletedEvent = new ManualResetEvent(false) }, () => new UnitlessPromptResult { Units = CADModelUnits.Inch }, out bool _);
            // Preparation gets a fresh token that is never cancelled; tests then expect
            // PrepForAnalysisState to be Success.
            CADAnalysisFactoryHOOPSExchange.GetInstance().PrepareCADModelsForAnalysis(new[] { model }, new CancellationTokenSource());
            return model;
        }

        /// <summary>A facade on a new building, made the active one, as FacadeManager.NewFacade makes it.</summary>
        static async Task<Facade> NewFacade()
        {
            // Container services are registered only while IoC.Current is null, so the aggregator,
            // notifier, dispatcher and facade manager are made at most once for as long as it
            // stays set.
            if (IoC.Current == null)
            {
                DryCannoli.Start();
                DryCannoli.DryContainer.RegisterInstance<IEventAggregator>(new EventAggregator());
                DryCannoli.DryContainer.RegisterInstance<IAppProjectNotify>(new AppProjectNotifier());
                DryCannoli.DryContainer.RegisterInstance<IDispatcher>(new ContextDispatcher());
                DryCannoli.DryContainer.RegisterInstance<IFacadeManager>(new FacadeManager());
            }
            var facade = new Facade(new MetrologyBuilding(), false);
            IoC.GetInstance<IFacadeManager>().AddFacade(facade);
            facade.SetRootCubby();
            facade.Initialize();
            // Replace lets each new facade take over the IFacade registration, so code resolving
            // IFacade gets the facade made last.
            DryCannoli.DryContainer.RegisterInstance<IFacade>(facade, IfAlreadyRegistered.Replace);
            await facade.WaitForBuildingChangeQueueToCatchUp();
            return facade;
        }

        /// <summary>
        /// Returns the index-th path, in EnumerateCADPaths order, whose type code is 10. Tests use
        /// index 0 for the block's top face and 2 for the hole wall, so a change in enumeration
        /// order changes which face they select; ElementAt throws when there are fewer such paths.
        /// </summary>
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
            // The exporter is found by composing the importer's assembly and asking it for its
            // ICADExporter. Both profiles are millimetres, so the geometry reads back with the
            // same numbers it was given, which the outline checks rely on.
            new ContainerConfiguration().WithAssembly(typeof(CADImporterFactoryHOOPSExchange).Assembly).CreateContainer().GetExport<ICADExporter>().ExportToCADFile(file, Mm, bundle, Mm);
            return Import(file);
        }

        [Fact]
        public void ImportGivesModelWithUnitsAndTree()
        {
            var model = Import();

            // Units come from the file itself; Import's Inch answer applies only when the file has
            // none, as the next test shows.
            Assert.Equal(CADModelUnits.Millimeter, model.Units);
            Assert.Equal(CADModel.AnalysisPrepState.Success, model.PrepForAnalysisState);
            model.DumpModelTree(out var tree);
            // The first dump line names the model file node. The block has three TopoFace lines,
            // the count the deletion test compares against.
            Assert.Equal("ModelFile", tree[0].Split(' ')[0]);
            Assert.Equal(3, tree.Count(l => l.TrimStart().StartsWith("TopoFace")));
            Assert.Equal(1, model.GetNumBrepsAndPolyBreps());
        }

        [Fact]
        public void FileWithoutUnitsAsksForThem_AndNonModelFilesAreRefused()
        {
            // Replacing every quoted Millimeter with Unit removes the stored units and leaves the
            // rest of the model readable; the fixed temp name means each run overwrites the last
            // run's file.
            var text = File.ReadAllText(BlockFile).Replace("\"Millimeter\"", "\"Unit\"");
            var file = Path.Combine(Path.GetTempPath(), "unitless.prc");
            File.WriteAllText(file, text);

            Assert.Equal(CADModelUnits.Inch, Import(file).Units);
            var importer = CADImporterFactoryHOOPSExchange.GetInstance();
            // The .csv path is refused without existing on disk, while the .stp file is written
            // with plain text first. Real .stp files import elsewhere in this class, so the
            // refusal there comes from the content, not the extension.
            Assert.False(importer.FileIsSupported(Path.ChangeExtension(file, ".csv")));
            File.WriteAllText(Path.ChangeExtension(file, ".stp"), "not a model");
            Assert.False(importer.FileIsSupported(Path.ChangeExtension(file, ".stp")));
        }

        [Fact]
        public void ProjectPointsGivesClosestFacePointNormalAndEdgeFlag()
        {
            var model = Import();
            var inches = new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Inch };
            // Points are written in millimetres and divided by 25.4 because the projection is
            // asked for in inches; (2, 3, 9) becomes about (0.0787, 0.1181, 0.3543).
            var pts = new[] { new NVector(2, 3, 9), new NVector(5, 10.5, 2), new NVector(-1, 3, 9) }
                .Select(p => new NVector(p).Scale(1 / 25.4)).ToList();

            // Results come back in the order of the input points, in inches, and each names the
            // model it hit.
            var res = CADAnalysisFactoryHOOPSExchange.GetInstance().ProjectPointsToCADModels(new[] { model }, null, pts, inches, 2);

            Assert.True(res.Success);
            // (2, 3, 9) drops straight onto the top face at z 5 mm, with the normal along +z and
            // no edge flag.
            Assert.True(res.Results[0].ProjPoint.GetNVector().IsEqualWithinTolerance(new NVector(2, 3, 5).Scale(1 / 25.4), 1e-9));
            Assert.Equal(1, res.Results[0].ProjNormal.z, 9);
            Assert.False(res.Results[0].IsEdge);
            // The second point is expected 2 mm from (5, 10, 2), compared in inches as 2 / 25.4,
            // about 0.0787.
            Assert.Equal(2.0 / 25.4, res.Results[1].ProjPoint.GetNVector().Distance(new NVector(5, 10, 2).Scale(1 / 25.4)), 9);
            // (-1, 3, 9) lies outside the block on the negative x side, so its closest point is on
            // a boundary edge.
            Assert.True(res.Results[2].IsEdge);
            Assert.Same(model, res.Results[0].Model);
            // FaceLoopMap keys are pairs whose second item is a feature path; the face hit by the
            // first point must be among them.
            Assert.Contains(res.FaceLoopMap.Keys, k => k.Item2 == res.Results[0].FeatPath);
        }

        [Fact]
        public void ExtractFeatureFromFaceSelection()
        {
            var model = Import();
            // Index 2 is the hole wall, which extraction reports as a cylinder with radius 2 mm
            // and length 5 mm.
            var holePath = FacePath(model, 2);

            var res = model.ExtractGeometryFromCAD(Mm, new NVector(7, 10, 1), holePath, false);

            var cyl = Assert.IsType<Cylinder>(res.SelectionGeometry);
            Assert.Equal(2, cyl.Radius, 9);
            Assert.Equal(5, cyl.Length, 9);
            Assert.True(res.SelectionPoint.IsEqualWithinTolerance(new NVector(7, 10, 1), 1e-9));
            Assert.True(res.FaceMesh.IsMeshValid());
            // The closest edge to the pick on the hole wall is found at z 0.
            var edge = model.ExtractClosestEdgePointFromCADFaceSelection(Mm, new NVector(7, 10, 1), holePath);
            Assert.Equal(0, edge.EdgePoint.z, 9);
            // A plane 0.01 mm above the top face, searched with tolerance 0.1, is matched to the
            // nominal top face at z 5; Item1 is the matched nominal.
            var nominal = model.GetNominalForActualFeature(Mm, new Plane(new NVector(3, 3, 5.01), new NUnitVector(0, 0, 1)), 0.1);
            Assert.Equal(5, nominal.Item1.GetOrigin().z, 9);
        }

        /// <summary>Extract multiple features from CAD, circles only, as the dialog's Extract runs it, with the command's size limits.</summary>
        [Fact]
        public async Task ExtractingCirclesMakesACircleConstructionAtEachCylinderRim()
        {
            var facade = await NewFacade();
            var bld = facade.Building;
            // One model stored in millimetres and one in inches are added to the root, so the
            // extraction is checked on both sources of units.
            var toys = new[] { "mm-part.prc", "inch-part.prc" }.Select(f => new CADToy(Import(DataFile(f)))).ToList();
            toys.ForEach(t => bld.AddToy(bld.Root, "CAD", t));

            // Runs the command on both CAD toys at once. The assertions look for its constructions
            // anywhere below the root.
            await new ExtractManyGeometriesFromCadCommand(facade, toys, true, .25, 5, false, .5, 2, .25, 5).Run();

            // in the building's inches: the 12 mm bore's rims (z 0 and 20 mm) and the 0.75 in shaft's (z 0 and 3 in)
            var circles = bld.Root.GetSpecificDescendentToys<GeometryConstruction>().Select(c => Assert.IsType<Circle>(c.GetNominal().GetGeometry())).ToList();
            // The IsType inside the select fails unless every GeometryConstruction below the root
            // is a circle, and there must be exactly four.
            Assert.Equal(4, circles.Count);
            // Millimetre centres and radii are divided by 25.4, so the 6 mm radius becomes about
            // 0.236 in, while the inch part's values stand as they are.
            foreach (var (centre, radius) in new[] { (new NVector(30, 20, 0) / 25.4, 6 / 25.4), (new NVector(30, 20, 20) / 25.4, 6 / 25.4), (new NVector(6, 1, 0), 0.75), (new NVector(6, 1, 3), 0.75) })
            {
                // The axis check takes the absolute z, so a circle facing either way along z
                // passes.
                Assert.Contains(circles, c => c.GetOrigin().Distance(centre) < 1e-9 && Math.Abs(c.Radius - radius) < 1e-9 && Math.Abs(c.GetAxis().z) > 1 - 1e-9);
            }
            facade.Dispose();
        }

        /// <summary>
        /// A measured feature takes the CAD nominal that matches it (GeometryBehavior's auto nominal); the
        /// actuals are shaped as the fits give them: a bounded plane, a circle, a cylinder over the measured stretch.
        /// </summary>
        [Fact]
        public void MeasuredPlaneRimCircleAndPartOfAShaftTakeTheirCADNominal()
        {
            // Uses a bare building with no facade. Actuals are given in the building's inches,
            // with the millimetre part's values divided by 25.4.
            var bld = new MetrologyBuilding();
            bld.AddToy(bld.Root, "mm part", new CADToy(Import(DataFile("mm-part.prc"))));
            bld.AddToy(bld.Root, "inch part", new CADToy(Import(DataFile("inch-part.prc"))));
            // The measured top sits 0.05 mm above the CAD face at z 20 mm, tilted by a normal of
            // (0, 0.01, 1), with a 30 by 20 mm outline set in inches.
            var top = new BoundedPlane(new Plane(new NVector(20, 10, 20.05) / 25.4, new NUnitVector(0, 0.01, 1)));
            top.SetBoundingPoints(30 / 25.4, 20 / 25.4);
            // Each case pairs a behavior and a near-miss actual with a check on the nominal it
            // should pick. The circle is 0.02 mm off centre, 0.01 mm too large and faces -z. The
            // cylinder covers only z 0.5 to 2.5 in with radius 0.751, yet its nominal is the full
            // 3 in shaft. The sphere sits 0.01 in above its nominal centre.
            var cases = new (GeometryBehavior, GeometryBase, Func<GeometryBase, bool>)[]
            {
                (new PlaneBehavior(), top, n => Math.Abs(n.GetOrigin().z - 20 / 25.4) < 1e-9),
                (new CircleBehavior(), new Circle(new NVector(30.02, 20, 20) / 25.4, new NUnitVector(0, 0, -1), 6.01 / 25.4), n => n.GetOrigin().Distance(new NVector(30, 20, 20) / 25.4) < 1e-9),
                (new CylinderBehavior(), new Cylinder(new NVector(6, 1, 0.5), new NVector(6.001, 1, 2.5), 0.751), n => Math.Abs(((Cylinder)n).Length - 3) < 1e-9),
                (new SphereBehavior(), new Sphere(new NVector(10, 1, 1.01), 0.5), n => n.GetOrigin().Distance(new NVector(10, 1, 1)) < 1e-9),
            };
            foreach (var (behavior, actual, isTheCADFeature) in cases)
            {
                var feature = bld.AddConstruction(bld.Root, actual.GetType().Name, behavior).GetToy() as GeometryConstruction;
                // Each feature gets an aligned instrument as its sole input before the auto
                // nominal is requested.
                feature.SoleInputInstrument = new Instrument { HasBeenAligned = true };

                // The case's type name is the failure message, so a failure shows which feature
                // missed.
                Assert.True(behavior.AutoExtractNearbyNominal(actual), actual.GetType().Name);
                Assert.True(isTheCADFeature(feature.GetNominal().GetGeometry()), actual.GetType().Name);
            }
        }

        [Fact]
        public void ReadPMIAndPoints()
        {
            var model = Import();

            // By index, the GDT list holds a datum, a flatness of 0.05, then a true position that
            // refers to that same datum object.
            var gdt = model.ExtractGDTFromCAD(Mm);
            // Points are requested in centimetres, so the expected (0.1, 0.2, 0.3) is (1, 2, 3)
            // mm.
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
            // The fixed temp name means each run overwrites the previous export.
            var file = Path.Combine(Path.GetTempPath(), "export.stp");

            // Inputs are read as inches and the file is written in centimetres. The point (1, 1,
            // 1) reads back in millimetres as (25.4, 25.4, 25.4), and the reimported model reports
            // Centimeter.
            exporter.ExportToCADFile(file, new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Inch }, bundle, new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Centimeter });

            var back = Import(file);
            Assert.Equal(CADModelUnits.Centimeter, back.Units);
            Assert.Contains(back.ExtractPointsFromCAD(Mm), p => p.Name == "pt" && p.Coord.IsEqualWithinTolerance(new NVector(25.4, 25.4, 25.4), 1e-9));
            // With no face path, extraction goes by nearness to the pick; the block's top is still
            // at z 5 mm after the round trip.
            var top = back.ExtractGeometryFromCAD(Mm, new NVector(2, 3, 9), null, false);
            Assert.Equal(5, top.SelectionPoint.z, 9);
        }

        [Fact]
        public void ExportedPlaneImportsBackAsAPlaneWithItsOutline()
        {
            var plane = new BoundedPlane(new Plane(new NVector(1, 2, 5), new NUnitVector(0, 0, 1)));
            plane.SetBoundingPoints(10, 20);

            var back = ExportedAndImportedBack(plane, Path.Combine(Path.GetTempPath(), "plane.stp"));

            // The exported plane becomes a face of the new model; extracting it gives a bounded
            // plane still at z 5 facing +z.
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

            // The extracted selection geometry is exported as it is, so the corner check passes
            // only if it carries the outline of the face it came from.
            var back = ExportedAndImportedBack(top.SelectionGeometry, Path.Combine(Path.GetTempPath(), "extracted.prc"));

            // the top face spans x 0..10, y 0..20: a point past its far corner lands on that corner
            var res = CADAnalysisFactoryHOOPSExchange.GetInstance().ProjectPointsToCADModels(new[] { back }, null, new List<NVector> { new NVector(20, 30, 9) }, Mm, 1);
            Assert.True(res.Results[0].ProjPoint.GetNVector().IsEqualWithinTolerance(new NVector(10, 20, 5), 1e-9));
        }

        [Fact]
        public void DeletedFaceIsGoneAfterReload_AndModelSurvivesSerialization()
        {
            var model = Import();
            // Index 0 is the top face; the dump goes from three TopoFace lines to two once it is
            // deleted.
            var topPath = FacePath(model, 0);

            Assert.True(model.DeleteFacesFromModel(new List<string> { topPath }, new CancellationTokenSource()));
            var res = model.ExtractGeometryFromCAD(Mm, new NVector(2, 3, 9), null, false);
            Assert.IsType<Cylinder>(res.SelectionGeometry); // the hole wall is now closest
            var file = Path.Combine(Path.GetTempPath(), "saved.prc");
            // The edited model is written to file and, separately, copied through BinaryFormatter
            // in memory. The checks run on the copy, so the deletion and the prep state have to
            // survive serialization.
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
