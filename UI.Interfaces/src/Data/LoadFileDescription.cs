namespace UI.Interfaces.Data
{
    /// <summary>
    /// An enumerator describing the results of trying to open a facade
    /// through the restricted constructor of <c>IPersistenceManager</c>.
    /// </summary>
    public enum LoadFileDescription
    {
        /// <summary>
        /// No error occurred.
        /// </summary>
        NoError,

        /// <summary>
        /// The file could not be located.
        /// </summary>
        FileDoesNotExist,

        /// <summary>
        /// The file is opened by external process.
        /// </summary>
        FileNotReadable,

        /// <summary>
        /// The facade could not be restored from the file.
        /// </summary>
        UnableToRestoreFacade,

        /// <summary>
        /// Unable to create Building from file.
        /// </summary>
        UnableToWrapBuilding
    }
}
