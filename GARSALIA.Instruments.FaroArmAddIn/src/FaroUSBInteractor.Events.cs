using FAROATLSERVERAPP5Lib;

namespace GARSALIA.Instruments.FaroArmAddIn
{
    /// <summary>
    /// The driver event hook-ups the interactor's disconnect methods undo: position updates (probe pose, buttons and
    /// the laser line scanner's line, which is how scan data reaches OnScanData), unit scale, probe changes, and arm
    /// plug/unplug from the device manager. Joints, temperature and battery are polled by the arm data timer
    /// (ReadDevice), so the older device-read update event is left unhooked.
    /// </summary>
    internal partial class FaroUSBInteractor
    {
        private void ConnectToFaroArmEvents()
        {
            positionUpdateEvent = PositionUpdate2EventHandler;
            faroArmExt.OnPositionUpdate2 += positionUpdateEvent;
            unitScaleChangeEvent = OnUnitScaleChangedEventHandler;
            faroArmExt.OnUnitScaleChanged += unitScaleChangeEvent;
            probeChangeEvent = OnProbeChangedEventHandler;
            faroArmExt.OnProbeChanged += probeChangeEvent;
        }

        /// <summary>
        /// Runs a driver call on the add-in's main dispatcher thread. Mono's WindowsBase cannot dispatch across threads
        /// (Invoke never returns there), so under Mono the call runs on the calling thread.
        /// </summary>
        private static bool OnArmThread(System.Func<bool> call)
        {
            if (System.Type.GetType("Mono.Runtime") != null)
                return call();
            return OnMainDispatcher(call);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool OnMainDispatcher(System.Func<bool> call) => parent.MainDispatcher.Invoke<bool>(call);

        private void ConnectToManagerEvents()
        {
            armConnectEvent = OnDeviceConnectEventHandler;
            faroArmManager.OnDeviceConnect += armConnectEvent;
            armDisconnectEvent = OnDeviceDisconnectEventHandler;
            faroArmManager.OnDeviceDisconnect += armDisconnectEvent;
            propertiesChangeEvent = OnPropertiesChangedEventHandler;
            faroArmManager.OnPropertiesChanged += propertiesChangeEvent;
        }
    }
}
