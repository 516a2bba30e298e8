namespace UI.Licensing
{
    /// <summary>
    /// Which view to show in the wizard stuffs
    /// </summary>
    public enum Step
    {
        /// <summary>
        /// The first view the user sees
        /// </summary>
        UserInfo,

        /// <summary>
        /// Screen for offline activation
        /// </summary>
        ManualActivation,

        /// <summary>
        /// Successful activation
        /// </summary>
        Successful,

        /// <summary>
        /// Generated from ... about window
        /// </summary>
        About,

        /// <summary>
        /// Deactivate license, but ask first
        /// </summary>
        DeactivateLicensePrompt,

        /// <summary>
        /// Show deactivation
        /// </summary>
        DeactivateLicense,

        /// <summary>
        /// Successful deactivation
        /// </summary>
        DeactivationSuccessful
    }
}
