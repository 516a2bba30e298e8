namespace ZalviRio.Math
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Native layout of a kernel vector: three consecutive doubles (same layout as GPointDouble).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GVector3
    {
        public double x;
        public double y;
        public double z;
    }

    /// <summary>
    /// A per-point normal as the kernel stores it, packed in 32 bits; the wrapper only copies it
    /// as a whole (Module1.AssignCompressedVector / CopyCompressedVector).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct CompressedVector32Bits
    {
        private int bits;
    }
}
