using System.Drawing;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Gives a render color that views read and may change.
    /// </summary>
    public interface IObjectColor
    {
        /// <summary>
        /// The color that a node(s) should show the toy being rendered in.
        /// </summary>
        Color ObjectColor { get; set; }
    }
}
