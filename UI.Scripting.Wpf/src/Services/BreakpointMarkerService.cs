/*
 * Keeps one breakpoint marker per line of the editor's document and runs an interactive debugger
 * from the IronPython trace callback. Assigning a document rebuilds the markers on every text
 * change, and the language shaper marks which lines are selectable. The engine calls OnEngineTrace
 * for each call, line and return event. OnTraceback then either stops, for a set breakpoint or a
 * pending step, and highlights the line, or it continues on its own. OnEngineTrace then blocks on
 * an AutoResetEvent. The step-in, step-over, step-out and continue commands set mode flags and
 * signal that event to release the engine.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using IronPython.Runtime;
using IronPython.Runtime.Exceptions;
using Microsoft.Scripting.Hosting.Providers;
using GARSALIA.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UI.Injection;
using UI.Scripting.Interfaces;
using UI.Scripting.Interfaces.Services;
using UI.Scripting.Wpf.Models;

namespace UI.Scripting.Wpf.Services
{
    using System.Composition;

    [Export(typeof(IBreakpointMarkerService))]
    public class BreakpointMarkerService : TextMarkerService<BreakpointMarker>, IBreakpointMarkerService, IBackgroundRenderer
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("BreakpointMarkerService");

        private ILanguageShaper _languageShaper;
        private IExecutionService _executionService;
        /// <summary>
        /// State of the most recent trace event, captured by OnTraceback and read by the Traceback*
        /// helpers.
        /// </summary>
        private TraceBackFrame _curFrame;
        private FunctionCode _curCode;
        private string[] _currentLines;
        private string _curResult;
        private object _curPayload;

        /// <summary>
        /// Step modes: step-over and step-out clear themselves and switch to single step once their
        /// call depth drops back to zero.
        /// </summary>
        private bool _bSingleStep = false;
        private bool _bStepOut = false;
        private bool _bStepOver = false;
        private bool _scriptStopRequested;
        /// <summary>
        /// Returned to the engine from each traced event so tracing keeps going in that frame; each
        /// step command assigns it.
        /// </summary>
        private TracebackDelegate _traceback;
        /// <summary>
        /// Starts unsignaled. Each Set releases one WaitOne in OnEngineTrace, and a Set made before
        /// the wait is kept, so an auto-continue issued inside OnTraceback does not block.
        /// </summary>
        private AutoResetEvent _dbgContinue = new AutoResetEvent(false);
        /// <summary>
        /// Call depth for step-over and step-out: "call" events push and "return" events pop.
        /// </summary>
        private Stack<String> _FunctionCallStack = new Stack<string>();

        public IExecutionService ExecutionService
        {
            get => _executionService;
            set
            {
                // Null assignments are ignored, so the previous service stays in use.
                if (value == null)
                    return;
                _executionService = value;
            }
        }

        public ILanguageShaper Shaper
        {
            get => _languageShaper;
            set => _languageShaper = value;
        }

        public bool CanDebug
        {
            get
            {
                // True when at least one line is executable, meaning a breakpoint can be placed
                // somewhere.
                return Markers.Cast<IBreakpointMarker>().Any(m => m.IsSelectable);
            }
        }

        public event EventHandler ScriptReadyToTerminateAtBreak;

        object IBreakpointMarkerService.Create(int startOffset, int length)
        {
            return this.Create(startOffset, length);
        }

        /// <summary>
        /// The calling thread blocks after every event until a command signals _dbgContinue. When a
        /// stop is requested, the event is raised and, once released, null is returned instead of
        /// _traceback.
        /// </summary>
        public TracebackDelegate OnEngineTrace(TraceBackFrame frame, string result, object payload)
        {
            if (ScriptStopRequested)
            {
                ScriptReadyToTerminateAtBreak?.Invoke(this, null);
                _dbgContinue.WaitOne();
                return null;
            }
            OnTraceback(frame, result, payload);
            _dbgContinue.WaitOne();
            return _traceback;
        }

        public string BaseString { get; set; }

        public bool ScriptStopRequested
        {
            get => _scriptStopRequested;
            set
            {
                // Logs the value held before the assignment, not the new one.
                logger.Debug("ScriptStopRequested =" + _scriptStopRequested.ToString());
                _scriptStopRequested = value; 
            }
        }

        private void OnTraceback(TraceBackFrame frame, string result, object payload)
        {
            _curFrame = frame;
            if(null == _curFrame)
            {
                return;
            }
            _curCode = frame.f_code;
            _ = (frame.f_code); //  <-- NOTE!!!!   This is important !!!!
            _curResult = result;
            _curPayload = payload;

            // Publishes the frame to the script scope under __CurFrame__ so script code can
            // inspect it.
            ExecutionService.Scope.SetVariable("__CurFrame__", _curFrame);

            var lineNumber = ((int)_curFrame.f_lineno) - 1;

            var marker =  Markers.Cast<BreakpointMarker>()
                .FirstOrDefault(m => m.LineNumber == lineNumber);


            // Frames whose file path contains PythonLibs count as library code and are never
            // stopped in.
            var isSystemFunction = _curCode?.co_filename.Contains("PythonLibs") ?? false;
            var doBreak = marker?.IsSet ?? false;

            // Every event except an unstepped hit on a set breakpoint goes here; a set breakpoint
            // hit during step-over or step-out is handled as a step.
            if (isSystemFunction || !doBreak || _bStepOver || _bStepOut)
            {   //if the marker is null or not set..  just execute command or if need be single step
                logger.Debug("Traceback Execute System or non-set marker");
                var lineno = _curFrame.f_lineno;
                var funcName = _curCode.co_name;
                System.Console.WriteLine("Line {0} Func {1} Result {2}", lineno, funcName, result);
                // The reached flag is cleared only when neither a set breakpoint nor single step
                // applies.
                if (!doBreak && !_bSingleStep)
                {
                    ExecutionService.DebugBreakpointReached = false;
                }
                // Example: stepping over a module line that calls foo(). The "call" pushes foo
                // (depth 1), and each event inside foo continues. Foo's "return" pops to 0 and
                // switches to single step, so the next module "line" stops. A "line" at depth 0
                // sets bReached and stops on that very event.
                if (_bStepOver)
                {
                    var bReached = false;
                    switch (result)
                    {
                        case "call":
                            _FunctionCallStack.Push(funcName);
                            break;
                        case "line":
                            if (_FunctionCallStack.Count == 0)
                            {
                                bReached = true;
                            }
                            break;
                        case "return":
                            if (_FunctionCallStack.Count != 0)
                            {
                                _FunctionCallStack.Pop();
                            }
                            break;
                        default:
                            break;
                    }
                    if (_FunctionCallStack.Count == 0)
                    {
                        _bSingleStep = true;
                        _bStepOver = false;  //to stop back in single step
                        ExecutionService.DebugBreakpointReached = true;
                    }
                    if (!bReached)
                    {
                        // Signals _dbgContinue before OnEngineTrace waits, so the engine runs on
                        // without user input.
                        var command = OnContinue as DelegateCommand;
                        command?.Execute();
                        return;
                    }
                }
                else if (_bStepOut)
                {
                    // The stack is seeded with one entry, so the current function's "return" pops
                    // it to zero and stops on that event. Nested calls push and pop in between. At
                    // module level there is nothing to leave, so single step starts at once.
                    if (funcName != "<module>")
                    {
                        switch (result)
                        {
                            case "call":
                            {
                                _FunctionCallStack.Push(funcName);
                                break;
                            }
                            case "return":
                            {
                                if (_FunctionCallStack.Count != 0)
                                {
                                    _FunctionCallStack.Pop();
                                }
                                break;
                            }
                        }
                        if (_FunctionCallStack.Count == 0)
                        {
                            _bSingleStep = true;
                            _bStepOut = false;  //to stop back in single step
                            ExecutionService.DebugBreakpointReached = true;
                        }
                        else
                        {
                            var command = OnContinue as DelegateCommand;
                            command?.Execute();
                            return;
                        }
                    }
                    else //End of script
                    {
                        _bSingleStep = true;
                        _bStepOut = false;  //to stop back in single step
                        ExecutionService.DebugBreakpointReached = true;
                    }
                }
                // Library frames, and events seen without single step, continue on their own;
                // otherwise this event becomes a stop.
                if (isSystemFunction || !_bSingleStep)  
                {
                    //don't do anything just pop it up to continue
                    var command = OnContinue as DelegateCommand;
                    command?.Execute();
                    return;
                }
                else //stop here and update markers and wait for continue user interaction
                {
                    if (!isSystemFunction && marker != null)
                    {
                        if (_bSingleStep)
                        {
                            EnsureLineVisible(marker.LineNumber);
                        }
                        // Only a line that has a marker is highlighted, and SetColors clears the
                        // previous highlight. Clearing single step means later events pass unless
                        // a command re-arms it or a set breakpoint is hit.
                        SetColors(marker, Colors.LightSeaGreen, Colors.Black);
                    }
                    _bSingleStep = false;
                }
                return; //don't wait for continue from here; fall out of scope
            }

            // Reached only for a set breakpoint outside step-over and step-out, so marker is
            // non-null here.
            ExecutionService.DebugBreakpointReached = true;
            //at this point it is a set breakpoint so show the marker and change its color.
            EnsureLineVisible(marker.LineNumber);

            // The stop is colored by event kind: call dark blue, line yellow, return brown.
            switch (result)
            {
                case "call":
                    TracebackCall(marker);
                    return;
                case "line":
                    TracebackLine(marker);
                    return;
                case "return":
                    TracebackReturn(marker);
                    return;
            }
            // Any other event kind is reported to the user, and the engine still waits for a
            // command afterwards.
            System.Windows.MessageBox.Show($"{result} not supported!");
        }

        private void EnsureLineVisible(int lineNumber)
        {
            // Editor work is queued on the dispatcher, so the trace thread does not wait for the
            // scrolling.
            var dispatcher = IoC.Current.Container.GetInstance<IDispatcher>();

            dispatcher.BeginInvoke(() =>
            {
                var editor = (TextEditor)this.Editor;
                //check to see if this breakpoint is visible; if not stick it in the middle.
                var visLine = editor.TextArea.TextView.GetVisualLine(lineNumber + 1);
                if (visLine == null)
                {
                    logger.Debug("Breakpoint not presently visible... scrolling into view!");
                    // Scrolls the line to the top of the view and moves the caret to its start.
                    var top = editor.TextArea.TextView.GetVisualTopByDocumentLine(lineNumber + 1);
                    editor.ScrollToVerticalOffset(top);
                    var startOffset = editor.Document.GetOffset(lineNumber + 1, 0);
                    editor.TextArea.Caret.Offset = startOffset;
                }
            });
        }

        private void SetColors(BreakpointMarker marker, Color background, Color foreground)
        {
            //reset all markers backgrounds
            Markers.Cast<BreakpointMarker>().ToList().ForEach(m => { m.ForegroundColor = null; m.BackgroundColor = null; });
            // With a null marker, every marker is left uncolored.
            if (marker != null)
            {
                marker.BackgroundColor = background;
                marker.ForegroundColor = foreground;
            }
        }

        private void TracebackCall(BreakpointMarker marker)
        {
            var line = _curFrame.f_lineno;
            var funcName = _curCode.co_name;
            var fileNane = _curCode.co_filename;
            Console.WriteLine("Call {0} on line {1} of {2}", funcName, line, fileNane);
            SetColors(marker, Colors.DarkBlue, Colors.White);
        }

        private void TracebackReturn(BreakpointMarker marker)
        {
            Console.WriteLine("Return {0}", _curCode.co_name);
            SetColors(marker, Colors.SaddleBrown, Colors.White);
        }

        private void TracebackLine(BreakpointMarker marker)
        {
            var line = _curFrame.f_lineno;
            var funcName = _curCode.co_name;
            Console.WriteLine("Line {0} Func {1}",line,funcName);
            SetColors(marker, Colors.Yellow, Colors.Black);
        }

        /// <summary>
        /// Each getter returns a new command. Step in arms single step, so the very next traced
        /// event stops.
        /// </summary>
        public ICommand OnStepIn
        {
            get
            {
                return new DelegateCommand(() =>
            {
                logger.Debug("OnStepIn");
                _traceback = new TracebackDelegate(OnEngineTrace);
                _bSingleStep = true;
                ExecuteStep();
            });
            }
        }

        /// <summary>
        /// Releases one waiting OnEngineTrace call, or pre-signals the next one.
        /// </summary>
        private void ExecuteStep()
            {
            logger.Debug("ExecuteStep");
            _dbgContinue.Set();
                }



        public ICommand OnStepOut
                {
            get
            {
                return new DelegateCommand(() =>
                {
                    logger.Debug("OnStepOut");
                    _traceback = new TracebackDelegate(OnEngineTrace);
                    _bStepOut = true;
                    _bSingleStep = false;
                    _bStepOver = false;
                    _FunctionCallStack.Clear();
                    // The seed entry stands for the frame being left, so its own return pops it.
                    _FunctionCallStack.Push("StepOutBegin");
                    ExecuteStep();
                });
            }
        }

        public ICommand OnStepOver
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    logger.Debug("OnStepOver");
                    _traceback = new TracebackDelegate(OnEngineTrace);
                    //assume it is on a breakpoint and single step through until it returns to base;
                    _bSingleStep = false;
                    _bStepOver = true;
                    _bStepOut = false;
                    // Depth starts at zero, and calls made from the current line push it up.
                    _FunctionCallStack.Clear();
                    ExecuteStep();
                });
            }
        }

        public ICommand OnContinue
        {
            get
            {
                // Leaves the step flags untouched and only releases the engine; OnTraceback also
                // runs this command to auto-continue.
                return new DelegateCommand(() =>
            {
                logger.Debug("OnContinue");
                _traceback = new TracebackDelegate(OnEngineTrace);
                ExecuteStep();
            });
        }
        }

        public override TextDocument Document
        {
            get => base.Document;
            set
            {
                base.Document = value;
                if (value == null) return;

                // Rebuilds markers from the full text on each change. Markers are matched by line
                // index, not by content.
                Action linesHandler = () =>
                {
                    // Empty or whitespace-only text removes every marker.
                    if (string.IsNullOrWhiteSpace(Document.Text))
                    {
                        Markers.Clear();
                        return;
                    }
                    // Each marker covers its line plus one "\n", so offsets advance by line length
                    // + 1. For example, "a=1\nb=2" gives markers at offsets 0 and 4.
                    string[] sep = { "\n" };
                    var lines = Document.Text.Split(sep, StringSplitOptions.None);
                    _currentLines = lines.ToArray();
                    var lineShaper = this._languageShaper;
                    int offset = 0;
                    for (int i = 0; i < this._currentLines.Length; i++)
                    {
                        var line = this._currentLines[i];
                        var startOffset = offset;
                        var marker = Markers.Cast<BreakpointMarker>()
                            .FirstOrDefault(m => m.LineNumber == i);
                        if (marker != null)
                        {
                            var text = line + "\n";
                            if (marker.IsSet)
                            {
                                // A set breakpoint is dropped when the text at its index changes,
                                // including when inserted or deleted lines above shift a different
                                // line onto it.
                                if (marker.Text != text)
                                {   //clear the state if the line changed
                                    marker.IsSet = false;
                                }
                            }
                            marker.Text = text;
                            marker.StartOffset = startOffset;
                            marker.Length = marker.Text.Length;
                            marker.IsSelectable = lineShaper.IsLineExecutable(line);
                        }
                        else
                        {
                            // New markers start with the bare line length; the next rebuild widens
                            // them to include the newline.
                            marker = this.Create(startOffset, line.Length) as BreakpointMarker;
                            marker.IsSelectable = lineShaper.IsLineExecutable(line);
                            marker.LineNumber = i;
                            marker.Text = line + "\n";
                        }
                        offset += marker.Text.Length;
                        logger.Debug($"created marker for line {line} at linenumber {i}");

                    }
                    // When lines were deleted, the markers past the new last line are removed.
                    RemoveAll(m => ((BreakpointMarker)m).LineNumber >= _currentLines.Length);
                    logger.Debug($"There are {_currentLines.Length} lines; there are {Markers.Count} markers");
                };
                // The handler is attached to the new document and also run once right away.
                this.Document.TextChanged += (s, e) => linesHandler();
                linesHandler();
            }
        }

    }
}
