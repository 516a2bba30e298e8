using System;
using System.Composition;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using UI.Scripting.Interfaces;

namespace UI.Scripting.Wpf.Models
{
    /// <summary>
    /// One entry of the editor's completion pop-up; a new one per entry, made by the completion
    /// service. Choosing it puts its text in place of the completion segment.
    /// </summary>
    [Export(typeof(ICodeCompletionItem))]
    public class CodeCompletionItem : ICodeCompletionItem, ICompletionData
    {
        public string Text { get; set; }
        public object Content => Text;
        public object Description { get; set; }
        public double Priority => 0;
        public int ArgumentIndex { get; set; }
        public ImageSource Image => null;

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, Text);
            textArea.Caret.Offset = completionSegment.Offset + Text.Length;
        }
    }
}
