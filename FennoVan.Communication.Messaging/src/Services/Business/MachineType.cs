namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Defines the type of machine.
    /// </summary>
    [System.Serializable]
    public enum MachineType
    {
        /// <summary>
        /// The robot machine type defines a specific robot machine that can not be changed.
        /// </summary>
        Robot,

        /// <summary>
        /// Default 6 axis robot configuration.
        /// </summary>
        Default6Axis,

        /// <summary>
        /// Default 6 axis robot configuration coupled with 1 coupled axis.
        /// </summary>
        Default6AxisCoupled,

        /// <summary>
        /// A machine with extension axis.
        /// </summary>
        Extension,

        /// <summary>
        /// Default linear axis extension configuration.
        /// </summary>
        DefaultExtLinearAxis,

        /// <summary>
        /// Default 3 axis robot configuration ( 2 linear and 1 rotational) 
        /// </summary>
        DefaultExt2LinearAxes,

        /// <summary>
        /// A machine with part holder.
        /// </summary>
        PartHolder,

        /// <summary>
        /// Default 1 axis turntable.
        /// </summary>
        DefaultTurnTable1Joint,

        /// <summary>
        /// Default 3 axes turntable (2 linears and a rotational 1 on the top).
        /// </summary>
        DefaultTurnTable3Joints,
    }
}
