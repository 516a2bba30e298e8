/*
 * Declares the abstract host view that joins the main and minor host-view contracts: subclasses
 * must supply liveness, message push, heartbeat and isolation setup, while the exception hooks
 * default to doing nothing.
 */
using System;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.HostView
{
    #region MafConnectHostView Class

    /// <summary>
    /// Instrument and Model view of AddIn server (facade)
    /// </summary>
    public abstract class MafConnectHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMainHostView, GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        public abstract bool Alive { get; }

        public abstract void InitializeAddInToHostCommunication(Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        public abstract void InitializeHeartbeat(int heartBeat);

        public abstract void InitializeIsolationSafeguards(int id, string dllDir, string addInDir = "");

        /// <summary>
        /// Reports false unless a subclass overrides it.
        /// </summary>
        public virtual bool EasyExceptions
        {
            get { var easy = false; return easy; }
        }

        /// <summary>
        /// This and the next two hooks have empty bodies, so calling them on the base does nothing.
        /// </summary>
        public virtual void ThrowException()
        {
        }

        public virtual void ThrowThreadedException()
        {
        }

        public virtual void ActivatePoison()
        {
        }
    }
    #endregion // MafConnectHostView Class
}
