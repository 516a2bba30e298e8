using System.Drawing;
using System.Linq;
using UI.Settings;

namespace UI.Interfaces.Managers
{
    /// <summary>
    /// Interface for detailing the color theme manager
    /// </summary>
    public interface IColorThemeManager
    {
        /// <summary>
        /// Gets the current color theme
        /// </summary>
        ColorTheme Current { get; }

        #region Graphics3D

        /// <summary>
        /// Gets the 3D Graphics background color used to denote the background of the GDT 3D graphics views  
        /// </summary>
        Color Graphics3DBackgroundColor { get; }

        /// <summary>
        /// Gets the 3D Graphics background color used to denote the background of the GDT 3D graphics views in printing
        /// or if the color theme is Accessible 
        /// </summary>
        Color Graphics3DBackgroundColorForPrinting { get; }

        /// <summary>
        /// Gets the 3D Graphics edge color used to denote the edges of the 3D geometry in the GDT 3D graphics views  
        /// </summary>
        Color Graphics3DEdgeColor { get; }

        /// <summary>
        /// Gets the 3D Graphics edge color used to denote the edges of the 3D geometry in the GDT 3D graphics views in printing
        /// or if the color theme is Accessible 
        /// </summary>
        Color Graphics3DEdgeColorForPrinting { get; }

        /// <summary>
        /// Gets the 3D Graphics highlight color used to denote hightlighted 3D graphics
        /// </summary>
        Color Graphics3DHighlightColor { get; }

        /// <summary>
        /// Gets the 3D Graphics highlect color used to denote highlected 3D graphics
        /// </summary>
        Color Graphics3DHighlectColor { get; }

        /// <summary>
        /// Gets the 3D Graphics selection color used to denote selected 3D graphics
        /// </summary>
        Color Graphics3DSelectColor { get; }

        /// <summary>
        /// Gets the 3D Graphics selection color used to denote selected 3D graphics in printing
        /// or if the color theme is Accessible 
        /// </summary>
        Color Graphics3DSelectColorForPrinting { get; }

        /// <summary>
        /// Gets the 3D Graphics color used to denote the outline of the selection shaded box
        /// </summary>
        Color Graphics3DSelectionBoxOutlineColor { get; }

        /// <summary>
        /// Gets the 3D Graphics color used to denote the fill of the selection shaded box
        /// </summary>
        Color Graphics3DSelectionBoxFillColor { get; }

        /// <summary>
        /// Gets the 3D Graphics color used for text drawn from the PMI overlay
        /// </summary>
        Color Graphics3DPMITextColor { get; }

        #endregion Graphics3D
    }
}
