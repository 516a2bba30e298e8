namespace UI.Interfaces.Managers
{
    /// <summary>
    /// And interface for allowing multiple values
    /// </summary>
    public interface IMultiValue
    {
        /// <summary>
        /// Gets a function returning the multi panel
        /// </summary>
        System.Func<IMultiPanel> Panel { get; }
    }
}
