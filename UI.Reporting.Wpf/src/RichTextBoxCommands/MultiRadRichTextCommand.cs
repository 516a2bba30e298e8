/*
 * Base for commands that act on several rich text boxes, each keyed by its drawing annotation,
 * while the Telerik command base stays bound to the first box. It holds the boxes and the facade
 * for subclasses, reads each box's non-public current span style by reflection, and shares one RTF
 * provider for snapshots. RunOnBoxes records each box's RTF before and after a change and packs
 * them all into one undoable text command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.RichTextBoxCommands;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using Telerik.Windows.Controls.RichTextBoxCommands;
using UI.BusinessLogic.Commands;
using Telerik.Windows.Documents.Media;

namespace UI.Reporting.Wpf.RichTextBoxCommands
{
    public abstract class MultiRadRichTextCommand : RichTextBoxCommandBase, IGarsaliaRadRichTextCommand
    {
        protected readonly Dictionary<DrawingAnnotation, RadRichTextBox> _boxes;
        protected readonly IFacade Facade;

        /// <summary>
        /// The dictionary must hold at least one box, since First throws on an empty one.
        /// </summary>
        protected MultiRadRichTextCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade)
            : base(boxes.First().Value)
        {
            this.Facade = facade;
            _boxes = boxes;
        }

        /// <summary>
        /// Returns null when the property is not found or when its value is not a Span.
        /// </summary>
        public static Span GetCurrentSpanStyle(RadRichTextBox box)
        {
            var propInfo = box.GetType().GetProperty(
                "CurrentSpanStyle",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);

            return propInfo?.GetValue(box) as Span;
        }

        public static readonly RtfFormatProvider RtfFormatter = new RtfFormatProvider();

        /// <summary>
        /// Changes the given boxes, keeping each one's text before and after, and runs one text
        /// command holding them all, so the change is undone as one step.
        /// </summary>
        internal static void RunOnBoxes(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, List<DrawingAnnotation> boxesToChange, Action<RadRichTextBox> change, IFacade facade)
        {
            if (!boxesToChange.Any())
                return;
            var undoRtfs = new Dictionary<DrawingAnnotation, string>();
            var redoRtfs = new Dictionary<DrawingAnnotation, string>();
            foreach (var k in boxesToChange)
            {
                // Exporting before and after the change lets undo and redo restore the exact RTF
                // of each box.
                undoRtfs.Add(k, RtfFormatter.Export(boxes[k].Document));
                change(boxes[k]);
                redoRtfs.Add(k, RtfFormatter.Export(boxes[k].Document));
            }
            new SetDrawingTextBoxTextCommand(facade, redoRtfs, undoRtfs).Run();
        }
    }
}
