/*
 * Runs IronPython scripts through IScriptRunner against a live facade and checks both the printed
 * output and the building afterwards. The scripts add features, alignments and comparisons, import
 * CAD and point files, save and reopen a project, report a script error, record a command as
 * Python and export to a text file. StartServices fills the shared DryCannoli container once, and
 * NewFacade builds a new active facade on it for each test. Tests that read the building after a
 * script first await WaitForBuildingChangeQueueToCatchUp, and each test ends by disposing its
 * facades.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using GARSALIA.CAD;
using GARSALIA.CAD.HOOPSExchange;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.WorkSpace;
using IronPython.Runtime.Exceptions;
using Moq;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Managers;
using UI.Scripting;
using UI.Scripting.Interfaces;
using UI.Scripting.Interfaces.Services;
using UI.Settings.Base;
using Xunit;

namespace Scripting.Tests
{
    public class ScriptingTests
    {
        /// <summary>
        /// What the start registers (UI.Shell), this part's [Export]s among them, plus the two
        /// services the WPF editor (UI.Scripting.Wpf) brings: a breakpoint service and completion items.
        /// </summary>
        private static void StartServices()
        {
            // A non-null IoC.Current is taken to mean the services are already in place, so later
            // tests reuse the same container instead of registering everything again.
            if (IoC.Current != null)
            {
                return;
            }
            // Start runs first, and the registrations below go into the DryContainer it provides.
            DryCannoli.Start();
            var container = DryCannoli.DryContainer;
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IAppProjectNotify>(new AppProjectNotifier());
            container.RegisterInstance<IDispatcher>(new ContextDispatcher());
            container.RegisterInstance<IFacadeManager>(new FacadeManager());
            container.RegisterInstance<IBreakpointMarkerService>(new NoBreakpoints());
            container.Register<ICodeCompletionItem, CompletionItem>();
            // The window-side services opening a project reaches, as null objects.
            container.RegisterInstance(new Mock<IWorkspaceManager>().Object);
            container.RegisterInstance(new Mock<IAssemblyResolver>().Object);
            container.RegisterInstance(new Mock<IWorkSpaceConnect>().Object);
            container.RegisterInstance(new Mock<IGarsaliaDialogService>().Object);
            // The CAD part's importer and analysis, and the translator the start installs.
            var cad = new System.Composition.Hosting.ContainerConfiguration().WithAssembly(typeof(CADImporterFactoryHOOPSExchange).Assembly).CreateContainer();
            container.RegisterInstance(cad.GetExport<ICADImporter>());
            ProviderStubHub.CADAnalysis = cad.GetExport<ICADAnalysis>();
            ProviderStubHub.Translator = new BuildingTranslator();
            // Mirrors the scripting assembly's [Export] attributes into DryIoc. Each concrete
            // class is registered once per export, under the export's contract type, or under the
            // class itself when no contract is given. Classes marked [Shared] become singletons;
            // the rest are transient, as a non-shared export gives a new instance on each request.
            foreach (var type in typeof(CommandLoggerForScripting).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
            {
                bool shared = type.IsDefined(typeof(System.Composition.SharedAttribute), false);
                foreach (System.Composition.ExportAttribute export in type.GetCustomAttributes(typeof(System.Composition.ExportAttribute), false))
                {
                    container.Register(export.ContractType ?? type, type, shared ? Reuse.Singleton : Reuse.Transient);
                }
            }
        }

        /// <summary>Built as FacadeManager.NewFacade builds it, and made the active facade.</summary>
        private static async Task<Facade> NewFacade()
        {
            StartServices();
            var facade = new Facade(new MetrologyBuilding(), false);
            IoC.GetInstance<IFacadeManager>().AddFacade(facade);
            facade.SetRootCubby();
            facade.Initialize();
            // Replace swaps out the facade an earlier test registered, so resolving IFacade
            // returns the newest one.
            DryCannoli.DryContainer.RegisterInstance<IFacade>(facade, IfAlreadyRegistered.Replace);
            // Waits until the building changes made during setup have been applied before the test
            // starts.
            await facade.WaitForBuildingChangeQueueToCatchUp();
            return facade;
        }

        [Fact]
        public async Task ScriptCreatesFeaturesAlignmentAndComparisonAndReadsThemBack()
        {
            var facade = await NewFacade();
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();

            // The results are chained. The line takes the two points' NewFeature values as its
            // inputs. The comparison is found again through its Path, and every object is counted
            // with the pattern '.*'.
            var output = await runner.LoadAndRun(@"
p1 = IN_AddFeature()
p1.Behavior = 'PointBehavior'
print('point 1: ' + str(p1.Run()))
p2 = IN_AddFeature()
p2.Behavior = 'PointBehavior'
print('point 2: ' + str(p2.Run()))
line = IN_AddFeature()
line.Behavior = 'LineBehavior'
line.AddInput(p1.NewFeature)
line.AddInput(p2.NewFeature)
print('line: ' + str(line.Run()))
alignment = IN_AddAlignment()
alignment.Behavior = 'AlignmentBestFit'
print('alignment: ' + str(alignment.Run()))
print('alignment name: ' + alignment.NewAlignment.Name)
comparison = IN_AddComparison()
comparison.Name = 'Script comparison'
print('comparison: ' + str(comparison.Run()))
print('found: ' + IN_GetObject().FindData(comparison.NewComparison.Path).Name)
print('items: ' + str(len(IN_GetObjects().FindDataEx('.*'))))
", facade);

            Assert.Contains("point 1: True", output);
            Assert.Contains("point 2: True", output);
            Assert.Contains("line: True", output);
            Assert.Contains("alignment: True", output);
            Assert.Contains("alignment name: Best Fit to Points Alignment1", output);
            Assert.Contains("comparison: True", output);
            Assert.Contains("found: Script comparison", output);
            // Besides the printed text, the comparison must also appear among the facade's toy
            // view models.
            var comparisons = facade.AllToyViewModels.Select(vm => vm.GetToy()).OfType<ComparisonToy>().ToList();
            Assert.Contains(comparisons, c => c.Name == "Script comparison");
            facade.Dispose();
        }

        /// <summary>A part in millimetres with a plane, a cylinder and a sphere face, a point and a GD&amp;T check.</summary>
        private const string PartPrc = @"{ ""Units"": ""Millimeter"", ""UnitValue"": 1.0, ""Children"": [
  { ""Type"": ""AsmProductOccurrence"", ""Name"": ""Part"", ""Children"": [ { ""Type"": ""AsmPartDefinition"", ""Children"": [
    { ""Type"": ""RiBrepModel"", ""Children"": [ { ""Type"": ""TopoBrepData"", ""Children"": [
      { ""Type"": ""TopoFace"", ""Name"": ""Top"", ""Surface"": ""Plane"", ""Data"": [0,0,10, 0,0,1, 1,0,0, 40,30] },
      { ""Type"": ""TopoFace"", ""Name"": ""Bore"", ""Surface"": ""Cylinder"", ""Data"": [20,15,0, 0,0,1, 5,10] },
      { ""Type"": ""TopoFace"", ""Name"": ""Ball"", ""Surface"": ""Sphere"", ""Data"": [60,0,0, 8] } ] } ] },
    { ""Type"": ""RiPoint"", ""Name"": ""Ref1"", ""Data"": [1,2,3] },
    { ""Type"": ""MarkupGDT"", ""Name"": ""Flatness top"", ""GDT"": ""Flatness"", ""Tolerance"": 0.05 } ] } ] } ] }";

        [Fact]
        public async Task ScriptImportsCadInNamedGroupsAndExtractsPlaneCylinderAndSphereFeaturesAndASurfacePoint()
        {
            var facade = await NewFacade();
            // The file holds the PartPrc text under a .prc name in the temp folder, for
            // IN_ImportCAD to read.
            var file = Path.Combine(Path.GetTempPath(), "scripted-part.prc");
            File.WriteAllText(file, PartPrc);
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();

            // Only paths whose type code is 10 are kept; they are paired in order with the picks
            // (10, 10, 10), (25, 15, 5) and (60, 0, 8). Picks are in millimetres and are divided
            // by 25.4 before they reach IN_NVector. The last call picks the first of those paths
            // again as a surface point.
            var output = await runner.LoadAndRun(@"
cad = IN_ImportCAD()
cad.FilePath = r'" + file + @"'
print('import: ' + str(cad.Run()))
paths, types = cad.Result.Object.GetToy().Model.EnumerateCADPaths()
faces = [p for p in paths if types[p] == 10]
def extract(path, pick, surfacePoint):
    entity = IN_CADModelEntityWrapper(False, True, IN_CADEntityDetails(path, 'Face', cad.Result))
    details = IN_CADSelectionDetails(IN_NVector(pick[0] / 25.4, pick[1] / 25.4, pick[2] / 25.4), IN_UnitVector(0, 0, 1), entity)
    ex = IN_ExtractFeatureFromCAD()
    ex.Selection = List[IN_CADSelection]([IN_CADSelection(cad.Result, None, details)])
    ex.IsSurfacePoint = surfacePoint
    return ex.Run()
for path, pick in zip(faces, [(10, 10, 10), (25, 15, 5), (60, 0, 8)]):
    extract(path, pick, False)
extract(faces[0], (10, 10, 10), True)
", facade);
            await facade.WaitForBuildingChangeQueueToCatchUp();

            Assert.Contains("import: True", output);
            // The import is expected to add groups named after the file, one for its points and
            // one for its GD&T.
            var names = facade.Building.GenerateSerialNumberDictionaryForAllToys().Values.Select(t => t.Name).ToList();
            Assert.Contains("Points for scripted-part.prc", names);
            Assert.Contains("GD&T for scripted-part.prc", names);
            PhysicalToy Nominal(string feature) => facade.Building.Root.GetSpecificDescendentToys<GeometryConstruction>().Single(c => c.Name == feature).GetNominal();
            Assert.IsType<PlaneToy>(Nominal("Plane1"));
            // The Bore radius of 5 mm and the Ball radius of 8 mm, each divided by 25.4, come to
            // about 0.19685 and 0.31496, checked to 9 places.
            Assert.Equal(5 / 25.4, Assert.IsType<CylinderToy>(Nominal("Cylinder1")).Radius, 9);
            Assert.Equal(8 / 25.4, Assert.IsType<SphereToy>(Nominal("Sphere1")).Radius, 9);
            // The surface point is the pick (10, 10, 10) itself, divided by 25.4.
            Assert.True(Assert.IsType<PointToy>(Nominal("Point1")).Point.IsEqualWithinTolerance(new NVector(10, 10, 10) / 25.4, 1e-9));
            facade.Dispose();
        }

        [Fact]
        public async Task PointsImportedWithTheDocumentedUnitNameComeInThatUnit()
        {
            var facade = await NewFacade();
            var file = Path.Combine(Path.GetTempPath(), "scripted-points.txt");
            // A single row in Name,X,Y,Z order; with Distance set to Millimeters, the values 10,
            // 20, 30 must arrive divided by 25.4.
            File.WriteAllText(file, "P1,10,20,30\n");
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();

            var output = await runner.LoadAndRun(@"
points = IN_ImportPoints()
points.FilePath = r'" + file + @"'
points.Delimiter = 'Comma'
points.DecimalSeparator = 'Point'
points.SelectedColumnFormat = 'Name,X,Y,Z'
points.Distance = 'Millimeters'
print('import: ' + str(points.Run()))
", facade);
            await facade.WaitForBuildingChangeQueueToCatchUp();

            Assert.Contains("import: True", output);
            // The point is found by the name taken from the file's first column.
            var point = facade.Building.Root.GetSpecificDescendentToys<PointToy>().Single(p => p.Name == "P1");
            Assert.True(point.GetNVector().IsEqualWithinTolerance(new NVector(10, 20, 30) / 25.4, 1e-9));
            facade.Dispose();
        }

        [Fact]
        public async Task PointsImportedWithAnEmptyDecimalSeparatorReadThePointAsTheDecimalMark()
        {
            var facade = await NewFacade();
            var file = Path.Combine(Path.GetTempPath(), "scripted-decimal-points.txt");
            // The file is space-separated and holds 10.5. With an empty DecimalSeparator the '.'
            // must still be read as the decimal mark, so X becomes 10.5 / 25.4, about 0.41339.
            File.WriteAllText(file, "P1 10.5 20 30\n");
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();

            var output = await runner.LoadAndRun(@"
points = IN_ImportPoints()
points.FilePath = r'" + file + @"'
points.Delimiter = 'Space'
points.DecimalSeparator = ''
points.ThousandsSeparator = 'None'
points.SelectedColumnFormat = 'Name,X,Y,Z'
points.Distance = 'Millimeters'
print('import: ' + str(points.Run()))
", facade);
            await facade.WaitForBuildingChangeQueueToCatchUp();

            Assert.Contains("import: True", output);
            var point = facade.Building.Root.GetSpecificDescendentToys<PointToy>().Single(p => p.Name == "P1");
            Assert.True(point.GetNVector().IsEqualWithinTolerance(new NVector(10.5, 20, 30) / 25.4, 1e-9));
            facade.Dispose();
        }

        [Fact]
        public async Task ScriptGoesOnWithTheProjectItOpened()
        {
            var saved = await NewFacade();
            saved.Building.AddPoint(saved.Building.Root, "Saved point", new NVector(1, 2, 3));
            await saved.WaitForBuildingChangeQueueToCatchUp();
            var file = Path.Combine(Path.GetTempPath(), "scripted-project.sai");
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();
            // The first facade, holding one point, is saved through the script command; the second
            // facade then starts empty and opens that file.
            await runner.LoadAndRun("s = IN_SaveAsFile()\ns.FilePath = r'" + file + "'\ns.Run()", saved);
            var facade = await NewFacade();

            // The names of all objects found after the open are printed, so the saved point's name
            // can only show up if the script read the opened project.
            var output = await runner.LoadAndRun(@"
o = IN_OpenFile()
o.FilePath = r'" + file + @"'
o.Run()
print('names: ' + ', '.join(d.Name for d in IN_GetObjects().FindDataEx('.*')))
", facade);

            Assert.Contains("Saved point", output);
            saved.Dispose();
            facade.Dispose();
        }

        [Fact]
        public async Task ScriptErrorIsReportedInTheOutputAndTheRunEnds()
        {
            var facade = await NewFacade();
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();

            // Calling a missing method on the finder raises an error on the script's third line.
            // The output must carry the error name and the line number, and the print after it
            // must not run.
            var output = await runner.LoadAndRun(@"print('before')
finder = IN_GetObject()
finder.NoSuchMethod()
print('after')
", facade);

            Assert.Contains("before", output);
            Assert.Contains("AttributeError", output);
            Assert.Contains("line 3", output);
            Assert.DoesNotContain("after", output);

            // The engine is free again: the next run goes.
            Assert.Contains("again", await runner.LoadAndRun("print('again')", facade));
            facade.Dispose();
        }

        [Fact]
        public async Task CommandsRunOnTheFacadeAreRecordedAsPython()
        {
            var facade = await NewFacade();
            var toy = facade.Building.AddPoint(facade.Building.Root, "P1", new NVector(1, 2, 3)).GetToy();
            await facade.WaitForBuildingChangeQueueToCatchUp();
            var path = toy.GetPath();
            // LogCommands is static and is set before the rename so the command gets recorded; it
            // stays on for any later test.
            CommandQueueItem.LogCommands = true;

            await facade.CommandRunner.Run(new RenameToyCommand(facade, toy, "Renamed", true, false));

            // The snippet is split into lines and trimmed, so indentation and trailing spaces
            // don't matter. The checks expect the command named cmd0, the new name written as a
            // raw string, the item found again by its path, and a closing Run().
            var lines = facade.CommandLogger.SnippetDetails.SnippetsString.Split('\n').Select(l => l.Trim()).ToList();
            Assert.Equal("cmd0 = IN_Rename()", lines[0]);
            Assert.Contains("cmd0.NewName = r\"Renamed\"", lines);
            Assert.Contains(lines, l => l.Contains("IN_GetObject().FindData(\"" + path + "\")"));
            Assert.Contains(lines, l => l.StartsWith("cmd0.DataItem = "));
            Assert.Contains("cmd0.Run()", lines);
            facade.Dispose();
        }

        [Fact]
        public async Task CriteriaExportedToATextFileCarryTheirItemsNames()
        {
            var facade = await NewFacade();
            var file = Path.Combine(Path.GetTempPath(), "scripted-criteria.csv");
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();

            // items starts as every object found and is then cleared, so only the sphere is
            // exported.
            var output = await runner.LoadAndRun(@"
sphere = IN_AddFeature()
sphere.Behavior = 'SphereBehavior'
sphere.Run()
items = IN_GetObjects().FindDataEx('.*')
items.Clear()
items.Add(sphere.NewFeature)
export = IN_ExportToTextFile()
export.FileName = r'" + file + @"'
export.ItemsToExport = items
print('export: ' + str(export.Run()))
", facade);

            Assert.Contains("export: True", output);
            Assert.StartsWith("Sphere1" + System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator, File.ReadAllLines(file)[1]);
            facade.Dispose();
        }

        /// <summary>No breakpoints: what the editor's service reports with an empty document.</summary>
        private class NoBreakpoints : IBreakpointMarkerService
        {
            public TracebackDelegate OnEngineTrace(TraceBackFrame frame, string result, object payload) => null;
            public string BaseString { get; set; }
            public ICommand OnStepIn => null;
            public ICommand OnStepOut => null;
            public ICommand OnStepOver => null;
            public ICommand OnContinue => null;
            public object Create(int startOffset, int length) => null;
            public bool ScriptStopRequested { get; set; }
            public bool CanDebug => false;
            public event EventHandler ScriptReadyToTerminateAtBreak;
            public IExecutionService ExecutionService { get; set; }
            public ILanguageShaper Shaper { get; set; }
        }

        /// <summary>
        /// A minimal completion item, registered as transient in StartServices; its Content is its
        /// Text and its priority is always 0.
        /// </summary>
        private class CompletionItem : ICodeCompletionItem
        {
            public string Text { get; set; }
            public object Content => Text;
            public object Description { get; set; }
            public double Priority => 0;
            public int ArgumentIndex { get; set; }
        }
    }
}
