using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using IronPython.Runtime.Exceptions;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Scripting;
using UI.Scripting.Interfaces;
using UI.Scripting.Interfaces.Services;
using Xunit;

namespace Scripting.Tests
{
    public class ScriptingTests
    {
        /// <summary>
        /// What the start registers (UI.Shell), this part's [Export]s among them, plus the two
        /// services the WPF editor (015) brings: a breakpoint service and completion items.
        /// </summary>
        private static void StartServices()
        {
            if (IoC.Current != null)
            {
                return;
            }
            DryCannoli.Start();
            var container = DryCannoli.DryContainer;
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IAppProjectNotify>(new AppProjectNotifier());
            container.RegisterInstance<IDispatcher>(new ContextDispatcher());
            container.RegisterInstance<IFacadeManager>(new FacadeManager());
            container.RegisterInstance<IBreakpointMarkerService>(new NoBreakpoints());
            container.Register<ICodeCompletionItem, CompletionItem>();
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
            DryCannoli.DryContainer.RegisterInstance<IFacade>(facade, IfAlreadyRegistered.Replace);
            await facade.WaitForBuildingChangeQueueToCatchUp();
            return facade;
        }

        [Fact]
        public async Task ScriptCreatesFeaturesAlignmentAndComparisonAndReadsThemBack()
        {
            var facade = await NewFacade();
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();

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
            Assert.Contains("comparison: True", output);
            Assert.Contains("found: Script comparison", output);
            var comparisons = facade.AllToyViewModels.Select(vm => vm.GetToy()).OfType<ComparisonToy>().ToList();
            Assert.Contains(comparisons, c => c.Name == "Script comparison");
            facade.Dispose();
        }

        [Fact]
        public async Task ScriptErrorIsReportedInTheOutputAndTheRunEnds()
        {
            var facade = await NewFacade();
            var runner = IoC.Current.Container.GetInstance<IScriptRunner>();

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
            CommandQueueItem.LogCommands = true;

            await facade.CommandRunner.Run(new RenameToyCommand(facade, toy, "Renamed", true, false));

            var lines = facade.CommandLogger.SnippetDetails.SnippetsString.Split('\n').Select(l => l.Trim()).ToList();
            Assert.Equal("cmd0 = IN_Rename()", lines[0]);
            Assert.Contains("cmd0.NewName = r\"Renamed\"", lines);
            Assert.Contains(lines, l => l.Contains("IN_GetObject().FindData(\"" + path + "\")"));
            Assert.Contains(lines, l => l.StartsWith("cmd0.DataItem = "));
            Assert.Contains("cmd0.Run()", lines);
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
