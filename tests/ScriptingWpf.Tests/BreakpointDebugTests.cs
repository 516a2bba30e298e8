/*
 * These tests drive the scripting view model's debugger through the editor's breakpoint marker
 * service, with no window open. OpenEditor sets up the container once per process and creates a
 * new facade on every call. It hands the same script to the view model and, as a TextDocument, to
 * the service. Each test sets breakpoints by clicking markers and starts or steps the debug run.
 * WaitFor then polls the execution service until the run reaches the expected point, and the test
 * checks the script's variables in its scope. Each test disposes its facade at the end.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Data.Metrology;
using ICSharpCode.AvalonEdit.Document;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Scripting.Interfaces;
using UI.Scripting.Interfaces.Services;
using UI.Scripting.ViewModels;
using UI.Scripting.Wpf.Models;
using UI.Scripting.Wpf.Services;
using Xunit;

namespace ScriptingWpf.Tests
{
    /// <summary>
    /// The editor's breakpoint service behind the scripting view model, as MainScriptingView wires
    /// it (the document handed to the service), with no window. The start's registrations: UI.Scripting's
    /// exports and the services they need.
    /// </summary>
    public class BreakpointDebugTests
    {
        /// <summary>
        /// Six lines and a trailing newline, so the service holds seven markers, numbered 0 to 6: 1
        /// is the def, 2 the return, 4 the call and 5 the sum.
        /// </summary>
        private const string Script = @"# twice doubles
def twice(x):
    return 2 * x
a = 1
b = twice(a)
c = a + b
";

        private static async Task<(MainScriptingViewModel vm, BreakpointMarkerService service, Facade facade)> OpenEditor()
        {
            // The container and its registrations outlive a test, so only the first call in a
            // process builds them; later calls reuse them.
            if (IoC.Current == null)
            {
                DryCannoli.Start();
                var container = DryCannoli.DryContainer;
                container.RegisterInstance<IEventAggregator>(new EventAggregator());
                container.RegisterInstance<IAppProjectNotify>(new AppProjectNotifier());
                container.RegisterInstance<IDispatcher>(new ContextDispatcher());
                container.RegisterInstance<IFacadeManager>(new FacadeManager());
                container.Register<ICodeCompletionItem, CodeCompletionItem>();
                // Each concrete class carrying an ExportAttribute is registered under the
                // attribute's contract type, or under itself when the attribute names none.
                foreach (var type in typeof(MainScriptingViewModel).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
                {
                    foreach (System.Composition.ExportAttribute export in type.GetCustomAttributes(typeof(System.Composition.ExportAttribute), false))
                        container.Register(export.ContractType ?? type, type, Reuse.Transient);
                }
            }
            var facade = new Facade(new MetrologyBuilding(), false);
            IoC.GetInstance<IFacadeManager>().AddFacade(facade);
            facade.SetRootCubby();
            facade.Initialize();
            // Replace is needed because every call makes a new facade and must override the one
            // left from an earlier test.
            DryCannoli.DryContainer.RegisterInstance<IFacade>(facade, IfAlreadyRegistered.Replace);
            await facade.WaitForBuildingChangeQueueToCatchUp();

            var service = new BreakpointMarkerService();
            var vm = new MainScriptingViewModel(service);
            vm.EditableScript = Script;
            // The service only sees the script through this document, so the view model's text and
            // the markers start from the same lines.
            service.Document = new TextDocument(Script);
            return (vm, service, facade);
        }

        /// <summary>
        /// Single throws when no marker, or more than one, has the line number, so a missing line
        /// fails the test here.
        /// </summary>
        private static BreakpointMarker Line(BreakpointMarkerService service, int line) =>
            service.Markers.Cast<BreakpointMarker>().Single(m => m.LineNumber == line);

        private static void WaitFor(IExecutionService execution, Func<bool> condition)
        {
            // Polls every 20 ms for up to 30 seconds; on timeout the assertion fails with the
            // script's output so far.
            var until = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "the debug run did not get there: " + execution.ExecutionOutput);
                Thread.Sleep(20);
            }
        }

        [Fact]
        public async Task DebugRunStopsAtTheBreakpointStepsOverTheCallAndContinuesToTheEnd()
        {
            var (vm, service, facade) = await OpenEditor();
            var execution = vm.Helper.ExecutionService;

            Assert.Equal(7, service.Markers.Count);
            Line(service, 0).OnClick.Execute(null);
            Assert.False(Line(service, 0).IsSet);
            Line(service, 4).OnClick.Execute(null);
            Assert.True(Line(service, 4).IsSet);
            Assert.True(service.CanDebug);

            vm.DebugRun.Execute(null);
            WaitFor(execution, () => execution.DebugBreakpointReached);
            Assert.Equal(1, (int)execution.Scope.GetVariable("a"));
            Assert.False(execution.Scope.ContainsVariable("b"));

            service.OnStepOver.Execute(null);
            WaitFor(execution, () => Line(service, 5).BackgroundColor != null);
            Assert.Equal(2, (int)execution.Scope.GetVariable("b"));
            Assert.False(execution.Scope.ContainsVariable("c"));

            service.OnContinue.Execute(null);
            WaitFor(execution, () => !execution.Executing);
            // c = 1 + 2 once the run ends.
            Assert.Equal(3, (int)execution.Scope.GetVariable("c"));
            Assert.DoesNotContain("Error", execution.ExecutionOutput);
            facade.Dispose();
        }

        [Fact]
        public async Task DeletingTheLastLinesRemovesTheirMarkers()
        {
            var (_, service, facade) = await OpenEditor();
            Line(service, 5).OnClick.Execute(null);
            Assert.True(Line(service, 5).IsSet);

            // deletes "b = twice(a)" and "c = a + b"; the breakpoint was on the second
            var from = service.Document.GetOffset(5, 0);
            service.Document.Replace(from, service.Document.TextLength - from, "");

            Assert.Equal(5, service.Markers.Count);
            Assert.DoesNotContain(service.Markers.Cast<BreakpointMarker>(), m => m.IsSet);
            facade.Dispose();
        }

        [Fact]
        public async Task StepInFromTheBreakpointStopsInsideTheCalledFunction()
        {
            var (vm, service, facade) = await OpenEditor();
            var execution = vm.Helper.ExecutionService;
            Line(service, 4).OnClick.Execute(null);

            vm.DebugRun.Execute(null);
            WaitFor(execution, () => execution.DebugBreakpointReached);

            service.OnStepIn.Execute(null);
            WaitFor(execution, () => Line(service, 1).BackgroundColor != null);
            service.OnStepIn.Execute(null);
            WaitFor(execution, () => Line(service, 2).BackgroundColor != null);
            Assert.Null(Line(service, 1).BackgroundColor);
            // Still inside twice, so the assignment to b has not happened.
            Assert.False(execution.Scope.ContainsVariable("b"));

            service.OnContinue.Execute(null);
            WaitFor(execution, () => !execution.Executing);
            Assert.Equal(2, (int)execution.Scope.GetVariable("b"));
            facade.Dispose();
        }
    }
}
