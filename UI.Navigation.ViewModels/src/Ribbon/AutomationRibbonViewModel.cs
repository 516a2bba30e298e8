/*
 * Ribbon view model for scripting, exported as one shared instance. Its commands forward either to
 * services resolved from Injector or to events on Aggregator. Each property read returns a new
 * DelegateCommand, and services are resolved inside the command body, so lookup happens when the
 * command executes rather than when the ribbon binds.
 */
using System.Composition;
using System.Windows.Input;
using Prism.Commands;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.Navigation.ViewModels.Ribbon
{
    [Export]
    [System.Composition.Shared]
    public class AutomationRibbonViewModel : ViewModelBase
    {
        public ICommand OnOpenScripting
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        Injector.GetInstance<IWorkspaceManager>().ShowScriptEditor();
                    }
                    );
            }
        }
        public ICommand OnOpenScriptingLog
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        // Publishes the Facade through the event aggregator, so the subscriber
                        // that opens the log receives the project it belongs to.
                        Aggregator.GetEvent<OpenScriptingLogEvent>().Publish(Facade);
                    }
                    );
            }
        }

        public ICommand OnRunScript
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        // The runner is resolved once and both steps are executed on that same
                        // instance.
                        var sr = Injector.GetInstance<IScriptRunner>();
                        // The load step is executed before Run, so running from the ribbon always
                        // issues a load request first.
                        sr.OnLoadScript.Execute(null);
                        sr.Run.Execute(null);
                    }
                    );
            }
        }

        public ICommand OnOpenScriptOutput
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        // Opens the script-running pane through the workspace manager instead of
                        // publishing an event.
                        Injector.GetInstance<IWorkspaceManager>().OpenPanel(Interfaces.Managers.PaneType.ScriptRunning);
                    }
                    );
            }
        }
    }
}
