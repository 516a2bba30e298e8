using System;

namespace GARSALIA.Instruments.AddInFramework
{
    /// <summary>
    /// Every host view: liveness and the channel for notices to the application.
    /// </summary>
    public interface IGarsaliaMinorHostView
    {
        bool Alive { get; }

        void InitializeAddInToHostCommunication(Action<HostViewNoticeToApp> msgPush);
    }

    /// <summary>
    /// The root host view of an add-in: heartbeat and isolation set-up.
    /// </summary>
    public interface IGarsaliaMainHostView
    {
        void InitializeHeartbeat(int heartBeat);

        void InitializeIsolationSafeguards(int id, string dllDir, string addInDir = "");
    }
}
