using UI.Interfaces.Managers;

namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// An interface that exposes the viewmodel attached to the views in the host.
    /// </summary>
    public interface IExposeGraphicsPaneViewModel
    {
        /// <summary>
        /// Gets the view model attached to the host pane.
        /// </summary>
        IGraphicsPaneViewModel GraphicsPaneViewModel { get; }
    }
}
