namespace ZalviRio.Point
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Native layout of a kernel point: three consecutive doubles. Shares its layout with
    /// ZalviRio.Math.GVector3, so the two are cast into each other.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GPointDouble
    {
        public double x;
        public double y;
        public double z;
    }
}
