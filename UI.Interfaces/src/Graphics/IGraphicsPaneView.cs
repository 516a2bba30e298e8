using System;

using UI.Interfaces.Data;
using UI.Interfaces.UI;

using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;

namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// This is the contract for a host for <see cref="GARSALIA.GraphicsPanes.IGraphicsPane"/>.
    /// </summary>
    public interface IGraphicsPaneView : IView, IDisposable
    {
        /// <summary>
        /// Gets or sets the host object either directly or through its property syntax.
        /// </summary>
        /// <remarks>
        /// This object should be a Panel or a derived implementation.  This host allows the
        /// graphics pane to parent/unparent the control root to an arbitrary parent control.
        /// This is necessary to support multiple views feature.
        /// </remarks>
        object Host { get; set; }

        /// <summary>
        /// Gets an object that implements the <see cref="GARSALIA.GraphicsPanes.IGraphicsPane"/>
        /// interface.
        /// </summary>
        IGraphicsPane GraphicsPane { get; }
        
        /// <summary>
        /// Gets or sets a flag indicating if the orbit cursor should be shown when orbiting
        /// </summary>
        bool DisableOrbitCursor { get; set; }
    }
}
