using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Logging;
using IN_UserScripts.Data.Base;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Prism.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Scripting.Base;
using UI.Scripting.Interfaces.Services;
using UI.Scripting.Shapers;

namespace UI.Scripting.Services
{
	/// <summary>
	/// Runs the editable script in IronPython on a thread of its own. Each run gets a new scope:
	/// the shaper's ScriptSetup (clr.AddReference of the program's assemblies, the IN_* imports)
	/// runs in it first, then the script, so script line numbers match the editor. The facade is
	/// tied to the script thread (ScriptableObject.SetFacade) and the IN_* log, print() and errors
	/// all go to ExecutionOutput. A debug run traces through the breakpoint service.
	/// </summary>
	public class PythonExecutionService : ViewModelBase, IExecutionService, ISupportScriptOutput
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PythonExecutionService");

		/// <summary>IronPython needs a deeper stack than the default for nested scripts.</summary>
		private const int ScriptThreadStackSize = 16 * 1024 * 1024;

		private readonly PythonShaper _shaper;
		private readonly IBreakpointMarkerService _breakpointService;
		private Thread _scriptThread;
		private string _editableScript = "";
		private string _executionOutput = "";
		private bool _executing;
		private bool _debugExecution;
		private bool _debugBreakpointReached;

		public PythonExecutionService(PythonShaper shaper, IBreakpointMarkerService breakpointService) : base(false, false, false, false)
		{
			_shaper = shaper;
			_breakpointService = breakpointService;
			if (breakpointService != null)
			{
				// The service reads Scope and sets DebugBreakpointReached while it traces.
				breakpointService.ExecutionService = this;
				breakpointService.ScriptReadyToTerminateAtBreak += (s, e) => AbortScriptThread();
			}

			EventManager = new EventManager<ExecutionState>(ExecutionState.Stopped);
			OnExecute = new AsyncDelegateCommand<object>(_ => RunScript(false, ActiveFacade));
			OnDebugExecute = new AsyncDelegateCommand<object>(_ => RunScript(true, ActiveFacade));
			CancelExecution = new DelegateCommand(Cancel);
			OnClear = new DelegateCommand(() => ExecutionOutput = "");
		}

		public string EditableScript
		{
			get => _editableScript;
			set
			{
				if (value == _editableScript)
					return;
				_editableScript = value;
				RaisePropertyChanged(nameof(EditableScript));
			}
		}

		public string ExecutionOutput
		{
			get => _executionOutput;
			set
			{
				_executionOutput = value;
				RaisePropertyChanged(nameof(ExecutionOutput));
			}
		}

		public AsyncDelegateCommand<object> OnExecute { get; }
		public ICommand OnDebugExecute { get; }
		public ICommand CancelExecution { get; }
		public ICommand OnClear { get; }

		public ScriptingLanguages SupportedLanguage => ScriptingLanguages.Python;

		public bool Executing
		{
			get => _executing;
			private set
			{
				_executing = value;
				RaisePropertyChanged(nameof(Executing));
			}
		}

		public bool DebugExecution
		{
			get => _debugExecution;
			private set
			{
				_debugExecution = value;
				RaisePropertyChanged(nameof(DebugExecution));
			}
		}

		public bool DebugBreakpointReached
		{
			get => _debugBreakpointReached;
			set
			{
				_debugBreakpointReached = value;
				RaisePropertyChanged(nameof(DebugBreakpointReached));
			}
		}

		public EventManager<ExecutionState> EventManager { get; }

		public string FilePath { get; set; }

		public ScriptEngine Engine { get; private set; }
		public ScriptSource Script { get; private set; }
		public ScriptScope Scope { get; private set; }

		/// <summary>
		/// A second run while one is going is ignored. Output starts empty for each run; the task
		/// ends when the script has ended, failed or been cancelled.
		/// </summary>
		public async Task RunScript(bool inDebug, IFacade facade)
		{
			if (Executing)
				return;

			Executing = true;
			DebugExecution = inDebug;
			DebugBreakpointReached = false;
			ExecutionOutput = "";
			if (_breakpointService != null)
				_breakpointService.ScriptStopRequested = false;
			EventManager.Fire(ExecutionState.Started);

			var done = new TaskCompletionSource<bool>();
			_scriptThread = new Thread(() =>
			{
				try
				{
					Execute(inDebug, facade);
				}
				finally
				{
					done.TrySetResult(true);
				}
			}, ScriptThreadStackSize)
			{
				IsBackground = true,
				Name = "Python script"
			};
			_scriptThread.Start();

			try
			{
				await done.Task;
			}
			finally
			{
				_scriptThread = null;
				DebugExecution = false;
				Executing = false;
				EventManager.Fire(ExecutionState.Stopped);
			}
		}

