namespace UI.BusinessLogic
{
    /// <summary>
    /// One point of a chart: an X and Y value with a name and label, selection and visibility
    /// state.
    /// </summary>
    public interface IChartPoint
    {
        /// <summary>
        /// Gets the x value.
        /// </summary>
        /// <value>
        /// The x value.
        /// </value>
        double XVal { get; }

        /// <summary>
        /// Gets the y value.
        /// </summary>
        /// <value>
        /// The y value.
        /// </value>
        double YVal { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// The label visibility
        /// </summary>
        bool LabelVisibility { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        bool IsVisible { get; }
    }
}
