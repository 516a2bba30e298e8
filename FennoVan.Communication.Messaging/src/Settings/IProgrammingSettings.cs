using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace FennoVan.Communication.Messaging.Settings
{
    /// <summary>
    /// Settings for programming operations in the visualization control.
    /// </summary>
    public interface IProgrammingSettings : IBaseSettings
    {
        /// <summary>
        /// Uses linear motion.
        /// </summary>
        /// <value><c>true</c> if [use linear motion]; otherwise, <c>false</c>.</value>
        bool UseLinearMotion { get; set; }

        /// <summary>
        /// Uses joint motion.
        /// </summary>
        /// <value><c>true</c> if [use joint motion]; otherwise, <c>false</c>.</value>
        bool UseJointMotion { get; set; }

        /// <summary>
        /// Indicates whether pose dialog should be visible or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show poses dialog]; otherwise, <c>false</c>.
        /// </value>
        bool ShowPosesDialog { get; set; }
    }
}
