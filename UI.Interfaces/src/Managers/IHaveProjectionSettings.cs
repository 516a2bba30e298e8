namespace UI.Interfaces.Managers
{
    /// <summary>
    /// An interface for wrapping a container of projection settings
    /// </summary>
    public interface IHaveProjectionSettings
    {
        /// <summary>
        /// gets the nested projection settings
        /// </summary>
        IProjectionSettings ProjectionSettings { get; }

        /// <summary>
        /// Set the projection settings based in proposed values
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="projectionPlane"></param>
        void SetProjectionSettings(ProjectionMode mode, GARSALIA.Data.Metrology.PlaneToy projectionPlane);
    }
}
