namespace ZalviRio.PolyLine
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// <para>Manages a closed polygonal line in 2D or 3D. Exact fuzziness is 1e-07.</para>
    /// </summary>
    public unsafe partial class MGMultiLine : ZalviRio.General.MGComp, IMGMultiLine
    {
        /// <summary>
        /// The one owner of the native polyline for this wrapper. MGComp is disposed first, then
        /// this handle.
        /// </summary>
        private readonly global::NativeMultiLineHandle m_GMultiLine;

        #region Precompiler Entry

        /// <summary>
        /// <para>Calls constructor passing arguments</para>
        /// </summary>
        public static unsafe MGMultiLine GcNew(GMultiLine* pNative) => new MGMultiLine(pNative)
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
                // Read once into a local before the check.
                var handle = m_GMultiLine;
                return handle.IsDisposed();
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// <para>Make this polyline empty, i.e without points.</para>
        /// </summary>
        public virtual void Clear()
        {
            // getGMultiLine does no disposed check, so after Dispose the native call receives a
            // null pointer.
            var multiLine = this.getGMultiLine();
            Module1.MultiLineClear(multiLine);
        }

        /// <summary>
        /// <para>Swap this GOML object with another, this is done in constant time</para>
        /// </summary>
        /// <param name="GMultiLineToSwap">
        /// <para>polygonal line to swap</para>
        /// </param>
        public virtual void Swap(global::ZalviRio.PolyLine.IMGMultiLine GMultiLineToSwap)
        {
            // Both arguments must wrap a GMultiLine, because the cast from IWrapper.get() is not
            // checked.
            var GMultiLine = (global::ZalviRio.PolyLine.GMultiLine*)GMultiLineToSwap.get();
            var multiLine = this.getGMultiLine();
            // Swaps only the native contents. Each wrapper keeps ownership of its own pointer.
            Module1.MultiLineSwap(multiLine, GMultiLine);
        }

        /// <summary>
        /// <para>Removes the last point of the polyline. It is an error to call 'RemoveLast' when Length()==0.</para>
        /// </summary>
        public virtual void RemoveLast()
        {
            // Callers must make sure the polyline is not empty, because this wrapper does no
            // check.
            var multiLine = this.getGMultiLine();
            Module1.MultiLineRemoveLast(multiLine);
        }

        /// <summary>
        /// Removes the first point through the native call. Like RemoveLast, it needs a non-empty
        /// polyline.
        /// </summary>
        public virtual void RemoveFirst()
        {
            var multiLine = this.getGMultiLine();
            Module1.MultiLineRemoveFirst(multiLine);
        }

        /// <summary>
        /// <para>Correct and close the polyline.</para>
        /// </summary>
        public virtual void Close()
        {
            var multiLine = this.getGMultiLine();
            Module1.MultiLineClose(multiLine);
        }

        /// <summary>
        /// <para>Check if another feature lies in the same plane</para>
        /// </summary>
        /// <param name="iLine">
        /// <para>Feature to be tested against the current object</para>
        /// </param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool InSamePlane(global::ZalviRio.PolyLine.IMGMultiLine iLine)
        {
            // iLine must wrap a GMultiLine. Its pointer is read without a disposed check.
            var iLine_ = (global::ZalviRio.PolyLine.GMultiLine*)iLine.get();
            var multiLine = this.getGMultiLine();
            return Module1.MultiLineInSamePlane(multiLine, iLine_);
        }

        /// <summary>
        /// <para>Check if another feature lies in the same plane.</para>
        /// <para>NOTE- This function is only implemented for GSegment3D and GPolygon3D.</para>
        /// <para>If one feature is not planar, they will be considered as not in the same plane</para>
        /// </summary>
        /// <param name="other">
        /// <para>Feature to be tested against the current object</para>
        /// </param>
        /// <returns>
        /// <para>Return true only if the other feature lies in the same planes as this.</para>
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool InSamePlane(global::ZalviRio.Feature.IMGFeature other)
        {
            // The same native entry is reached with a GFeature pointer. Only feature types the
            // native side supports give a meaningful answer.
            var other_ = (global::ZalviRio.Feature.GFeature*)other.get();
            var multiLine = this.getGMultiLine();
            return Module1.MultiLineInSamePlane(multiLine, other_);
        }

        /// <summary>
        /// <para>Checks if the polygonal is line is planar, i.e if the points are in the same plane.</para>
        /// </summary>
        /// <remarks>
        /// <para>[0] if the polygonal polyline is planar</para>
        /// <para>[-1] if this object is not planar</para>
        /// </remarks>
        public virtual short IsPlanar()
        {
            var multiLine = this.getGMultiLine();
            var result = Module1.MultiLineIsPlanar(multiLine);
            // The native result is narrowed to short: 0 means planar and -1 means not planar.
            return (short)result;
        }

        /// <summary>
        /// Reverse the order of the points, as a consequence, the orientation is reversed.
        /// </summary>
        public virtual void Reverse()
        {
            var multiLine = this.getGMultiLine();
            Module1.MultiLineReverse(multiLine);
        }

        /// <summary>
        /// <para>Get the 3d length of the polyline.</para>
        /// </summary>
        public virtual double GetPerimeter()
        {
            // GetPerimeter and GetLength call the same native function and always return the same
            // value.
            var multiLine = this.getGMultiLine();
            return Module1.MultiLineGetPerimeter(multiLine);
        }

        /// <summary>
        /// <para>Get the 3d length of the polyline.</para>
        /// </summary>
        /// <remarks>
        /// <para>a 3d length of the polyline</para>
        /// </remarks>
        public virtual double GetLength()
        {
            // Same call as GetPerimeter. The 3D length of a closed line includes its closing
            // segment only if the native side counts it.
            var multiLine = this.getGMultiLine();
            return Module1.MultiLineGetPerimeter(multiLine);
        }

        /// <summary>
        /// <para>Compute the 2d length of the polyline (restriction: the polygon as to be a 2d one)</para>
        /// </summary>
        public virtual double GetPerim2D()
        {
            // Only meaningful for a 2D polyline, and no check is made here.
            var multiLine = this.getGMultiLine();
            return Module1.MultiLineGetPerim2D(multiLine);
        }

        /// <summary>
        /// <para>Change the starting point of the polyline, use -1 to have the last point become the first one.</para>
        /// </summary>
        public virtual void ChangeStart(uint IndexNumber)
        {
            var multiLine = this.getGMultiLine();
            // The index is passed on unchanged as uint.
            Module1.MultiLineChangeStart(multiLine, IndexNumber);
        }

        /// <summary>
        /// <para>Remove a point in the polyline</para>
        /// </summary>
        /// <param name="Ind">
        /// <para>point index</para>
        /// </param>
        /// <returns>
        /// <para>0 if this vector could be removed</para>
        /// <para>-1 if the point could not be removed (the polyline has always two separate points)</para>
        /// </returns>
        public virtual int VectorDetach(uint Ind)
        {
            var multiLine = this.getGMultiLine();
            // Returns -1 instead of removing a point when the line would be left with fewer than
            // two separate points.
            return Module1.MultiLineVectorDetach(multiLine, Ind);
        }

        /// <summary>
        /// <para>Reduce or increase the number of point of the polyline.</para>
        /// </summary>
        /// <param name="NbPoint">
        /// <para>the new number of points</para>
        /// </param>
        /// <param name="iMustSmooth">
        /// <para>flag to smooth the polyline</para>
        /// </param>
        /// <returns>
        /// <para>0 if the call to ReSample was successful</para>
        /// </returns>
        /// <remarks>
        /// <para>0 if ReSample was successful; iNbPoints less than 2 or iNbPoints is larger than the number of points in the polyline or(exclusive) bMustSmooth has no effect.</para>
        /// </remarks>
        public virtual int ReSample(uint NbPoint, [MarshalAs(UnmanagedType.U1)] bool iMustSmooth)
        {
            var multiLine = this.getGMultiLine();
            // A return of 0 means success. Other values come from the native side unchanged.
            return Module1.MultiLineReSample(multiLine, NbPoint, iMustSmooth);
        }

        /// <summary>
        /// <para>Reampling with a limited Max Segment length.</para>
        /// </summary>
        /// <param name="MaxLength">
        /// <para>the maximum length of segment</para>
        /// </param>
        public virtual int ReSampleMaxLength(float MaxLength)
        {
            var multiLine = this.getGMultiLine();
            // MaxLength is a float that sets the segment length limit. The point count follows
            // from the perimeter.
            return Module1.MultiLineReSampleMaxLength(multiLine, MaxLength);
        }

        /// <summary>
        /// <para>Remove the point of index Index from the polygonal line.</para>
        /// <para>The position of the other points is not modified.</para>
        /// </summary>
        /// <returns>
        /// <para>return an error code (0: no error)</para>
        /// </returns>
        /// <remarks>
        /// <para>this operation cannot be performed if the line has less than 3 points</para>
        /// </remarks>
        public virtual short RemovePoint(uint iIndex)
        {
            var multiLine = this.getGMultiLine();
            var result = Module1.MultiLineRemovePoint(multiLine, iIndex);
            // The native error code is narrowed to short. It fails when fewer than 3 points
            // remain.
            return (short)result;
        }

        /// <summary>
        /// <para>Remove ALL the successive point that form null segments (i.e segments with exactly the same starting and ending point).</para>
        /// </summary>
        /// <returns>
        /// <para>number of points removed from the polyline</para>
        /// </returns>
        public virtual uint RemoveNullSegments()
        {
            var multiLine = this.getGMultiLine();
            // The count of removed points is returned, and 0 means there were no null segments.
            return Module1.MultiLineRemoveNullSegments(multiLine);
        }

        /// <summary>
        /// <para>Filters the polyline segments. Long segments are subdivided and short segments are removed. Flat segments are preferred; i.e segments where both vertices can be aligned with a specified cordal error are preferred. A cordal error specifies the maximum orthogonal distance between the point and the line. The input curve is updated in place, unless the curve contains 3 points or less, based on the cordal error decimation could result in an invalid object. If such a scenario occurs, the curve is left unchanged. The input GMultiLine must have duplicate vertices removed prior to calling this API and may otherwise result in incorrect results. For example, if a the input GMultiLine has unwanted rapid segments, the last point will be repeated as many times in order to pad. In such a case, the truncated length would be overly short, which can cause an abnormal return.</para>
        /// </summary>
        /// <param name="iSegmentMaxLength">
        /// <para>maximum length for a segment if zero is a default length of 1000 units is used. Specifying a large number may cause slow performance</para>
        /// </param>
        /// <param name="iCordalError">
        /// <para>the allowable deviation from a straight line, must be a non-negative number</para>
        /// </param>
        /// <returns>
        /// <para>0 if successful; 2 if length is less than 3 or length truncation has occurred, K_GMULTILINE_FLAT_REPAIRABLE</para>
        /// </returns>
        public virtual int Filter(float iSegmentMaxLength, float iCordalError)
        {
            var multiLine = this.getGMultiLine();
            // A zero iSegmentMaxLength selects the default of 1000 units. iCordalError must not be
            // negative. A return of 2 means the line was left unchanged.
            return Module1.MultiLineFilter(multiLine, iSegmentMaxLength, iCordalError);
        }

        /// <summary>
        /// <para>Straighten right angles.Straighten the angles inside the polygonal line so that they are as close as a right angle as possible. The magnitude of the angle has to be close to a multiple of 90 degrees, the threshold gives the tolerance, if threshold==0, it is set to 10 degrees.</para>
        /// </summary>
        /// <param name="iThreshold">
        /// <para>the angle difference for it to be a right angle</para>
        /// </param>
        /// <returns>
        /// <para>0 if successful</para>
        /// </returns>
        public virtual int Straighten90(float iThreshold)
        {
            var multiLine = this.getGMultiLine();
            // A zero threshold selects 10 degrees. Angles are kept close to multiples of 90
            // degrees.
            return Module1.MultiLineStraighten90(multiLine, iThreshold);
        }

        /// <summary>
        /// <para>Set the FSquareSlot that contains the polygonal line</para>
        /// </summary>
        /// <param name="oBestRectangle">
        /// <para>the bounding square</para>
        /// </param>
        /// <returns>
        /// <para>0 if successful</para>
        /// <para>non-zero if an error occurs</para>
        /// </returns>
        public virtual int BestRectangle(global::ZalviRio.Feature.IMFSquareSlot oBestRectangle)
        {
            // The output slot is written through its native pointer, so oBestRectangle must be a
            // live FSquareSlot wrapper.
            var oBestRectangle_ = (global::ZalviRio.Feature.FSquareSlot*)oBestRectangle.get();
            var multiLine = this.getGMultiLine();
            return Module1.MultiLineBestRectangle(multiLine, oBestRectangle_);
        }

        /// <summary>
        /// <para>Adapt to number of segment of a very close polyline.</para>
        /// </summary>
        /// <param name="iSecondLine">
        /// <para>the other polyline</para>
        /// </param>
        /// <param name="iMinDistance">
        /// <para>the minimal distance required</para>
        /// </param>
        public virtual int AdaptNumberOfPoint(global::ZalviRio.PolyLine.IMGMultiLine iSecondLine, float iMinDistance)
        {
            // iSecondLine must wrap a live GMultiLine. iMinDistance is the distance that decides
            // which lines count as close.
            var iSecondLine_ = (global::ZalviRio.PolyLine.GMultiLine*)iSecondLine.get();
            var multiLine = this.getGMultiLine();
            return Module1.MultiLineAdaptNumberOfPoint(multiLine, iSecondLine_, iMinDistance);
        }

        /// <summary>
        /// Passes Radius to the native filter and returns its status code unchanged.
        /// </summary>
        public virtual int FilterRadius(float Radius)
        {
            var multiLine = this.getGMultiLine();
            return Module1.MultiLineFilterRadius(multiLine, Radius);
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
            // Can return null once the handle has been released or disposed.
            return this.m_GMultiLine.get();
        }

        public override void releasePtr()
        {
            // The native polyline is handed back without being freed. Dispose then leaves it
            // alone.
            this.m_GMultiLine.releasePtr();
        }

        /// <summary>
        /// <para>For internal purposes: return a pointer to the native object</para>
        /// </summary>
        public virtual unsafe ZalviRio.PolyLine.GMultiLine * getGMultiLine()
        {
            // All polyline methods go through this cast of GetPointer, which does no disposed
            // check.
            return (GMultiLine *)(this.GetPointer());
        }
        #endregion Funcs and Actions

        #region Dispose

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally block disposes the handle even if MGComp's Dispose throws.
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    m_GMultiLine.Dispose();
                }
            }
            else
            {
                // The finalizer path leaves the handle to its own finalizer.
                base.Dispose(false);
            }
        }

        #endregion Dispose
    }
}
