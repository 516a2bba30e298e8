/*
 * Hosts an AvalonEdit editor for Python scripts, loads its syntax highlighting from an embedded
 * resource, and attaches breakpoint support once a MainScriptingViewModel becomes the DataContext.
 * While a debug run is paused at a breakpoint, hovering over an identifier looks up its value in
 * the execution scope, or in the current frame's locals, and shows it in a styled tooltip. The
 * hover-start and hover-stop handlers share one ToolTip instance and a cached style. Context menu
 * handlers pass cut, copy and paste straight to the editor.
 */
namespace UI.Scripting.Wpf.Views
{
    using System;
    using System.Collections;
    using System.Composition;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Xml;
    using ICSharpCode.AvalonEdit.AddIn;
    using ICSharpCode.AvalonEdit.Document;
    using ICSharpCode.AvalonEdit.Highlighting;
    using ICSharpCode.AvalonEdit.Highlighting.Xshd;
    using IronPython.Runtime.Exceptions;
    using UI.Scripting.ViewModels;
    using UI.Scripting.Wpf.Services;
    using UI.WpfCore.WindowSupport;

    /// <summary>
    /// Interaction logic for MainScriptingView.xaml.
    /// </summary>
    [Export]
    public partial class MainScriptingView : GarsaliaWindow
    {
        /// <summary>
        /// Debug Tool Tip Resource
        /// </summary>
        private Style debugToolTipResource;

        /// <summary>
        /// Tool tip object.
        /// </summary>
        private ToolTip toolTip = new ToolTip();

        /// <summary>
        /// Initializes a new instance of the <see cref="MainScriptingView" /> class.
        /// </summary>
        [ImportingConstructor]
        public MainScriptingView()
       
