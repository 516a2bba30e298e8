using ICSharpCode.AvalonEdit.Document;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using UI.Scripting.Wpf.Models;
using UI.Settings;

namespace UI.Scripting.Wpf.Services
{
    /// <summary>
    /// A marker service which manages the text markers of a document.
    /// </summary>
    public interface ITextMarkerService
    {
        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets the text markers.
        /// </summary>
        /// <value>
        /// The text markers.
        /// </value>
        IEnumerable<ITextMarker> TextMarkers { get; }

        /// <summary>
        /// Removes the specified marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        void Remove(ITextMarker marker);

        /// <summary>
        /// Removes all.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        void RemoveAll(Predicate<ITextMarker> predicate);

        /// <summary>
        /// Gets the markers at offset.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        IEnumerable<ITextMarker> GetMarkersAtOffset(int offset);


        /// <summary>
        /// Gets or sets the document.
        /// </summary>
        /// <value>
        /// The document.
        /// </value>
        TextDocument Document { get; set; }

        /// <summary>
        /// Gets or sets the editor.
        /// </summary>
        /// <value>
        /// The editor.
        /// </value>
        object Editor { get; set; }

        /// <summary>
        /// Redraws the specified segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        void Redraw(ISegment segment);

        /// <summary>
        /// Gets the markers.
        /// </summary>
        /// <value>
        /// The markers.
        /// </value>
        SafeObservableCollection<ITextMarker> Markers { get; }
    }
}
