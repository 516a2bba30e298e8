namespace GARSALIA.Instruments.AlrinorATScannerAddIn
{
    /// <summary>Fixed conversion factors the add-in uses.</summary>
    internal static class Constants
    {
        internal static class UnitConversion
        {
            /// <summary>Radians in one degree: an angle in radians divided by this is in degrees.</summary>
            internal const double degreesToRad = System.Math.PI / 180.0;
        }
    }
}
