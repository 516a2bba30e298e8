namespace UI.Interfaces.InstrumentInterfaces
{
    /// <summary>
    /// Enmerated choices for the states of INS_STATUS  (See instrument API).
    /// </summary>
    public enum InstrumentState
    {
        /// <summary>
        /// Unknown status.
        /// </summary>
        Unknown = 0, 

        /// <summary>
        /// Ready.
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Errored.
        /// </summary>
        Error = 3,

        /// <summary>
        /// Queued.
        /// </summary>
        WaitingForController = 4, 

        /// <summary>
        /// Suspended.
        /// </summary>
        NotReady = 5,

        /// <summary>
        /// Actively seeking.
        /// </summary>
        Searching = 11,

        /// <summary>
        /// Is moving and waiting for movement to stop.
        /// </summary>
        WaitingForMove = 21,

        /// <summary>
        /// Successfully waited for movement after some move
        /// operation.
        /// </summary>
        WaitingForStable = 22,

        /// <summary>
        /// A measurement is active.
        /// </summary>
        Measuring = 23, 

        /// <summary>
        /// The instrument is finding a new facet. (i.e. smr).
        /// </summary>
        ChangingFace = 28,

        /// <summary>
        /// Instrument has target but not ready.
        /// </summary>
        WaitingForTarget = 29,

        /// <summary>
        /// Instrument is moving on its own volition.
        /// </summary>
        Driving = 30,
        Complete = 31,
        Computing,
        FollowModeActive,
        StartCheck,
        UserActionRequired,
        // Connection and target-lock states the status light shows.
        NotConnected,
        Disconnected,
        TrackCriteriaNotFound,
        Locking,
        Locked
    }
}
