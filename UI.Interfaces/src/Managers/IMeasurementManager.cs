using UI.Interfaces.Data;

using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;

namespace UI.Interfaces.Managers
{
    /// <summary>
    /// An interface that describes instrument metrology in the context of the UI.
    /// </summary>
    public interface IMeasurementManager : IHaveProjectionSettings
    {
        /// <summary>
        /// Gets a boolean value describing the instrument's ability to store a sticky
        /// feature.
        /// </summary>
        bool HasStickyFeatures { get; }
        
        /// <summary>
        /// Gets a value indicating if the user may type in a new name for
        /// the next measured feature.
        /// </summary>
        bool NextFeatureNameControlIsEnabled { get; }

        /// <summary>
        /// Gets or sets the name of the next measured feature before a point is taken.
        /// </summary>
        string NextFeatureName { get; set;  }

        /// <summary>
        /// Gets the name String that should display next to a measurement 
        /// feature measuring button or any menu about the name of the next feature 
        /// (if any).
        /// </summary>
        ITextValue NextFeatureNameDisplay { get; }

        /// <summary>
        /// Gets a new unique Toy name to auto populate feature Toys.
        /// </summary>
        /// <returns>A new unique feature name</returns>
        string GetNextUniqueFeatureName();
    }
}
