/*
 * Settings message for dragging and snapping. It is filled with defaults or copied field by field
 * from an IDragSettings.
 */
using LanreFen.FennoVan.Core.Interfaces.Settings;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class DragSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, IDragSettings
    {
        /// <summary>
        /// The default is BfMath.D2R applied to 5, while SnapLength and SnappingProximity are plain
        /// numbers.
        /// </summary>
        public double SnapAngle { get; set; } = BfMath.D2R(5);
        public double SnapLength { get; set; } = 10;
        public double SnappingProximity { get; set; } = 1000;
        /// <summary>
        /// HoldPosition starts false, and UseLinkedMachines starts true.
        /// </summary>
        public bool HoldPosition { get; set; }
        public bool UseLinkedMachines { get; set; } = true;

        public DragSettingsChangedEvent()
        {
        }

        public DragSettingsChangedEvent(IDragSettings settings)
        {
            SnapAngle = settings.SnapAngle;
            SnapLength = settings.SnapLength;
            SnappingProximity = settings.SnappingProximity;
            HoldPosition = settings.HoldPosition;
            UseLinkedMachines = settings.UseLinkedMachines;
        }
    }
}
