using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using GARSALIA.Logging;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using UI.Scripting.ViewModels;
using UI.WpfCore.CoreLogic;

namespace UI.Scripting.Wpf.Controls
{
    /// <summary>
    /// Provides extended behavior for the AvalonEdit TextEditor control.
    /// </summary>
    public static class AvalonEditExtensions
    {
        /// <summary>
        /// Sets the bindable text.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetBindableText(UIElement element, object value)
        {
            element.SetValue(BindableTextProperty, value);
        }

        /// <summary>
        /// Gets the bindable text.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static object GetBindableText(UIElement element)
        {
            return element.GetValue(BindableTextProperty);
        }

        /// <summary>
        /// Called when [text changed].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnBindableTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a TextEditor whose DataContext is already a MainScriptingViewModel is synced;
            // any other target, or one whose DataContext is set later, is ignored for this change.
            if (!(d is ICSharpCode.AvalonEdit.TextEditor control && control.DataContext is MainScriptingViewModel vm))
                return;

            // A control is wired once; each later value change only pushes text, so no duplicate
            // TextChanged handlers pile up. Collected references give a null target and never
            // match.
            if (!_textListeners.Any(l =>
            {
                ICSharpCode.AvalonEdit.TextEditor editor;
                l.TryGetTarget(out editor);
                return control == editor;
            }))
            {
                control.TextChanged += (s, e1) =>
                {
                    // Every keystroke copies the full editor text into the execution service, so
                    // the script to run always matches the editor.
                    vm.Helper.ExecutionService.EditableScript = control.Text;
                };

                // add listener so we don't link multiple handlers to a single control
                _textListeners.Add(new System.WeakReference<ICSharpCode.AvalonEdit.TextEditor>(control));
            }

            // Comparing first stops a loop: setting control.Text raises TextChanged, which updates
            // the source binding and would call back here with the same value.
            if (control.Text != (string)e.NewValue)
            {
                // The cast needs the bound value to be a string or null; any other type throws
                // here even though the property is typed object.
                control.Text = (string)e.NewValue;

                // Set directly as well, since the handler wired above only runs after it has been
                // attached.
                vm.Helper.ExecutionService.EditableScript = control.Text;
            }
        }

