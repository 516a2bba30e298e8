using GARSALIA.Graphics;

namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// An interface for saved views
    /// </summary>
    public interface ISavedCameraView
    {
        /// <summary>
        /// The name of the view
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The camera position for the view
        /// </summary>
        CameraState CamState { get; }
    }
}
