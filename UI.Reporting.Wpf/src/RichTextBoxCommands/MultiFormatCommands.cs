/*
 * Applies one formatting change to several annotation rich text boxes at once, each keyed by its
 * annotation. Every command picks the boxes that still differ from the target and passes them,
 * with the full dictionary, a per-box action and the facade, to RunOnBoxes, so boxes already in
 * the target state are never touched. The Display properties report the value all boxes share for
 * a combined control, and writing a non-null value runs the same change as executing the command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GARSALIA.Data.Metrology;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.RichTextBoxCommands;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;

namespace UI.Reporting.Wpf.RichTextBoxCommands
{
    /// <summary>
    /// Toggles underline across several annotation boxes as one undoable step, like the bold and
    /// italic toggles.
    /// </summary>
    public class MultiToggleUnderlineCommand : MultiToggleCommand
    {
        public MultiToggleUnderlineCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade) : base(boxes, facade)
        { }

        protected override void ExecuteOverride(object parameter)
        {
            // The target comes from whether every box is underlined: the boxes whose state equals
            // it are toggled, so all of them end in the same state. Example: 3 boxes with 2
            // underlined gives false, only the third toggles and all 3 end underlined; with all 3
            // underlined, all 3 toggle off.
            var currentState = GetToggleState();
            var boxesToChange = _boxes.Where(b => AnswerCommandState(b.Value.Commands.ToggleUnderlineCommand) == currentState).Select(row => row.Key).ToList();
            MultiRadRichTextCommand.RunOnBoxes(_boxes, boxesToChange, box => box.Commands.ToggleUnderlineCommand.Execute(null), Facade);
        }

        protected override bool GetToggleState()
        {
            return _boxes.All(b => AnswerCommandState(b.Value.Commands.ToggleUnderlineCommand));
        }
    }

    /// <summary>Sets one text alignment in several annotation boxes; DisplayAlignment is the one they share, or null.</summary>
    public class MultiChangeTextAlignmentCommand : MultiRadRichTextCommand
    {
        public MultiChangeTextAlignmentCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade) : base(boxes, facade)
        { }

        public RadTextAlignment? DisplayAlignment
        {
            get
            {
                // Distinct leaves one value when all boxes agree; mixed alignments or an empty
                // dictionary give a count other than 1 and so null.
                var all = _boxes.Values.Select(b => b.Document.Alignment).Distinct().ToList();
                return all.Count == 1 ? all[0] : null;
            }
            set
            {
                // A null from a mixed selection written back by the control changes nothing.
                if (value.HasValue)
                    ExecuteOverride(value.Value);
            }
        }

        protected override void ExecuteOverride(object parameter)
        {
            // An unconvertible parameter leaves every box as it is.
            if (!ChangeTextAlignmentCommand.TryConvertCommandParameter(parameter, out var alignment))
                return;
            RunOnBoxes(_boxes, _boxes.Where(b => b.Value.Document.Alignment != alignment).Select(b => b.Key).ToList(),
                box => box.Commands.ChangeTextAlignmentCommand.Execute(alignment), Facade);
        }
    }

    /// <summary>Sets one font family in several annotation boxes; DisplayFamily is the one they share, or null.</summary>
    public class MultiChangeFontFamilyCommand : MultiRadRichTextCommand
    {
        public MultiChangeFontFamilyCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade) : base(boxes, facade)
        { }

        public FontFamily DisplayFamily
        {
            get
            {
                var all = _boxes.Values.Select(b => b.Document.FontFamily).Distinct().ToList();
                return all.Count == 1 ? all[0] : null;
            }
            set
            {
                if (value != null)
                    ExecuteOverride(value);
            }
        }

        protected override void ExecuteOverride(object parameter)
        {
            if (!(parameter is FontFamily family))
                return;
            // Equals rather than != because FontFamily is a reference type; the static Equals also
            // copes with a null family in a document.
            RunOnBoxes(_boxes, _boxes.Where(b => !Equals(b.Value.Document.FontFamily, family)).Select(b => b.Key).ToList(),
                box => box.Commands.ChangeFontFamilyCommand.Execute(family), Facade);
        }
    }

    /// <summary>Sets one font size in several annotation boxes; DisplaySize is the one they share, or null.</summary>
    public class MultiChangeFontSizeCommand : MultiRadRichTextCommand
    {
        public MultiChangeFontSizeCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade) : base(boxes, facade)
        { }

        public double? DisplaySize
        {
            get
            {
                var all = _boxes.Values.Select(b => b.Document.FontSize).Distinct().ToList();
                return all.Count == 1 ? all[0] : null;
            }
            set
            {
                if (value.HasValue)
                    ExecuteOverride(value.Value);
            }
        }

        protected override void ExecuteOverride(object parameter)
        {
            // Only a boxed double passes this test, so a boxed int such as 12 is ignored.
            if (!(parameter is double size))
                return;
            // The comparison is exact, so 12.0 and 12.000001 count as different and the box is
            // changed.
            RunOnBoxes(_boxes, _boxes.Where(b => b.Value.Document.FontSize != size).Select(b => b.Key).ToList(),
                box => box.Commands.ChangeFontSizeCommand.Execute(size), Facade);
        }
    }
}
