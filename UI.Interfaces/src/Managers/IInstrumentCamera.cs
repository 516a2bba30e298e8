namespace UI.Interfaces.Managers
{
    /// <summary>
    /// An interface that describes a camera for aggregate use.
    /// </summary>
    public interface IInstrumentCamera
    {
        /// <summary>
        /// Enable/Disable the update of the camera.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Initiates the processing of all camera transforms to be forwarded to wherever necessary.
        /// </summary>
        void Update();

        /// <summary>
        /// Facilitate instant camera updates.
        /// </summary>
        void ForceUpdate();

        /// <summary>
        /// Limit the usage of queue capacity when the camera is not in use nor active.
        /// </summary>
        void SetIdle();
    }
}
