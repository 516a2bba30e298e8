using System;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.HostView
{
    /// <summary>
    /// Lets the host bring the instrument's own GUI window to the front.
    /// </summary>
    public abstract class RemoteGuiHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        /// <summary>
        /// Check if facade is alive by pinging the ViewAddIn
        /// </summary>
        public abstract bool Alive { get; }

        /// <summary>
        /// The callback is how the add-in side pushes notices to the application; register it
        /// before calling ActivateMainGui.
        /// </summary>
        public abstract void InitializeAddInToHostCommunication(System.Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        /// <summary>
        /// Request the instrument GUI to be brought to focus
        /// </summary>
        public abstract bool ActivateMainGui();
    }
}
