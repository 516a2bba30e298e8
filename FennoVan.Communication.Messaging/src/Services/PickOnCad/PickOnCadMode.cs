namespace FennoVan.Communication.Messaging.Services.PickOnCad
{
    /// <summary>
    /// PickOnCad are the different targets to which to align on a cad as a reference(called - relative PickOnCad).
    /// </summary>
    public enum PickOnCadMode
    {
        /// <summary>
        /// Align the cad on the robot flange.
        /// </summary>
        Robot,

        /// <summary>
        /// Align the cad on the tracker target.
        /// </summary>
        Tracker,

        /// <summary>
        /// Align the cad using reference targets.
        /// </summary>
        ReferenceTargets
    }
}
