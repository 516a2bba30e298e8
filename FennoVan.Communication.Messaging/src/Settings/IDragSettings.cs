using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace FennoVan.Communication.Messaging.Settings
{
    /// <summary>
    /// Settings for drag operations in the visualization control.
    /// </summary>
    public interface IDragSettings : IBaseSettings
    {
        /// <summary>
        /// Angle in degrees after which the snap trigger is activated, e.g.: projecting a normal of a plane.
        /// </summary>
        double SnapAngle { get; set; }

        /// <summary>
        /// Length in millimeters after which the snap trigger is activated, e.g.: when the intersection point of a line is close to a reference point.
        /// </summary>
        double SnapLength { get; set; }

        /// <summary>
        /// Unlike SnapAngle and SnapLength, this has no unit stated.
        /// </summary>
        double SnappingProximity { get; set; }
        /// <summary>
        /// Setting flags that change drag behavior.
        /// </summary>
        bool HoldPosition { get; set; }
        /// <summary>
        /// Whether dragging also uses linked machines.
        /// </summary>
        bool UseLinkedMachines { get; set; }
    }
}
