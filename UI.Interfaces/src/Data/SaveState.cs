using System;

namespace UI.Interfaces.Data
{
    /// <summary>
    /// Save State is the state of saving.
    /// </summary>
    [Flags]
    public enum SaveState
    {
        /// <summary>
        /// State has not been defined
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The Building is saved
        /// </summary>
        BuildingSaved = 1,

        /// <summary>
        /// the Facade is saved
        /// </summary>
        FacadeSaved = 2,

        /// <summary>
        /// The file is read only
        /// </summary>
        FileIsReadOnly = 4,
        /// <summary>
        /// Both building and facade saved: a save starts from this and loses the bit of any part that fails.
        /// </summary>
        Success = BuildingSaved | FacadeSaved
    }
}
