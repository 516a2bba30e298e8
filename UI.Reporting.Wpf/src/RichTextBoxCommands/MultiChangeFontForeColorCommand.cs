/*
 * Applies one text fore color across several rich text boxes and exposes their combined color for
 * binding. Setting ActiveColor and executing with a color parameter both go through SetColor.
 * SetColor recolors only the boxes whose current span differs, snapshots each one as RTF before
 * and after, and records the whole change as one undoable text command. Reading ActiveColor
 * compares the current span color of every box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Media;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;

namespace UI.Reporting.Wpf.RichTextBoxCommands
{
    public class MultiChangeFontForeColorCommand : MultiChangeColorCommand, INotifyPropertyChanged
    {
        /// <summary>
        /// Two-way bindable color: a mixed selection reads as Transparent, and setting it recolors
        /// the boxes before the change is raised.
        /// </summary>
        public Color ActiveColor
        {
            get => GetActiveColor();
            set
            {
                SetColor(value);
                OnPropertyChanged();
            }
        }

        public MultiChangeFontForeColorCommand(Dictionary<DrawingAnnotation, RadRichTextBox> boxes, IFacade facade) : base(boxes, facade)
        {
            // Only a single-box command tracks caret style changes, so ActiveColor refreshes as
            // the caret moves inside that one box.
            if (boxes.Count == 1)
                boxes.First().Value.CurrentSpanStyleChanged += OnCurrentSpanStyleChanged;
        }

        private void OnCurrentSpanStyleChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(ActiveColor));
        }

        protected override void ExecuteOverride(object parameter)
        {
            var createdColor = CreateColor(parameter);
            if (createdColor != null)
                SetColor(createdColor.Value);
        }

        private void SetColor(Color color)
        {
            var undoRtfs = new Dictionary<DrawingAnnotation,string>();
            var redoRtfs = new Dictionary<DrawingAnnotation, string>();

            // Example: boxes showing red and blue, with red chosen, select only the blue box, so
            // the red one stays out of the undo step.
            var boxesToChange = _boxes.Where(b=>GetCurrentSpanStyle(b.Value).ForeColor != color).Select(row=>row.Key).ToList();

            if (!boxesToChange.Any())
                return;

            foreach (var k in boxesToChange)
            {
                undoRtfs.Add(k, RtfFormatter.Export(_boxes[k].Document));
                _boxes[k].Commands.ChangeFontForeColorCommand.Execute(color);
                redoRtfs.Add(k, RtfFormatter.Export(_boxes[k].Document));
            }

            new SetDrawingTextBoxTextCommand(Facade, redoRtfs, undoRtfs).Run();
        }

        /// <summary>
        /// Example: two red boxes give red; a red and a blue box give Transparent, as does an empty
        /// dictionary.
        /// </summary>
        private Color GetActiveColor()
        {
            if (_boxes.Count == 0)
                return Colors.Transparent;

            // Gets the actual color
            var returnValue = GetCurrentSpanStyle(_boxes.Values.First()).ForeColor;

            if (_boxes.Count > 1)
                foreach (var b in _boxes)
                    if (!GetCurrentSpanStyle(b.Value).ForeColor.Equals(returnValue))
                        return Colors.Transparent;
            return returnValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
