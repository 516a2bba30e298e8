using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade;

/// <summary>
/// The facade's command runner. It owns the facade's own queued runner and stands in for whichever
/// runner a tool (a prompt workflow, an operation grouper) has added last: commands go to the
/// newest added runner that accepts them, else to the facade's own, and Undoer/Redoer are the
/// newest runner's. A runner leaves when its cleaner has finished with it.
/// </summary>
public class SurrogateCommandRunner : GarsaliaLightVmBase, IUndoRedoCommandRunner
{
    private readonly IFacade _facade;
    private readonly QueuedCommandRunner _facadeRunner;
    private readonly List<IUndoRedoCommandRunner> _added = new List<IUndoRedoCommandRunner>();

    public SurrogateCommandRunner(IFacade facade)
    {
        _facade = facade;
        _facadeRunner = new QueuedCommandRunner(true, null, facade);
    }

    private IUndoRedoCommandRunner Active
    {
        get
        {
            lock (_added)
            {
                return _added.LastOrDefault() ?? _facadeRunner;
            }
        }
    }

    public ICommandUndoer Undoer => Active.Undoer;

    public ICommandRedoer Redoer => Active.Redoer;

    public bool CanRun(ICommandBase cmd) => true;

    public Task Run(ICommandBase cmd)
    {
        IUndoRedoCommandRunner runner;
        lock (_added)
        {
            runner = Enumerable.Reverse(_added).FirstOrDefault(r => r.CanRun(cmd)) ?? _facadeRunner;
        }
        return runner.Run(cmd);
    }

    public async Task WaitForQueueToEmpty()
    {
        List<IUndoRedoCommandRunner> runners;
        lock (_added)
        {
            runners = _added.ToList();
        }
        foreach (var runner in runners)
        {
            await runner.WaitForQueueToEmpty();
        }
        await _facadeRunner.WaitForQueueToEmpty();
    }

    /// <summary>
    /// Puts the runner on top. Its cleaner hands a wrapped result to the runner that was on top
    /// before it, then takes it off.
    /// </summary>
    public IRunnerCleaner AddRunner(IUndoRedoCommandRunner runner)
    {
        IUndoRedoCommandRunner beneath;
        lock (_added)
        {
            beneath = _added.LastOrDefault() ?? _facadeRunner;
            _added.Add(runner);
        }
        RaiseStacksChanged();
        return new RunnerCleaner(() =>
        {
            lock (_added)
            {
                _added.Remove(runner);
            }
            RaiseStacksChanged();
        }, runner, beneath, _facade);
    }

    private void RaiseStacksChanged()
    {
        RaisePropertyChanged(nameof(Undoer));
        RaisePropertyChanged(nameof(Redoer));
    }

    protected override void OnDispose()
    {
        List<IUndoRedoCommandRunner> runners;
        lock (_added)
        {
            runners = _added.ToList();
            _added.Clear();
        }
        runners.ForEach(r => r.Dispose());
        _facadeRunner.Dispose();
    }
}
