/*
 * Toggles bold across several rich text boxes as one undoable step and brings them to a common
 * state, keeping each changed box's RTF from before and after the toggle.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;

namespace UI.Reporting.Wpf.RichTextBoxCommands
{
    public class MultiToggleBoldCommand : MultiToggleCommand
    {
        public MultiToggleBoldCommand(Dictionary<DrawingAnnotation, Telerik.Windows.Controls.RadRichTextBox> boxes, IFacade facade) : base(boxes, facade)
        { }

        protected override void ExecuteOverride(object parameter)
        {
            var undoRtfs = new Dictionary<DrawingAnnotation, string>();
            var redoRtfs = new Dictionary<DrawingAnnotation, string>();

            // Gets the combined toggle state of all boxes
            var currentState = GetToggleState();

            // Example: with two bold boxes and one plain box the combined state is false, so only
            // the plain box is toggled and all three end bold; if all three are bold, all are
            // toggled off.
            var boxesToChange = _boxes.Where(b => AnswerCommandState(b.Value.Commands.ToggleBoldCommand) == currentState).Select(row => row.Key).ToList();

            if (!boxesToChange.Any())
                return;

            foreach (var k in boxesToChange)
            {
                undoRtfs.Add(k, RtfFormatter.Export(_boxes[k].Document));
                _boxes[k].ToggleBold();
                redoRtfs.Add(k, RtfFormatter.Export(_boxes[k].Document));
            }

            new SetDrawingTextBoxTextCommand(Facade, redoRtfs, undoRtfs).Run();
        }

        protected override bool GetToggleState()
        {
            // True only if every box reports bold.
            return _boxes.All(b => AnswerCommandState(b.Value.Commands.ToggleBoldCommand));
        }
    }
}