        /// <summary>
        /// Called when [completion items changed].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnCompletionItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the avalon edit text editor
            if (d is ICSharpCode.AvalonEdit.TextEditor control &&
                control.DataContext is MainScriptingViewModel vm &&
                !_completionListeners.Keys.Any(l =>
                {
                    ICSharpCode.AvalonEdit.TextEditor editor;
                    l.TryGetTarget(out editor);
                    return control == editor;
                }))
            {
                // Completion refreshes on every text change, including paste and undo, not only
                // typed input; TextEntering is used only to close the window.
                control.TextChanged += OnTextEntered;
                control.TextArea.TextEntering += OnTextEntering;
                // A null window marks the editor as registered with no pop-up open.
                _completionListeners.Add(new WeakReference<ICSharpCode.AvalonEdit.TextEditor>(control), null);
            }
        }

        /// <summary>
        /// Sets the completion items.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetCompletionItems(UIElement element, object value)
        {
            element.SetValue(CompletionItemsProperty, value);
        }

        /// <summary>
        /// Gets the completion items.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static object GetCompletionItems(UIElement element)
        {
            return element.GetValue(CompletionItemsProperty);
        }

        /// <summary>
        /// Called when [text entered].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private static void OnTextEntered(object sender, System.EventArgs eventArgs)
        {
            try
            {
                var avalonEditTextEditor = sender as ICSharpCode.AvalonEdit.TextEditor;
                // Throws when the sender is not a TextEditor or the DataContext is not the
                // expected view model; the catch below logs it instead of letting it escape the
                // event.
                var vm = avalonEditTextEditor.DataContext as MainScriptingViewModel;
                // Only the text before the caret is handed over, for example "abc.de" with the
                // caret at 4 gives "abc.".
                vm.CompletionItems.CreateCompletionItems(avalonEditTextEditor.Text.Substring(0, avalonEditTextEditor.CaretOffset));

                var result = vm.CompletionItems;
                // An empty result leaves any existing window as it is and opens none.
                if (!result.Any())
                    return;

                // Get existing item or create a new one.
                WeakReference<ICSharpCode.AvalonEdit.TextEditor> ieditor = null;
                // The lambda sets ieditor on every key it visits, so when a match is found it
                // holds that key; when none is found it is replaced just below.
                if (!_completionListeners.Keys.Any(t =>
                {
                    ICSharpCode.AvalonEdit.TextEditor editor;
                    t.TryGetTarget(out editor);
                    ieditor = t;
                    return avalonEditTextEditor == editor;
                }))
                {
                    // Handles an editor that gets text changes without ever being registered by
                    // OnCompletionItemsChanged.
                    ieditor = new WeakReference<ICSharpCode.AvalonEdit.TextEditor>(sender as ICSharpCode.AvalonEdit.TextEditor);
                    _completionListeners.Add(ieditor, null);
                }

                // Close any window still open for this editor before opening a new one.
                _completionListeners[ieditor]?.Close();

                // Create the popup window
                var completionWindow = new CompletionWindow(avalonEditTextEditor.TextArea)
                {
                    ExpectInsertionBeforeStart = false
                };

                // Theme brushes are looked up at runtime; a missing resource yields null and
                // leaves the list at the default look.
                completionWindow.CompletionList.ListBox.Background = Application.Current.TryFindResource("UiDarkBrush") as System.Windows.Media.Brush;
                completionWindow.CompletionList.ListBox.Foreground = Application.Current.TryFindResource("PrimaryForegroundBrush") as System.Windows.Media.Brush;

                // Overwriting keeps one tracked window per editor; the window replaced here was
                // closed above.
                _completionListeners[ieditor] = completionWindow;

                var data = completionWindow.CompletionList.CompletionData;

                // Clear everything that is currently in the list
                data.Clear();

                // Loop through and insert all items that meet the requirements.
                foreach (UI.Scripting.Wpf.Models.CodeCompletionItem item in result.OfType<UI.Scripting.Wpf.Models.CodeCompletionItem>())
                    data.Add(item);

                // No item is preselected, so Tab with nothing chosen inserts nothing.
                completionWindow.CompletionList.SelectedItem = null;
                // Filtering lets further typing narrow the list to matching entries.
                completionWindow.CompletionList.IsFiltering = true;
                completionWindow.SizeToContent = SizeToContent.WidthAndHeight;
                completionWindow.Show();
            }
            catch (Exception ex)
            {
                // Any failure in building the pop-up is logged and swallowed, so typing never
                // breaks because of completion.
                LogItFactory.Instance.GetLogger(nameof(AvalonEditExtensions)).Error("Unable to show intellisense.", ex);
            }
        }

        /// <summary>
        /// Determines when the Completion help (popup) is closed.
        /// </summary>
        /// <param name="sender">The object sending this event..</param>
        /// <param name="e">The event arguments containing the parameters of this event.</param>
        private static void OnTextEntering(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Hacky. Fast. Yeah baby.
            var editor = (sender as TextArea).FindAncestor<ICSharpCode.AvalonEdit.TextEditor>();

            // Clear out. If there is no registered listener. 
            var wr = _completionListeners.Keys.FirstOrDefault(t =>
            {
                ICSharpCode.AvalonEdit.TextEditor avalonEditTextEditor;
                t.TryGetTarget(out avalonEditTextEditor);
                return editor == avalonEditTextEditor;
            });
            // Editors never registered for completion are left untouched.
            if (wr == null)
                return;
            // Null means no window is open for this editor.
            var window = _completionListeners[wr];

            // only act while a completion window is open.
            if (e.Text.Length > 0 && window != null)
            {
                // Only the last character of the composed text decides the action, so a
                // multi-character composition ending in a separator still closes.
                var last = e.Text.Last();

                // Insert the selected completion item if we have a tab
                if (last == '\t')
                {
                    // Passing the event lets the list insert the selected item and mark the event
                    // handled, so the tab itself may not reach the document.
                    window.CompletionList.RequestInsertion(e);
                    window.Close();
                    // Clearing the entry keeps later keystrokes from acting on a closed window.
                    _completionListeners[wr] = null;

                    return;
                }

                // These separators end the current word, so the pop-up closes and the character is
                // typed as normal.
                switch(last)
                {
                    case ' ':
                    case '.':
                    case '\n':
                    case '(':
                    case ')':
                        window.Close();
                        _completionListeners[wr] = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Text Property Metadata.
        /// </summary>
        private static readonly FrameworkPropertyMetadata TextPropertyMetadata = new FrameworkPropertyMetadata(null,
                                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                                                                                OnBindableTextChanged,
                                                                                null,
                                                                                false,
                                                                                UpdateSourceTrigger.PropertyChanged);

        /// <summary>
        /// Bindable Text Dependency Property
        /// </summary>
        public static readonly DependencyProperty BindableTextProperty =
            DependencyProperty.RegisterAttached("BindableText",
            typeof(object),
            typeof(AvalonEditExtensions),
            TextPropertyMetadata);

        /// <summary>
        /// A list of weak references for text editors which are listening to their respective model view model.
        /// </summary>
        private static readonly System.Collections.Generic.List<System.WeakReference<ICSharpCode.AvalonEdit.TextEditor>> _textListeners = new System.Collections.Generic.List<System.WeakReference<ICSharpCode.AvalonEdit.TextEditor>>();

        /// <summary>
        /// Completion Items Metadata.
        /// </summary>
        private static readonly FrameworkPropertyMetadata CompletionPropertyMetadata = new FrameworkPropertyMetadata(null,
                                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                                                                                OnCompletionItemsChanged,
                                                                                null,
                                                                                false,
                                                                                UpdateSourceTrigger.PropertyChanged);

        /// <summary>
        /// Completion Items Dependency Property
        /// </summary>
        public static readonly DependencyProperty CompletionItemsProperty =
            DependencyProperty.RegisterAttached("CompletionItems",
            typeof(object),
            typeof(AvalonEditExtensions),
            CompletionPropertyMetadata);

        /// <summary>
        /// Holds the list of weak refs to the avalon edit completion listeners.
        /// </summary>
        /// <remarks>
        /// The GC will recollect everything besides the
        /// key which is a weak reference so the GC can collect an control when it needs to.
        /// </remarks>
        private static readonly System.Collections.Generic.Dictionary<WeakReference<ICSharpCode.AvalonEdit.TextEditor>, ICSharpCode.AvalonEdit.CodeCompletion.CompletionWindow> _completionListeners = new System.Collections.Generic.Dictionary<WeakReference<ICSharpCode.AvalonEdit.TextEditor>, ICSharpCode.AvalonEdit.CodeCompletion.CompletionWindow>();
    }
}
