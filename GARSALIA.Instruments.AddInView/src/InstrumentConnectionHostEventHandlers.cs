/*
 * Host-side callbacks through which an instrument connection add-in reports failures, status and
 * power changes, connection attribute updates, UI prompts, measurement updates, feature advances
 * and heartbeats. InstrumentConnectAddInView calls OnFailureNoticeFromAddin from its exception
 * handlers and OnHeartbeat from RequestHeartbeat.
 */
using System.AddIn.Pipeline;
using System.Xml.Serialization;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    public abstract class InstrumentConnectionHostEventHandlers
    {
        /// <summary>
        /// requireShutdown defaults to false; the add-in's domain exception handler passes true.
        /// </summary>
        public abstract void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown=false);

        public abstract void OnStatusChangedHandler(StatusChangedEventArgs args);
        
        public abstract void OnPowerSourceInfo(PowerSource ps);

        /// <summary>
        /// For things like reporting when measurement profile updated by the Instrument
        /// </summary>
        /// <param name="attributes"></param>
        public abstract void OnConnectionAttributesChanged(ConnectionAttributes attributes);

        public abstract void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel);

        public abstract void OnUpdate(Measurement data);

        public abstract void OnNextFeature();

        public abstract void OnHeartbeat(bool beat);

    }
}
