/*
 * Common base of all settings messages: a service event marked as base settings, with no members
 * of its own.
 */
using FennoVan.Communication.Messaging.Services;
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class SettingsChangedEvent : ServiceEvent, IBaseSettings
    {
    }
}
