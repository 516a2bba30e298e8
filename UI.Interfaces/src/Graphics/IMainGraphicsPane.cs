using System;

using UI.Interfaces.UI;

using GARSALIA.GraphicsPanes;

namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// An interface for having an <see cref="IGraphicsPane"/>.
    /// </summary>
    public interface IMainGraphicsPane : IDisposable
    {
        /// <summary>
        /// Gets a graphics pane from the <see cref="IView"/>.
        /// </summary>
        IGraphicsPane GraphicsPane { get; }
    }
}
