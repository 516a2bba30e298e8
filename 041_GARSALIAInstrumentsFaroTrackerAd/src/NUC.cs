namespace GARSALIA.Instruments.FaroTrackerAddIn
{
    /// <summary>Numeric unit constants the add-in divides by (written from FaroTrackerLevel's use).</summary>
    internal static class NUC
    {
        public const double deg2radian = System.Math.PI / 180.0;
    }
}
