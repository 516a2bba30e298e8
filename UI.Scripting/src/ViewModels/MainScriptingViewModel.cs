/*
 * View model for the script editor window, also exported as the IScriptRunner. The script text
 * lives in the helper's execution service, read and written through EditableScript, and commands
 * load, save, run, debug or hand that running service to a separate pane. The window title follows
 * CurrentFile and gains a trailing asterisk on the first edit after a load or save, driven by a
 * one-shot listener. While a script executes, the static command-logging flag is switched off, and
 * it is turned back on when execution stops.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using Prism.Commands;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;
using UI.Injection;
using UI.Injection.Services.Interfaces;
using UI.Interfaces.Managers;
using UI.Localization;
using UI.Scripting.Base;
using UI.Scripting.Interfaces.Services;
using UI.Scripting.Models;
using UI.Scripting.Services;

namespace UI.Scripting.ViewModels
{
	[Export]
	[Export(typeof(IScriptRunner))]
	[Shared]
    public class MainScriptingViewModel : ViewBoss, IScriptRunner, IDriveDialog
	{
		private string _docTitle;
		private string _currentFile;
		private CodeCompletionService _completionItems;
		private IBreakpointMarkerService _breakpointService;
		#region DocTitle
		public string DocTitle
		{
			get => _docTitle;

			// Title returns DocTitle, so both change notifications are raised.
			set
			{
				if (value == _docTitle)
					return;

				_docTitle = value;
				RaisePropertyChanged(nameof(DocTitle));
				RaisePropertyChanged(nameof(Title));
			}
		}

		public string CurrentFile
		{
			get => _currentFile;

			// No equality check: setting the same path again still rebuilds the title, dropping
			// any asterisk. With a path ending in a.py the title becomes the Script_Editor text
			// followed by " - a.py"; null or empty gives the bare Script_Editor text. The path is
			// also passed on to the execution service.
			private set
			{
				_currentFile = value;
				var title = Strings.Script_Editor;
				if (_currentFile?.Length > 0)
					title = $"{title} - {System.IO.Path.GetFileName(_currentFile)}";

				DocTitle = title;
                Helper.ExecutionService.FilePath = _currentFile;
			}
		}
		#endregion

		public PythonLanguageHelper Helper { get; private set; }

		/// <summary>
		/// Has no backing field or change notification here; edits show up as the execution
		/// service's own property changes, which the title listener observes.
		/// </summary>
		public string EditableScript
		{
			get => Helper.ExecutionService.EditableScript;
			set => Helper.ExecutionService.EditableScript = value;
		}

		public CodeCompletionService CompletionItems
		{
			get => _completionItems;
			private set
			{
				if (value == _completionItems)
					return;

				_completionItems = value;
				RaisePropertyChanged(nameof(CompletionItems));
			}
		}

		public IBreakpointMarkerService BreakpointService
		{
			get => _breakpointService;
			set
			{
				if (value == _breakpointService)
					return;

				_breakpointService = value;
				RaisePropertyChanged(nameof(BreakpointService));

				// The breakpoint service receives the shaper's setup text; a null service is
				// stored but gets nothing.
				if (value != null)
					value.BaseString = Helper.Shaper.ScriptSetup;
			}
		}

        /// <summary>
        /// A new command object is built on each read, and a request while the service is already
        /// executing is ignored.
        /// </summary>
        public ICommand DebugRun => new DelegateCommand(() =>
        {
            if(!Helper.ExecutionService.Executing)
                Helper.ExecutionService.OnDebugExecute.Execute(null);
        });

		public ICommand Run => new AsyncDelegateCommand((Func<object, Task>) (async _ =>
		{
            if (!Helper.ExecutionService.Executing)
                await Helper.ExecutionService.OnExecute.ExecuteAsync(null);
        }));

		private readonly List<IDisposable> _sessionTokens = new List<IDisposable>();
		/// <summary>
		/// Master constructor. All others should chain this one
		/// </summary>
		[ImportingConstructor]
		public MainScriptingViewModel(IBreakpointMarkerService breakpointService) : base(new WindowParameters(null, false, null, true, false), null, true, true, true, true, null)
		{
			// Helper must exist before CompletionItems and BreakpointService are set, since both
			// read Helper.Shaper.
			Helper = new PythonLanguageHelper(breakpointService);
			if (breakpointService != null)
				breakpointService.Shaper = Helper.Shaper;
			DocTitle = Strings.Script_Editor;
            CompletionItems = new CodeCompletionService(Helper.Shaper);
            BreakpointService = breakpointService;

			// ScriptRecorderViewModel toggles the same static LogCommands flag on load and unload;
			// here Stopped sets it true whatever it was before Started.
			var disposable = Helper.ExecutionService.EventManager.Register(ExecutionState.Started,
				() =>
                {
                    BusinessLogic.Facade.CommandQueueItem.LogCommands = false;
                }
            );
			_sessionTokens.Add(disposable);

            disposable = Helper.ExecutionService.EventManager.Register(ExecutionState.Stopped,
                () =>
                {
                    BusinessLogic.Facade.CommandQueueItem.LogCommands = true;
                }
            );
            _sessionTokens.Add(disposable);
        }

		public override void Load(IGarsaliaWindow window = null)
		{
			base.Load(window);
			Helper.ExecutionService.Load(window);
			IoC.GetInstance<ILicenseAndAnalyticsWrapper>().SignalFeatureStart("PythonEdit");
        }

		public override void Unload()
		{
			base.Unload();
			Helper.ExecutionService.Unload();
			// Swaps the IScriptRunner registration back to a fresh mapping to
			// MainScriptingViewModel once this window unloads.
			DryCannoli.DryContainer.Unregister<IScriptRunner>();
			DryCannoli.DryContainer.Register<IScriptRunner, MainScriptingViewModel>();
			IoC.GetInstance<ILicenseAndAnalyticsWrapper>().SignalFeatureEnd("PythonEdit");
		}

		public override bool CanResize => true;
		public override bool SizeToContentManual => true;
		public override string Title => DocTitle;

		/// <summary>
		/// Define a property for the "New" button
		/// </summary>
		public DelegateCommand OnNewScript => new DelegateCommand(() =>
		{
			EditableScript = "";
			CurrentFile = null;
		});

		public override void ForceClose()
		{
			base.ForceClose();
			_listener?.Dispose();
		}

		/// <summary>
		/// Define a property for the "Open" button
		/// </summary>
		public ICommand OnLoadScript => new DelegateCommand(() =>
		{
			var dialog = Injector.GetInstance<IOpenFileService>();
			dialog.Filter = "python files (*.py)|*.py|All files (*.*)|*.*";
			dialog.ParentWindow = GetWindow;

			string filePath = "";
			// Only an explicit true from the dialog counts; false or null returns without touching
			// the editor.
			var result = dialog.ShowDialog() == true;
			if (result)
			{
				filePath = dialog.FileName;
			}
			else
			{
				// pressing cancel will exit the sub routine
				return;
			}

            if (filePath != null)
			{
				var text = System.IO.File.ReadAllText(filePath);

                // The old listener is disposed before the new text is set and the new one is armed
                // only afterwards, so loading the file does not itself mark the title with an
                // asterisk.
                _listener?.Dispose();

				EditableScript = text;
                CurrentFile = filePath;
                AddTitleBarModifierListener();
            }
		});

		private IDisposable _listener;
		private void AddTitleBarModifierListener()
		{
			// One-shot: the first change of EditableScript appends "*" once, turning "... - a.py"
			// into "... - a.py*", and the subscription then disposes itself; later edits add
			// nothing until the listener is armed again.
			_listener = Helper.ExecutionService.ObservePropertyChanged()
                .Where(p => p.EventArgs.PropertyName == nameof(Helper.ExecutionService.EditableScript))
				.Subscribe((p) =>
				{
					DocTitle += "*";
					_listener?.Dispose();
				});
		}

		/// <summary>
		/// A blank script or null facade returns an empty string without touching the editor;
		/// otherwise the editor text is replaced, the run is awaited, and the service's whole
		/// output is returned.
		/// </summary>
		public async Task<string> LoadAndRun(string script, IFacade facade)
		{
			if (string.IsNullOrWhiteSpace(script) || facade == null)
				return ""; // Nothing to do if we get a null as input
			EditableScript = script;
            await Helper.ExecutionService.RunScript(false, facade);
            return Helper.ExecutionService.ExecutionOutput;
		}

		/// <summary>
		/// Define a property for the "Save" button
		/// </summary>
		public DelegateCommand OnSaveScript => new DelegateCommand(() => SaveScript());

		/// <summary>
		/// Define a property for the "SaveAs" button
		/// </summary>
		public DelegateCommand OnSaveAsScript => new DelegateCommand(() =>
		{
			var code = EditableScript;
			var filePath = "";
			var dialog = Injector.GetInstance<ISaveFileService>();
			dialog.FileName = "NewScriptFile.py";
			dialog.Filter = "python files (*.py)|*.py|All files (*.*)|*.*";
			var result = dialog.ShowDialog() == true;
			if (result)
			{
				filePath = dialog.FileName;
			}

			// A cancelled dialog leaves the path empty, so nothing is written, yet the listener is
			// still re-armed below. StreamWriter(path) creates the file or overwrites it.
			if (filePath?.Length > 0)
			{
				//Create the file.
				var file = new StreamWriter(filePath);
				file.Write(code);
				file.Close();
				CurrentFile = filePath;
			}
			_listener?.Dispose();
			AddTitleBarModifierListener();
		});

		public ICommand OpenRunning => new DelegateCommand(() =>
		{
			ForceClose();
			// The cast below needs the workspace manager to return a ScriptRunningViewModel, which
			// then tracks this same execution service.
			var man = Injector.GetInstance<IWorkspaceManager>();
			((ScriptRunningViewModel) man.GetScriptRunningViewModel()).ExecutionService = Helper.ExecutionService;
			man.OpenPanel(PaneType.ScriptRunning);
		});

		/// <summary>
		/// Defines a property for the "Close" button
		/// </summary>
		public DelegateCommand OnClose => new DelegateCommand(ForceClose);

		/// <summary>
		/// Closes the bubble 
		/// </summary>
		public override bool Closing()
		{
			// A running script is cancelled only if CancelExecution is a DelegateCommand; the
			// window always agrees to close.
			Injector.GetInstance<IWorkspaceManager>().HideScriptEditor();
			if (Helper.ExecutionService.Executing)
			{
				((Helper.ExecutionService.CancelExecution as DelegateCommand))?.Execute();
			}
            Aggregator.GetEvent<WindowStateChangedEvent>().Publish(WindowStateChanged.WindowClosed);
            return true;
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			// Releases the Started and Stopped registrations made in the constructor.
			foreach (var token in _sessionTokens)
			{
				token.Dispose();
			}
			_sessionTokens.Clear();
		}

		#region Private helpers

		private void SaveScript()
		{
			var code = EditableScript;
			var filePath = CurrentFile;
			// Asks for a path only when no current file is set; otherwise it overwrites that file
			// without prompting.
			if (filePath == null || filePath.Length == 0)
			{
				var dialog = Injector.GetInstance<ISaveFileService>();
				dialog.FileName = "NewScriptFile.py";
				dialog.Filter = "python files (*.py)|*.py|All files (*.*)|*.*";
				
				var result = dialog.ShowDialog() == true;
				if (result)
				{
					filePath = dialog.FileName;
				}
			}

			if (filePath?.Length > 0)
			{
				//Create the file.
				var file = new StreamWriter(filePath);
				file.Write(code);
				file.Close();
				CurrentFile = filePath;
			}

			_listener?.Dispose();
			AddTitleBarModifierListener();
		}
		#endregion

	}
}
