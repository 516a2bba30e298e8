using ICSharpCode.AvalonEdit.Document;
using System;
using UI.Scripting.Wpf.Services;

namespace UI.Scripting.Wpf.Models
{
    /// <summary>
    /// Text markers mark a section with a marker.
    /// </summary>
    /// <seealso cref="ICSharpCode.AvalonEdit.Document.ISegment" />
    public interface ITextMarker : ISegment
    {
        /// <summary>
        /// Gets or sets the start offset.
        /// </summary>
        /// <value>
        /// The start offset.
        /// </value>
        new int StartOffset { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        new int Length { get; set; }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        void Delete();

        /// <summary>
        /// Called when [deleted].
        /// </summary>
        void OnDeleted();

        /// <summary>
        /// Gets a value indicating whether this instance is deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is deleted; otherwise, <c>false</c>.
        /// </value>
        bool IsDeleted { get; }

        /// <summary>
        /// Occurs when [deleted].
        /// </summary>
        event EventHandler Deleted;

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        /// <remarks>
        /// Either a brush or a color.
        /// </remarks>
        object BackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the color of the foreground.
        /// </summary>
        /// <value>
        /// The color of the foreground.
        /// </value>
        /// <remarks>
        /// Either a brush or a color.
        /// </remarks>
        object ForegroundColor { get; set; }

        /// <summary>
        /// Gets or sets the font weight.
        /// </summary>
        /// <value>
        /// The font weight.
        /// </value>
        /// <remarks>
        /// Either double or FontWeight.
        /// </remarks>
        object FontWeight { get; set; }

        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        /// <value>
        /// The font style.
        /// </value>
        /// <remarks>
        /// Either a double or FontStyle.
        /// </remarks>
        object FontStyle { get; set; }

        /// <summary>
        /// Gets or sets the type of the marker.
        /// </summary>
        /// <value>
        /// The type of the marker.
        /// </value>
        TextMarkerTypes MarkerTypes { get; set; }

        /// <summary>
        /// Gets or sets the color of the marker.
        /// </summary>
        /// <value>
        /// The color of the marker.
        /// </value>
        object MarkerColor { get; set; }

        /// <summary>
        /// Gets or sets a tag user data object.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// Sets the service.
        /// </summary>
        /// <value>
        /// The service.
        /// </value>
        ITextMarkerService Service { set; }
    }

    /// <summary>
    /// Defines whether this is only intended for an immediate action or
    /// something potentially more persistant.
    /// </summary>
    [Flags]
    public enum TextMarkerTypes
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// The squiggly underline
        /// </summary>
        SquigglyUnderline = 1,

        /// <summary>
        /// The normal underline
        /// </summary>
        NormalUnderline = 2,

        /// <summary>
        /// The dotted underline
        /// </summary>
        DottedUnderline = 4,

        /// <summary>
        /// The line in scroll bar
        /// </summary>
        LineInScrollBar = 256,

        /// <summary>
        /// The scroll bar right triangle
        /// </summary>
        ScrollBarRightTriangle = 1024,

        /// <summary>
        /// The scroll bar left triangle
        /// </summary>
        ScrollBarLeftTriangle = 2048,

        /// <summary>
        /// The circle in scroll bar
        /// </summary>
        CircleInScrollBar = 4096
    }
}
