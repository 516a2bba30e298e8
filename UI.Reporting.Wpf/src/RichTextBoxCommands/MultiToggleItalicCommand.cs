/*
 * Toggles italic across several rich text boxes as one undoable step, taking an RTF snapshot of
 * each changed box before and after the toggle.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;

namespace UI.Reporting.Wpf.RichTextBoxCommands
{
    public class MultiToggleItalicCommand : MultiToggleCommand
    {
        public MultiToggleItalicCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade) : base(boxes, facade)
        { }

        protected override void ExecuteOverride(object parameter)
        {
            var undoRtfs = new Dictionary<DrawingAnnotation, string>();
            var redoRtfs = new Dictionary<DrawingAnnotation, string>();

            // Gets the combined toggle state of all boxes
            var currentState = GetToggleState();

            // Example: with one italic box and one plain box the combined state is false, so only
            // the plain box is toggled; with both italic, both are toggled off, so the selection
            // always ends uniform.
            var boxesToChange = _boxes.Where(b => AnswerCommandState(b.Value.Commands.ToggleItalicCommand) == currentState).Select(row => row.Key).ToList();

            if (!boxesToChange.Any())
                return;

            foreach (var k in boxesToChange)
            {
                undoRtfs.Add(k, RtfFormatter.Export(_boxes[k].Document));
                _boxes[k].ToggleItalic();
                redoRtfs.Add(k, RtfFormatter.Export(_boxes[k].Document));
            }

            new SetDrawingTextBoxTextCommand(Facade, redoRtfs, undoRtfs).Run();
        }

        protected override bool GetToggleState()
        {
            // True only if every box reports italic, so the selection reads as italic only when
            // all of it is.
            return _boxes.All(b => AnswerCommandState(b.Value.Commands.ToggleItalicCommand));
        }
    }
}
