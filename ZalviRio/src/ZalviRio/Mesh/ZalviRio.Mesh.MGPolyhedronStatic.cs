namespace ZalviRio.Mesh
{
    /// <summary>
    /// <para>Set of static methods for MGPolyhedron</para>
    /// </summary>
    public unsafe partial class MGPolyhedronStatic : IMGPolyhedronStatic
    {
        #region Public Methods

        /// <summary>
        /// <para>Swap the Polyhedron</para>
        /// </summary>
        /// <param name="ioPoly1">
        /// <para>polyhedron that is going to be swapped</para>
        /// </param>
        /// <param name="ioPoly2">
        /// <para>polyhedron that is swapped with ioPoly1</para>
        /// </param>
        public virtual void Swap(global::ZalviRio.Mesh.IMGPolyhedron ioPoly1, global::ZalviRio.Mesh.IMGPolyhedron ioPoly2)
        {
            // Both arguments must wrap GPolyhedron objects, because the casts are not checked.
            var ioPoly1_ = (global::ZalviRio.Mesh.GPolyhedron*)ioPoly1.get();
            var ioPoly2_ = (global::ZalviRio.Mesh.GPolyhedron*)ioPoly2.get();
            // Only the native contents are exchanged. Each wrapper keeps its own pointer and
            // ownership.
            Module1.PolyhedronSwap(ioPoly1_, ioPoly2_);
        }

        #endregion Public Methods
    }
}
