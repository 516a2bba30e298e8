/*
 * Holds one script line's breakpoint state and its text-marker data for the marker service.
 * Setting a colour or IsSet asks the service to redraw, and Delete removes the marker through that
 * service, which then marks it deleted. The service must be given through Service before either
 * has any effect.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using UI.Scripting.Interfaces;
using UI.Scripting.Wpf.Services;

namespace UI.Scripting.Wpf.Models
{
    /// <summary>
    /// The marker of one script line (LineNumber counts from 0). Clicking it in the margin sets or
    /// clears the breakpoint, on lines that can run only. Any change asks the service to redraw.
    /// </summary>
    public class BreakpointMarker : ITextMarker, IBreakpointMarker
    {
        private ITextMarkerService _service;
        private object _backgroundColor;
        private object _foregroundColor;
        private bool _isSet;

        public int StartOffset { get; set; }
        public int Length { get; set; }
        public int Offset => StartOffset;
        /// <summary>
        /// Example: StartOffset 10 and Length 5 give EndOffset 15, one past the last covered
        /// character.
        /// </summary>
        public int EndOffset => StartOffset + Length;

        public bool IsDeleted { get; private set; }
        public event EventHandler Deleted;

        /// <summary>
        /// Without a service nothing is removed and IsDeleted stays false.
        /// </summary>
        public void Delete() => _service?.Remove(this);

        public void OnDeleted()
        {
            IsDeleted = true;
            Deleted?.Invoke(this, EventArgs.Empty);
        }

        public object BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                Redraw();
            }
        }

        public object ForegroundColor
        {
            get => _foregroundColor;
            set
            {
                _foregroundColor = value;
                Redraw();
            }
        }

        public object FontWeight { get; set; }
        public object FontStyle { get; set; }
        public TextMarkerTypes MarkerTypes { get; set; }
        public object MarkerColor { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// Write-only; the service that creates the marker sets it.
        /// </summary>
        public ITextMarkerService Service
        {
            set => _service = value;
        }

        public bool IsSet
        {
            get => _isSet;
            set
            {
                _isSet = value;
                Redraw();
            }
        }

        public bool IsSelectable { get; set; }
        public int LineNumber { get; set; }
        public string Text { get; set; }
        public bool InExecutionMode { get; set; }

        /// <summary>
        /// A new command is made on each read; on a line that is not selectable a click does
        /// nothing.
        /// </summary>
        public ICommand OnClick => new DelegateCommand(() =>
        {
            if (IsSelectable)
                IsSet = !IsSet;
        });

        /// <summary>
        /// A no-op until a service is set.
        /// </summary>
        private void Redraw() => _service?.Redraw(this);
    }
}
