namespace LanreFen.FennoVan.Core.Data.Motion
{
    /// <summary>
    /// OTHER is the catch-all for unknown robots; members are numbered by order.
    /// </summary>
    public enum RobotType
    {
        /// <summary>
        /// artis Machine Type FANUC
        /// </summary>
        FANUC,

        /// <summary>
        /// artis Machine Type KUKA
        /// </summary>
        KUKA,

        /// <summary>
        /// artis Machine Type ABB
        /// </summary>
        ABB,

        /// <summary>
        /// artis Machine Type STAUBLI
        /// </summary>
        STAUBLI,
        /// <summary>
        /// COMAU has no description, unlike the other brands.
        /// </summary>
        COMAU,

        /// <summary>
        /// Universal robot
        /// </summary>
        UNIVERSAL,

        /// <summary>
        /// Unknown
        /// </summary>
        OTHER,

        /// <summary>
        /// Closed kinematic chain used for planning only
        /// </summary>
        ClosedKinematicPlanning
    }
}