        {
            // Creates textEditor from the XAML, so this must run before any line below that
            // touches the editor.
            this.InitializeComponent();

            // The resource name must match the manifest name exactly, otherwise
            // GetManifestResourceStream returns null.
            using (Stream s = Assembly.GetAssembly(typeof(MainScriptingView)).GetManifestResourceStream("UI.Scripting.Wpf.Resources.ICSharpCode.PythonBinding.Resources.Python.xshd"))
            {
                using (XmlTextReader reader = new XmlTextReader(s))
                {
                    // Parses the XSHD definition and resolves any named references through the
                    // shared HighlightingManager.
                    this.textEditor.SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            }

            // Breakpoint wiring waits for the view model, because the breakpoint service comes
            // from the DataContext.
            this.DataContextChanged += this.MainScriptingView_DataContextChanged;
            this.textEditor.MouseHover += this.TextEditor_MouseHover;
            this.textEditor.MouseHoverStopped += this.TextEditor_MouseHoverStopped;
        }

        /// <summary>
        /// Finds the word under the pointer and, only while execution is stopped at a breakpoint,
        /// formats that variable's value as the tooltip content.
        /// </summary>
        private void TextEditor_MouseHover(object sender, MouseEventArgs e)
        {
            // Null when the pointer is not over document text, for example past the last line.
            var positionFromPoint = this.textEditor.GetPositionFromPoint(e.GetPosition(this.textEditor));
            if (positionFromPoint == null)
            {
                return;
            }

            var lineNumber = positionFromPoint.Value.Line;
            var column = positionFromPoint.Value.Column;
            var offset = this.textEditor.Document.GetOffset(lineNumber, column);
            // Both bounds come from word borders around the hovered offset, and Math.Max turns a
            // -1 result (no border before it) into the document start.
            var wordStart = Math.Max(0, TextUtilities.GetNextCaretPosition(this.textEditor.Document, offset, LogicalDirection.Backward, CaretPositioningMode.WordBorder));
            var wordEnd = TextUtilities.GetNextCaretPosition(this.textEditor.Document, offset, LogicalDirection.Forward, CaretPositioningMode.WordBorder);
            var word = string.Empty;
            // A -1 end means no border after the offset, so the word stays empty and the lookup
            // below is skipped.
            if (wordEnd != -1)
            {
                var length = wordEnd - wordStart;
                word = this.textEditor.Document.GetText(wordStart, length);
            }

            var text = string.Empty;

            // The null-conditional means a missing or different DataContext simply produces no
            // tooltip.
            var breakpointService = (this.DataContext as MainScriptingViewModel)?.BreakpointService;
            if (breakpointService != null && word != string.Empty)
            {
                var executionService = breakpointService.ExecutionService;
                // Values are only read while a debug run is paused at a breakpoint, so the scope
                // holds a stable state.
                if (executionService != null && executionService.DebugExecution && executionService.DebugBreakpointReached)
                {
                    var scope = executionService.Scope;
                    // Names in the execution scope are checked first, and frame locals only if the
                    // name is not found here.
                    if (scope.GetVariableNames().Contains(word))
                    {
                        // A null variable is replaced by the string "None", so GetType and
                        // ToString below still work and the display reads like Python.
                        dynamic obj = scope.GetVariable(word) ?? "None";

                        var t = obj.GetType();
                        bool isValueType = t.IsPrimitive || t.IsEnum || t == typeof(decimal) || t == typeof(string);
                        // Lists are flattened into one line, with null items shown as None; for
                        // example, items 1, null and 3 give "1, None, 3".
                        if (obj is IList)
                        {
                            IList list = obj as IList;
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0; i < list.Count; i++)
                            {
                                var v = list[i];
                                sb.Append(v?.ToString() ?? "None");
                                if (i < list.Count - 1)
                                {
                                    sb.Append(", ");
                                }
                            }

                            // word is what the tooltip shows, so each branch sets it together with
                            // text.
                            word = text = sb.ToString();
                        }
                        else if (isValueType)
                        {
                            word = text = obj.ToString();
                        }
                        else
                        {
                            // Other objects are described through their public instance
                            // properties, one line each.
                            var fields = (t).GetProperties(BindingFlags.Instance | BindingFlags.Public);

                            if (fields != null)
                            {
                                if (fields is PropertyInfo[] &&
                                    ((PropertyInfo[])fields).Length == 0)
                                {
                                    // With no public properties, the object's own ToString is the
                                    // whole description.
                                    text = obj.ToString();
                                }
                                else
                                {
                                    foreach (var field in fields)
                                    {
                                        var f = field as PropertyInfo;
                                        if (f != null && f.CanRead)
                                        {
                                            string s;
                                            // Indexers need index arguments for GetValue, so they
                                            // are listed as <Indexed> instead of being read.
                                            if (field.GetIndexParameters().Length == 0)
                                            {
                                                object value;
                                                try
                                                {
                                                    value = field.GetValue(obj);
                                                }
                                                catch (Exception ex)
                                                {
                                                    // A throwing getter does not abort the tooltip;
                                                    // reflection usually wraps the error, so the inner
                                                    // exception's type name is shown, such as
                                                    // "<NullReferenceException>".
                                                    value = "<" + (ex.InnerException ?? ex).GetType().Name + ">";
                                                }

                                                // For a String property Name holding "a", this
                                                // yields "   Name (String): a" followed by a
                                                // newline.
                                                s = string.Format(
                                                    "   {0} ({1}): {2}\n",
                                                    field.Name,
                                                    field.PropertyType.Name,
                                                    value);
                                            }
                                            else
                                            {
                                                s = string.Format(
                                                    "   {0} ({1}): <Indexed>\n",
                                                    field.Name,
                                                    field.PropertyType.Name);
                                            }

                                            text += s;
                                        }
                                    }
                                }

                                word = text;
                            }
                        }
                    }
                    else
                    {
                        // Local variable may have changed. Check if it is available in scope of current execution frame.
                        var curFrameVarName = "__CurFrame__";
                        // The name is missing from the scope, so the locals of the paused frame
                        // stored under this key are tried.
                        if (scope.GetVariableNames().Contains(curFrameVarName))
                        {
                            var frame = scope.GetVariable(curFrameVarName) as TraceBackFrame;
                            var localScope = frame?.f_locals as IDictionary;
                            if (localScope != null)
                            {
                                try
                                {
                                    // If the key is absent or its value is null, the lookup or
                                    // ToString throws; the exception is swallowed and text stays
                                    // empty, so no tooltip appears.
                                    word = text = localScope[word].ToString();
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }
                        }
                    }
                }
            }

            // A tooltip opens only when a value was found, which leaves hovering over ordinary
            // text without effect.
            if (!string.IsNullOrWhiteSpace(text))
            {
                // The style is cached after the first successful lookup; TryFindResource returns
                // null when the key is absent, so the lookup repeats on later hovers.
                if (this.debugToolTipResource == null)
                {
                    this.debugToolTipResource = (Style)Application.Current.TryFindResource("DebugToolTipStyle");
                }

                this.toolTip.Style = this.debugToolTipResource;
                this.toolTip.PlacementTarget = this;
                this.toolTip.Content = word;
                this.toolTip.IsOpen = true;
                // Marking the event handled stops further hover handling once the tooltip is
                // shown.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes the shared tooltip opened on hover, whatever it was showing.
        /// </summary>
        private void TextEditor_MouseHoverStopped(object sender, MouseEventArgs e)
        {
            this.toolTip.IsOpen = false;
        }

        /// <summary>
        /// Connects the view model's breakpoint service to this editor as a left margin, a
        /// background renderer and a line transformer, then sets editor display options.
        /// </summary>
        private void MainScriptingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast to BreakpointMarkerService is needed because the same object is added below
            // as a renderer and a transformer.
            var breakpointService = (this.DataContext as MainScriptingViewModel).BreakpointService as BreakpointMarkerService;
            breakpointService.Document = this.textEditor.Document;
            breakpointService.Editor = this.textEditor;
            // Inserting at index 0 places the breakpoint margin ahead of any margins already
            // present.
            this.textEditor.TextArea.LeftMargins.Insert(0, new BreakPointMargin(breakpointService));
            this.textEditor.TextArea.TextView.BackgroundRenderers.Add(breakpointService);

            this.textEditor.TextArea.TextView.LineTransformers.Add(breakpointService);
            // These options turn on current-line highlighting, visible whitespace and a column
            // ruler, convert tabs to spaces, and let cut/copy with no selection take the whole
            // line.
            this.textEditor.Options.HighlightCurrentLine = true;
            this.textEditor.Options.HideCursorWhileTyping = true;
            this.textEditor.Options.EnableTextDragDrop = true;
            this.textEditor.Options.ConvertTabsToSpaces = true;
            this.textEditor.Options.ShowColumnRuler = true;
            this.textEditor.Options.ShowSpaces = true;
            this.textEditor.Options.ShowTabs = true;
            this.textEditor.Options.CutCopyWholeLine = true;
        }

        /// <summary>
        /// Each menu handler uses the editor's own clipboard command, so the CutCopyWholeLine
        /// option set above applies to it.
        /// </summary>
        private void CutMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            this.textEditor.Cut();
        }

        private void CopyMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            this.textEditor.Copy();
        }

        /// <summary>
        /// Pastes at the caret, replacing the selection if there is one.
        /// </summary>
        private void PasteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            this.textEditor.Paste();
        }
    }
}
