using GARSALIA.Core;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// CurrentOffset holds the label's offset; GetNewOffset works out a new one from the dragged
    /// end position and the selection ray.
    /// </summary>
    public interface ILabelInfo
    {
        /// <summary>
        /// Gets or sets the current offset.
        /// </summary>
        /// <value>
        /// The current offset.
        /// </value>
        double CurrentOffset { get; set; }

        /// <summary>
        /// Gets the new offset.
        /// </summary>
        /// <param name="newEndPos">The new end position.</param>
        /// <param name="selRay">The sel ray.</param>
        /// <returns></returns>
        double GetNewOffset(NVector newEndPos, Ray selRay);
    }
}
