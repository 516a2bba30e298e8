using UI.Interfaces.Data;
using UI.BusinessLogic.DisplayProperties;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// InAdvancedMode decides whether the Inputs_CloudExtraction_Advanced settings take part.
    /// </summary>
    public interface IGeometryConstructionCloudExtractionSettingsBindable : IRefreshable
    {
        /// <summary>
        /// Gets a value indicating whether [in advanced mode].
        /// </summary>
        /// <value>
        /// <c>true</c> if [in advanced mode]; otherwise, <c>false</c>.
        /// </value>
        BoolValue InAdvancedMode { get; }
    }
}
