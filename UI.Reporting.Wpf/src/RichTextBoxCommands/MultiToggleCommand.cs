/*
 * Base for toggle commands over several rich text boxes keyed by drawing annotation. The Telerik
 * toggle base is bound to the first box, so at least one box is needed. The class holds the boxes
 * and the facade for subclasses and reuses the shared RTF provider.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.RichTextBoxCommands;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;

namespace UI.Reporting.Wpf.RichTextBoxCommands
{
    public abstract class MultiToggleCommand : ToggleCommandBase, IGarsaliaRadRichTextCommand
    {
        protected readonly Dictionary<DrawingAnnotation, RadRichTextBox> _boxes;
        protected readonly IFacade Facade;
        protected static Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider RtfFormatter => MultiRadRichTextCommand.RtfFormatter;

        protected MultiToggleCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade) : base(boxes.First().Value)
        {
            this.Facade = facade;
            _boxes = boxes;
        }

        /// <summary>
        /// Reads a command's non-public GetToggleState by reflection; a missing method or a
        /// non-bool result counts as false.
        /// </summary>
        protected static bool AnswerCommandState(ToggleCommandBase cmd)
        {
            var returnValue = false;

            // Invoke the GetToggleState method on the command, since it is not public
            var answerObject = cmd.GetType().GetMethod("GetToggleState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)?.Invoke(cmd, null);
            if (answerObject is bool boolCurrentState)
                returnValue = boolCurrentState;

            return returnValue;
        }
    }
}
