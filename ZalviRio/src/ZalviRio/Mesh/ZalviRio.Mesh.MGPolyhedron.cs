namespace ZalviRio.Mesh
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// <para>Documentation for the 'GPolyhedron' class.</para>
    /// </summary>
    public unsafe partial class MGPolyhedron : ZalviRio.General.MGComp, IMGPolyhedron
    {
        /// <summary>
        /// The one owner of the native polyhedron. It is disposed after MGComp.
        /// </summary>
        private readonly global::NativePolyhedronHandle m_GPolyhedron;

        #region Precompiler Entry

        /// <summary>
        /// <para>Calls constructor passing arguments</para>
        /// </summary>
        public static unsafe MGPolyhedron GcNew(GPolyhedron* pNative) => new MGPolyhedron(pNative)
;
        #endregion Precompiler Entry

        #region Properties

        /// <summary>
        /// Checks whether the wrapped native object has been disposed e.g through a call to <see cref="IDisposable.Dispose()"/>
        /// </summary>
        /// <value> <c>true</c> if disposed; otherwise, <c>false</c> </value>
        public override bool IsDisposed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var handle = m_GPolyhedron;
                return handle.IsDisposed();
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// <para>Returns the sum of the three dimensions of the bounding box of the polyhedron.</para>
        /// </summary>
        public virtual double GetMaxDimension()
        {
            // Returns the sum of the three box sides, not the largest one. For a 1×2×3 box the
            // result is 6.
            var polyhedron = this.getGPolyhedron();
            return Module1.PolyhedronGetMaxDimension(polyhedron);
        }

        /// <summary>
        /// <para>Tests if the polyhedron is closed</para>
        /// </summary>
        /// <returns>
        /// <para>K_GP_NOT_CLOSED if the polyhedron is not closed</para>
        /// <para>K_GP_CLOSED_NO_FREE_EDGE     if the polyhedron is closed</para>
        /// <para>Value superior to 10000000 if the polyhedron contains free edge</para>
        /// <para>Value superior to 0 if the polyhedron is one piece</para>
        /// </returns>
        public virtual int IsClosed()
        {
            var polyhedron = this.getGPolyhedron();
            // The encoded value is returned unchanged. Values above 10000000 mean there are free
            // edges.
            return Module1.PolyhedronIsClosed(polyhedron);
        }

        /// <summary>
        /// <para>Computes the signature of this polyhedron.</para>
        /// </summary>
        public virtual double GetSignature()
        {
            var polyhedron = this.getGPolyhedron();
            return Module1.PolyhedronGetSignature(polyhedron);
        }

        /// <summary>
        /// <para>Returns the number of connex pieces in the polyhedron.</para>
        /// </summary>
        /// <param name="isForceUpdate">
        /// <para>forces the update in any case</para>
        /// </param>
        /// <returns>
        /// <para>number of pieces</para>
        /// </returns>
        public virtual int GetNumberOfPieces([MarshalAs(UnmanagedType.U1)] bool isForceUpdate)
        {
            var polyhedron = this.getGPolyhedron();
            // When isForceUpdate is true, the native side recomputes the pieces instead of reusing
            // a stored count.
            return Module1.PolyhedronGetNumberOfPieces(polyhedron, isForceUpdate);
        }

        /// <summary>
        /// <para>Returns the average length between each vertex of the polyhedron</para>
        /// </summary>
        /// <param name="iTakeIntoAccountFreeEdges">
        /// <para>flag setted to 1 if free edge must be taken into account when computing average length</para>
        /// </param>
        /// <returns>
        /// <para>Value of the average edge length</para>
        /// </returns>
        public virtual double AverageEdgeLength([MarshalAs(UnmanagedType.U1)] bool iTakeIntoAccountFreeEdges)
        {
            var polyhedron = this.getGPolyhedron();
            // The flag decides whether free edges count toward the average.
            return Module1.PolyhedronAverageEdgeLength(polyhedron, iTakeIntoAccountFreeEdges);
        }

        /// <summary>
        /// <para>Detects and delete the points that are superimpissed (and its associated triangles if any) after casting the points in double. It should only be used after casting polyhedron from single to double The detection and suppression of the superimpissed points is based on their coordinates. If 2 points have same coordinates or have difference coordinates that would be the same as single precision numbers, they are considered as the same point.</para>
        /// </summary>
        /// <param name="isCallFlatTriangleRepair">
        /// <para>True if the repair function must be ran also</para>
        /// </param>
        /// <returns>
        /// <para>K_P_FAILURE If InitExplode fails or if some pointers are 0.</para>
        /// <para>K_P_OK     If the Detection and deletion are successful.</para>
        /// <para>K_P_NO_DEL If no point has to be deleted.</para>
        /// </returns>
        public virtual short DetectDoublePrecision([MarshalAs(UnmanagedType.U1)] bool isCallFlatTriangleRepair)
        {
            var polyhedron = this.getGPolyhedron();
            // The status is narrowed to short. K_P_NO_DEL means nothing was removed, which is not
            // a failure.
            return (short)Module1.PolyhedronDetectDoublePrecision(polyhedron, isCallFlatTriangleRepair);
        }

        /// <summary>
        /// <para>Inverts the polyhedron orientation by swapping the nodes of each of its triangles as well as good triangles attributes and internal orders.</para>
        /// </summary>
        /// <param name="VectorBitMask">
        /// <para>switches the direction of the vertex normals</para>
        /// </param>
        public virtual void Invert(short VectorBitMask)
        {
            var polyhedron = this.getGPolyhedron();
            // VectorBitMask decides how vertex normals are flipped along with the triangle order.
            Module1.PolyhedronInvert(polyhedron, VectorBitMask);
        }

        /// <summary>
        /// <para>Clears the polyhedron</para>
        /// <para>.<br/>
        /// Clears all lists and sub objects of this polyhedron object.<br/>
        /// Sets the Type to 'E_NEED_CREATE'.<br/>
        /// Sets the SubobjectType to 'E_GP_SUB_UNKNOWN'.<br/>
        /// Resets all input flags.<br/>
        /// Resets all output flags.<br/>
        /// Clears the bounding box of the object.<br/>
        /// Clears the internal orders.<br/>
        /// </para>
        /// </summary>
        public virtual void Clear()
        {
            var polyhedron = this.getGPolyhedron();
            // Leaves the polyhedron in the E_NEED_CREATE state, so later updates that need a built
            // polyhedron will not run.
            Module1.PolyhedronClear(polyhedron);
        }

        /// <summary>
        /// <para>Update the polyhedron normal list according to the option</para>
        /// </summary>
        /// <param name="Option">
        /// <para>Specifies the delta angle angle between two normals to be compressed, units are degree&lt;180.0 &amp; &gt;0.0</para>
        /// </param>
        public virtual void NormalCompressedUpdate(int Option)
        {
            var polyhedron = this.getGPolyhedron();
            // Option is the angle in degrees, between 0 and 180 exclusive, under which normals are
            // merged.
            Module1.PolyhedronNormalCompressedUpdate(polyhedron, Option);
        }

        /// <summary>
        /// <para>Updates the number of good triangles if necessary according to the set bit mask. If the polyhedron type is E_NEED_CREATE, then it can't be done. Otherwise, for each triangle:<br/>
        /// -If option->GoodConvexBitMask is setted, bad convex triangles also decrease the number of good triangles.<br/>
        /// Resets the input flags.<br/>
        /// Sets the output flags.</para>
        /// </summary>
        /// <param name="iOption">
        /// <para>description of triangles in whole polyhedron</para>
        /// </param>
        public virtual uint UpdateTriUsing(short iOption)
        {
            var polyhedron = this.getGPolyhedron();
            // Has no effect while the type is E_NEED_CREATE. The updated count is returned.
            return Module1.PolyhedronUpdateTriUsing(polyhedron, iOption);
        }

        /// <summary>
        /// <para>Sets the free edge attribute to all free edges</para>
        /// </summary>
        public virtual void SetAttribFreeEdge()
        {
            var polyhedron = this.getGPolyhedron();
            Module1.PolyhedronSetAttribFreeEdge(polyhedron);
        }

        /// <summary>
        /// <para>Define the GradientKind in the PolyhedronInfo structure</para>
        /// </summary>
        /// <param name="ValMin">
        /// <para>minimum value</para>
        /// </param>
        /// <param name="ValMax">
        /// <para>maximum value</para>
        /// </param>
        public virtual int SetGradientRange(float ValMin, float ValMax)
        {
            var polyhedron = this.getGPolyhedron();
            // The native status code is returned unchanged.
            return Module1.PolyhedronSetGradientRange(polyhedron, ValMin, ValMax);
        }

        /// <summary>
        /// <para>Sets the type of the polyhedron. Whatever the current choice is, the new entry point will be (E_NEED_UPDATE | user input).</para>
        /// </summary>
        /// <param name="Type">
        /// <para>the whole object is to be updated.</para>
        /// </param>
        public virtual void SetType(int Type)
        {
            var polyhedron = this.getGPolyhedron();
            // The native side ORs E_NEED_UPDATE into the value, whatever Type is passed.
            Module1.PolyhedronSetType(polyhedron, Type);
        }

        /// <summary>
        /// <para>Creates and destroy the connectivity depending on the \a Create value. (-2,-1 : Destroy in one pass, 0: Normal Destroy, 1: Normal Create, 2 : Create in One Pass) No verification are performed.</para>
        /// </summary>
        /// <param name="Create">
        /// <para>option</para>
        /// </param>
        public virtual void OptimStruct(int Create)
        {
            var polyhedron = this.getGPolyhedron();
            // The two extra arguments are fixed at 1 and null, so callers can only choose the
            // Create value from -2 to 2.
            Module1.PolyhedronOptimStruct(polyhedron, Create, 1, null);
        }

        /// <summary>
        /// <para>Deletes all the triangles included into a border including the border itself</para>
        /// </summary>
        /// <param name="iBorder">
        /// <para>border that triangles must be removed from</para>
        /// </param>
        /// <param name="iDist">
        /// <para>the extend of the way triangles must be removed</para>
        /// </param>
        /// <returns>
        /// <para>K_GP_FAILURE in case of failure</para>
        /// <para>K_GP_OK in case of success</para>
        /// </returns>
        public virtual int DeleteTrianglesOnBorder(global::ZalviRio.PolyLine.IMGMultiLine iBorder, float iDist)
        {
            // iBorder must wrap a live GMultiLine. iDist sets how far beyond the border triangles
            // are removed.
            var iBorder_ = (global::ZalviRio.PolyLine.GMultiLine*)iBorder.get();
            var polyhedron = this.getGPolyhedron();
            return Module1.PolyhedronDeleteTrianglesOnBorder(polyhedron, iBorder_, iDist);
        }

        /// <summary>
        /// <para>Replace the holes by triangles</para>
        /// </summary>
        /// <param name="Tension">
        /// <para>the tension between points</para>
        /// </param>
        /// <returns>
        /// <para>K_P_FAILURE in case of failure,</para>
        /// <para>K_P_OK after a success</para>
        /// </returns>
        public virtual short ReplacePart(float Tension)
        {
            var polyhedron = this.getGPolyhedron();
            // The status is narrowed to short: K_P_OK or K_P_FAILURE.
            return (short)Module1.PolyhedronReplacePart(polyhedron, Tension);
        }

        /// <summary>
        /// <para>Repair the Degenerated Triangle on triangle with all coordinates aligned o more generically on triangle which OG are aligned according to the accuracy and a topology limitations.</para>
        /// </summary>
        /// <param name="iAccuracy">
        /// <para>the precision of the fuzzy coordinate vector</para>
        /// </param>
        /// <param name="isProcessOnlyFreeEdges">
        /// <para>optimization flag for free edges only</para>
        /// </param>
        /// <returns>
        /// <para>0 if called without errors and one or more triangle changed</para>
        /// </returns>
        public virtual int FlatTriangleRepair(float iAccuracy, [MarshalAs(UnmanagedType.U1)] bool isProcessOnlyFreeEdges)
        {
            var polyhedron = this.getGPolyhedron();
            // A return of 0 means no error and at least one triangle was changed.
            return Module1.PolyhedronFlatTriangleRepair(polyhedron, iAccuracy, isProcessOnlyFreeEdges);
        }

        /// <summary>
        /// <para>Remove duplicated vertices</para>
        /// </summary>
        public virtual void RemoveDuplicatedVertex()
        {
            var polyhedron = this.getGPolyhedron();
            Module1.PolyhedronRemoveDuplicatedVertex(polyhedron);
        }

        /// <summary>
        /// Passes the polyhedron to PolyhedronRemoveInfCoordinate with no arguments and nothing returned.
        /// </summary>
        public virtual void RemoveInfCoordinate()
        {
            var polyhedron = this.getGPolyhedron();
            Module1.PolyhedronRemoveInfCoordinate(polyhedron);
        }

        /// <summary>
        /// <para>Detects a quite specific topological bad configuration that has to do with links. It happens mainly on orphans. For example:</para>
        /// <para>-1) zero tri: node is not supposed to have any link, if there is one, it is deleted</para>
        /// <para>-2) one tri: node is not supposed to have more than 2 links. If there are more than 2 links, they are aggregated to the second one</para>
        /// <para>-3) more than one tri:link of order 0 is not supposed to exist, if there is one it is re-linked with link(1), recursively</para>
        /// </summary>
        /// <param name="IsRecreateLinkOnFreeEdges">
        /// <para>recreate link on free edges</para>
        /// </param>
        public virtual uint BadLinkRepair([MarshalAs(UnmanagedType.U1)] bool IsRecreateLinkOnFreeEdges)
        {
            var polyhedron = this.getGPolyhedron();
            // Returns the native count as uint.
            return Module1.PolyhedronBadLinkRepair(polyhedron, IsRecreateLinkOnFreeEdges);
        }

        /// <summary>
        /// <para>Clears the static textures of the polyhedron</para>
        /// </summary>
        public virtual void ClearTextures()
        {
            var polyhedron = this.getGPolyhedron();
            Module1.PolyhedronClearTextures(polyhedron);
        }

        /// <summary>
        /// <para>Returns the polyhedron number of static texture maps</para>
        /// </summary>
        /// <returns>
        /// <para>the number of static texture maps</para>
        /// </returns>
        public virtual uint GetNumberOfStaticTextures()
        {
            var polyhedron = this.getGPolyhedron();
            // The same native call as HasStaticTextures.
            return Module1.PolyhedronGetNumberOfStaticTextures(polyhedron);
        }

        /// <summary>
        /// <para>Returns the polyhedron number of TextureMaps</para>
        /// </summary>
        /// <remarks>
        /// <para>the polyhedron number of TextureMaps</para>
        /// </remarks>
        public virtual uint GetNumberOfTextureMaps()
        {
            var polyhedron = this.getGPolyhedron();
            return Module1.PolyhedronGetNumberOfTextureMaps(polyhedron);
        }

        /// <summary>
        /// <para>Returns true if the polyhedron contains at least one static texture map</para>
        /// </summary>
        /// <remarks>
        /// <para>true or false</para>
        /// </remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool HasStaticTextures()
        {
            var polyhedron = this.getGPolyhedron();
            // True when the native static-texture count is not zero.
            return (Module1.PolyhedronGetNumberOfStaticTextures(polyhedron) != 0);
        }

        /// <summary>
        /// <para>Returns true if the polyhedron contains at least one texture map</para>
        /// </summary>
        /// <remarks>
        /// <para>true or false</para>
        /// </remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool HasTextureMaps()
        {
            var polyhedron = this.getGPolyhedron();
            // True when the native texture-map count is not zero.
            return (Module1.PolyhedronGetNumberOfTextureMaps(polyhedron) != 0);
        }

        /// <summary>
        /// <para>Returns true if the polyhedron contains at least one Projected or Projected with Position texture map</para>
        /// </summary>
        /// <remarks>
        /// <para>true or false</para>
        /// </remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool HasProjectedTextures()
        {
            var polyhedron = this.getGPolyhedron();
            return Module1.PolyhedronHasProjectedTextures(polyhedron);
        }

        /// <summary>
        /// <para>Move the texture vertex</para>
        /// </summary>
        public virtual void TextureMove(float xMove, float yMove)
        {
            var polyhedron = this.getGPolyhedron();
            // Both offsets are passed to the native side as floats.
            Module1.PolyhedronTextureMove(polyhedron, xMove, yMove);
        }

        /// <summary>
        /// <para>Set the texture number for a whole polyhedron</para>
        /// </summary>
        /// <param name="iTexNum">
        /// <para>the texture number to set</para>
        /// </param>
        /// <param name="iForce">
        /// <para>flag to force the setting of the texture number if it is already not null or if some textures are present</para>
        /// </param>
        public virtual void TextureNumberSet(ushort iTexNum, [MarshalAs(UnmanagedType.U1)] bool iForce)
        {
            var polyhedron = this.getGPolyhedron();
            // Without iForce, the native side may leave an existing texture number in place.
            Module1.PolyhedronTextureNumberSet(polyhedron, iTexNum, iForce);
        }

        /// <summary>
        /// <para>Updates the texture number of a polyhedron from one value to another</para>
        /// </summary>
        /// <param name="oldTexNum">
        /// <para>old texture number</para>
        /// </param>
        /// <param name="newTexNum">
        /// <para>new texture number</para>
        /// </param>
        public virtual void TextureNumberUpdate(ushort oldTexNum, ushort newTexNum)
        {
            var polyhedron = this.getGPolyhedron();
            // Only triangles that use oldTexNum are renumbered to newTexNum.
            Module1.PolyhedronTextureNumberUpdate(polyhedron, oldTexNum, newTexNum);
        }

        /// <summary>
        /// <para>return the number of EDataPart structures in the split-attribute buffer</para>
        /// </summary>
        public virtual uint GetSplitEDataPartNumber()
        {
            var polyhedron = this.getGPolyhedron();
            return Module1.PolyhedronGetSplitEDataPartNumber(polyhedron);
        }

        /// <summary>
        /// <para>return the number of TEDataColorPart structures in the split-attribute buffer</para>
        /// </summary>
        public virtual uint GetSplitEDataColorTypes()
        {
            var polyhedron = this.getGPolyhedron();
            return Module1.PolyhedronGetSplitEDataColorTypes(polyhedron);
        }

        public void NoOperation()
        {
        }

        #endregion Public Methods

        #region Funcs and Actions

        /// <summary>
        /// <para>Return pointer passed to constructor</para>
        /// </summary>
        public override void * GetPointer()
        {
            // Can return null after release or dispose.
            return this.m_GPolyhedron.get();
        }

        public override void releasePtr()
        {
            // Ownership goes back to the caller, and Dispose will not free the native polyhedron.
            this.m_GPolyhedron.releasePtr();
        }

        /// <summary>
        /// <para>For internal purposes: return a pointer to the native object</para>
        /// </summary>
        public virtual unsafe ZalviRio.Mesh.GPolyhedron * getGPolyhedron()
        {
            // Every polyhedron method uses this cast, which does no disposed check.
            return (GPolyhedron *)(this.GetPointer());
        }
        #endregion Funcs and Actions

        #region Dispose

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The handle is disposed even if MGComp's Dispose throws.
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    m_GPolyhedron.Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion Dispose
    }
}
