using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace FennoVan.Communication.Messaging.Settings
{
    /// <summary>
    /// Settings for Graphics engine and visualization
    /// </summary>
    public interface IGraphicsSettings : IBaseSettings
    {
        /// <summary>
        /// Bit-mask for the graphic layers to show.
        /// </summary>
        FennoVan.Core.Data.GraphicLayer Filter { get; set; }

        /// <summary>
        /// Indicates whether to show metrology objects.
        /// </summary>
        /// <value><c>true</c> if [show metrology objects]; otherwise, <c>false</c>.</value>
        bool ShowMetrologyObjects { get; set; }

        /// <summary>
        /// Indicates whether to show cell objects.
        /// </summary>
        /// <value><c>true</c> if [show cell objects]; otherwise, <c>false</c>.</value>
        bool ShowCellObjects { get; set; }

        /// <summary>
        /// Indicates whether to show robot objects.
        /// </summary>
        /// <value><c>true</c> if [show robot objects]; otherwise, <c>false</c>.</value>
        bool ShowMachineObjects { get; set; }

        /// <summary>
        /// Indicates whether to show programming objects.
        /// </summary>
        /// <value><c>true</c> if [show programming objects]; otherwise, <c>false</c>.</value>
        bool ShowProgrammingObjects { get; set; }

        /// <summary>
        /// Shader color for background.
        /// </summary>
        Color BackgroundColor { get; set; }

        /// <summary>
        /// Shader color for selection of items.
        /// </summary>
        Color SelectionColor { get; set; }

        /// <summary>
        /// Shader color to highlight colliding items.
        /// </summary>
        Color CollidingColor { get; set; }

        /// <summary>
        /// Shader color used to highlight items which are involved in the alignment process.
        /// </summary>
        Color AlignmentHighlightColor { get; set; }

        /// <summary>
        /// Shader color for primitives.
        /// </summary>
        Color PrimitiveColor { get; set; }

        /// <summary>
        /// Shader color for callout.
        /// </summary>
        Color CalloutColor { get; set; }

        /// <summary>
        /// Callout font color.
        /// </summary>
        Color CalloutFontColor { get; set; }

        /// <summary>
        /// Callout font size.
        /// </summary>
        int CalloutFontSize { get; set; }

        /// <summary>
        /// Indicates whether visual helper graphical elements are allowed or not.
        /// </summary>
        /// <value><c>true</c> if visual effects are enabled; otherwise, <c>false</c>.</value>
        bool VisualEffectsEnabled { get; set; }

        /// <summary>
        /// Shows the triad control in the visualization.
        /// </summary>
        bool ShowAxisTriadControl { get; set; }

        /// <summary>
        /// Shows the grid in the viz.
        /// </summary>
        bool ShowGrid { get; set; }

        /// <summary>
        /// Shows the debugging control in the viz.
        /// </summary>
        bool ShowDebuggingControl { get; set; }

        /// <summary>
        /// Sets the how much a line should be close to be selected
        /// </summary>
        double LineSelectionCloseness { get; set; }

        /// <summary>
        /// Defines current FennoVan application theme.
        /// </summary>
        /// <value>
        /// Theme of the application.
        /// </value>
        AppTheme AppTheme { get; set; }

    }
}
