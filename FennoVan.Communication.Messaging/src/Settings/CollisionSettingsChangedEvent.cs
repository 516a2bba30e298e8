/*
 * Settings message holding the collision detection switch, which is on by default. It can also be
 * copied from an ICollisionSettings instance.
 */
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class CollisionSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, ICollisionSettings
    {
        public bool EnableCollisionDetection { get; set; } = true;

        public CollisionSettingsChangedEvent()
        {
        }

        public CollisionSettingsChangedEvent(ICollisionSettings settings)
        {
            EnableCollisionDetection = settings.EnableCollisionDetection;
        }
    }
}
