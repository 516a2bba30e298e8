using UI.Interfaces.Data;

using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Managers
{
    /// <summary>
    /// An interface for projection, this is here because there are two ways to get the 
    /// projection settings.
    /// </summary>
    public interface IProjectionSettings
    {
        /// <summary>
        /// Gets or sets the projection mode of the host.
        /// </summary>
        ProjectionMode SelectedProjectionMode { get; set; }

        /// <summary>
        /// Gets or sets the plane to use when projecting features before taking
        /// a measurement.
        /// </summary>
        PlaneToy ProjectionPlane { get; set; }

        /// <summary>
        /// Gets a viewmodel for the projection plane option.
        /// </summary>
        IToyViewModel ProjectionPlaneVm { get; }
    }
}
