namespace FennoVan.Communication.Messaging.Services.Sensors
{
    /// <summary>
    ///  Defines the type of probe.
    /// </summary>
    public enum ProbeType
    {
        /// <summary>
        /// No probe attached to the platform.
        /// </summary>
        NoProbe,

        /// <summary>
        /// A basic retro-reflector, optical device.
        /// </summary>
        Reflector,

        /// <summary>
        /// Optical probe productized by Alrinor.
        /// </summary>
        TProbe,

        /// <summary>
        /// Scanner-type probe.
        /// </summary>
        TScan, 

        /// <summary>
        /// TMAC probe.
        /// </summary>
        TMAC, 

        /// <summary>
        /// Multi-sided variant of the TMAC probe.
        /// </summary>
        TMACMultiSide
    }
}
