namespace ZalviRio.PolyLine
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// <para>Set of static methods for MGMultiLine</para>
    /// </summary>
    public unsafe partial class MGMultiLineStatic : IMGMultiLineStatic
    {
        #region Public Methods

        /// <summary>
        /// <para>Tests if two polylines are equal within the given accuracy</para>
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsEqual(global::ZalviRio.PolyLine.IMGMultiLine iMult1, global::ZalviRio.PolyLine.IMGMultiLine iMult2, float iAccuracy)
        {
            // Both arguments must wrap GMultiLine objects, because the casts are not checked.
            var iMult1_ = (global::ZalviRio.PolyLine.GMultiLine*)iMult1.get();
            var iMult2_ = (global::ZalviRio.PolyLine.GMultiLine*)iMult2.get();
            // iAccuracy is the tolerance used to compare the two lines. Neither line is changed.
            return Module1.MultiLineIsEqual(iMult1_, iMult2_, iAccuracy);
        }

        #endregion Public Methods
    }
}