		private void Execute(bool inDebug, IFacade facade)
		{
			try
			{
				try
				{
					// The IN_* objects find the facade and their output logger by this thread.
					ScriptableObject.SetFacade(facade, this);

					var engine = GetEngine();
					Scope = engine.CreateScope();
					engine.CreateScriptSourceFromString(_shaper.ScriptSetup, SourceCodeKind.Statements).Execute(Scope);

					Script = string.IsNullOrEmpty(FilePath)
						? engine.CreateScriptSourceFromString(EditableScript ?? "", SourceCodeKind.File)
						: engine.CreateScriptSourceFromString(EditableScript ?? "", FilePath, SourceCodeKind.File);

					if (inDebug && _breakpointService != null)
						Python.SetTrace(engine, _breakpointService.OnEngineTrace);
					try
					{
						Script.Execute(Scope);
					}
					finally
					{
						if (inDebug && _breakpointService != null)
							Python.SetTrace(engine, null);
					}
				}
				catch (ThreadAbortException)
				{
					Thread.ResetAbort();
					ExecutionOutput += "Script execution cancelled.\n";
				}
			}
			catch (Exception ex)
			{
				logger.Error("Script execution failed", ex);
				var text = Engine?.GetService<ExceptionOperations>().FormatException(ex) ?? ex.ToString();
				ExecutionOutput += text.EndsWith("\n") ? text : text + "\n";
			}
		}

		/// <summary>
		/// Made on the first run and kept. PythonLibs beside the program, and the script's own
		/// folder, are on the import path; print() and the engine's error output go to
		/// ExecutionOutput.
		/// </summary>
		private ScriptEngine GetEngine()
		{
			if (Engine == null)
			{
				var engine = Python.CreateEngine();
				var paths = engine.GetSearchPaths();
				paths.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PythonLibs"));
				engine.SetSearchPaths(paths);

				var output = new OutputStream(this);
				engine.Runtime.IO.SetOutput(output, Encoding.UTF8);
				engine.Runtime.IO.SetErrorOutput(output, Encoding.UTF8);
				Engine = engine;
			}

			var folder = string.IsNullOrEmpty(FilePath) ? null : Path.GetDirectoryName(FilePath);
			if (!string.IsNullOrEmpty(folder))
			{
				var paths = Engine.GetSearchPaths();
				if (!paths.Contains(folder))
				{
					paths.Add(folder);
					Engine.SetSearchPaths(paths);
				}
			}
			return Engine;
		}

		private void Cancel()
		{
			if (!Executing)
				return;
			// A script held at a breakpoint is released by the breakpoint service, which then
			// raises ScriptReadyToTerminateAtBreak; any other run is stopped at once.
			if (DebugExecution && _breakpointService != null)
				_breakpointService.ScriptStopRequested = true;
			AbortScriptThread();
		}

		private void AbortScriptThread()
		{
			var thread = _scriptThread;
			if (thread != null && thread != Thread.CurrentThread && thread.IsAlive)
				thread.Abort();
		}

		/// <summary>
		/// IronPython writes print() and its error output as bytes to the runtime's stream; this
		/// turns them into text on the receiver.
		/// </summary>
		private class OutputStream : Stream
		{
			private readonly ISupportScriptOutput _receiver;
			private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();

			public OutputStream(ISupportScriptOutput receiver)
			{
				_receiver = receiver;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				var chars = new char[_decoder.GetCharCount(buffer, offset, count)];
				_decoder.GetChars(buffer, offset, count, chars, 0);
				_receiver.ExecutionOutput += new string(chars);
			}

			public override bool CanRead => false;
			public override bool CanSeek => false;
			public override bool CanWrite => true;
			public override long Length => throw new NotSupportedException();
			public override long Position
			{
				get => throw new NotSupportedException();
				set => throw new NotSupportedException();
			}

			public override void Flush()
			{
			}

			public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
			public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
			public override void SetLength(long value) => throw new NotSupportedException();
		}
	}
}
