namespace UI.Interfaces.Data
{
    /// <summary>
    /// To indicate the settings we are editing in the VectorToySettingsView
    /// </summary>
    public interface IVectorGroupBindable : IRefreshable
    {
        /// <summary>
        /// Gets the IIterativeValue for the magnification text box
        /// </summary>
        IIterativeValue VectorMagnificationDisplay { get; }
        
        /// <summary>
        /// Gets the IIterativeValue for the line thickness text box
        /// </summary>
        IIterativeValue LineThicknessDisplay { get; }
    }

    /// <summary>
    /// A set of samely named properties that could be on any Toy's settings class
    /// </summary>
    public interface IVectorGroupSettings
    {
        /// <summary>
        /// Global scale factor for the vectors of the given cloud.
        /// </summary>
        double Magnification { get; set; }
        
        /// <summary>
        /// Width of the lines
        /// </summary>
        int LineThickness { get; set; }

        /// <summary>
        /// Type of graphic to draw for the vector bundle
        /// </summary>
        VectorGraphicType GraphicType { get; set; }

        /// <summary>
        /// Gets or Sets the radius of the spike
        /// </summary>
        double SpikeRadius { get; set; }

        /// <summary>
        /// Gets or sets if labels should be drawn
        /// </summary>
        bool ShowLabels { get; set; }
    }

    /// <summary>
    /// A vector viewmodel that uses editable settings
    /// </summary>
    public interface IVectorGroupSettingsProvider : IToyViewModel
    {
        /// <summary>
        /// Gets an object that implements IVectorGroupSettings
        /// </summary>
        IVectorGroupSettings VectorGroupSettings { get; }

        /// <summary>
        /// Gets an object that implements IVectorGroupBindable
        /// </summary>
        IVectorGroupBindable VectorGroupBindable { get; } 
    }
}
