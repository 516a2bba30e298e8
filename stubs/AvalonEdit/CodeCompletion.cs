// Stand-in for AvalonEdit's code completion (ICSharpCode.AvalonEdit.CodeCompletion): the pop-up window over a text
// area, its list of completion data, and insertion of the chosen item over the typed span. No filtering is done.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        double Priority { get; }

        /// <summary>Puts the item into the text area in place of the completion segment.</summary>
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionListBox : ListBox
    {
    }

    public class CompletionList : Control
    {
        public CompletionList()
        {
            ListBox.ItemsSource = CompletionData;
        }

        public CompletionListBox ListBox { get; } = new CompletionListBox();

        public IList<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();

        public bool IsFiltering { get; set; }

        public ICompletionData SelectedItem
        {
            get => ListBox.SelectedItem as ICompletionData;
            set => ListBox.SelectedItem = value;
        }

        public event EventHandler InsertionRequested;

        /// <summary>Asks the window to insert the selected item; nothing happens when none is selected.</summary>
        public void RequestInsertion(EventArgs e)
        {
            if (SelectedItem != null)
                InsertionRequested?.Invoke(this, e);
        }
    }

    public class CompletionWindow : Window
    {
        private readonly TextArea _textArea;

        /// <summary>The completion segment starts and ends at the caret when the window is made.</summary>
        public CompletionWindow(TextArea textArea)
        {
            _textArea = textArea;
            StartOffset = EndOffset = textArea.Caret.Offset;
            Content = CompletionList;
            CompletionList.InsertionRequested += (s, e) =>
            {
                var end = Math.Max(EndOffset, _textArea.Caret.Offset);
                CompletionList.SelectedItem.Complete(_textArea, new Segment(StartOffset, end - StartOffset), e);
            };
        }

        public CompletionList CompletionList { get; } = new CompletionList();

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        public bool ExpectInsertionBeforeStart { get; set; }

        private class Segment : ISegment
        {
            public Segment(int offset, int length)
            {
                Offset = offset;
                Length = length;
            }

            public int Offset { get; }
            public int Length { get; }
            public int EndOffset => Offset + Length;
        }
    }
}
