/*
 * Settings message choosing motion types and the poses dialog. Joint motion is on by default,
 * while linear motion and the dialog are off. It can also be copied from an IProgrammingSettings.
 */
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class ProgrammingSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, IProgrammingSettings
    {
        public bool UseLinearMotion { get; set; }
        public bool UseJointMotion { get; set; } = true;
        public bool ShowPosesDialog { get; set; }

        public ProgrammingSettingsChangedEvent()
        {
        }

        public ProgrammingSettingsChangedEvent(IProgrammingSettings settings)
        {
            UseLinearMotion = settings.UseLinearMotion;
            UseJointMotion = settings.UseJointMotion;
            ShowPosesDialog = settings.ShowPosesDialog;
        }
    }
}
