/*
 * Scores how well a point set covers a shape by measuring its spread, and fits circles by least
 * squares or through a provider, keeping the solver's parameters relative to the data centroid.
 * CheckCoverage centres the points, builds their 3x3 scatter matrix and decomposes it. The sorted
 * per-axis RMS spreads give the coverage ratios, and for cylinders a trimmed span of positions
 * along the axis. CircleFit either takes the base least-squares path through Guess, EvaluateSystem
 * and the parameter-vector methods, or hands the points to the provider. It then rebuilds
 * per-point probe-compensated errors itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Optimization;
using GARSALIA.Logging;
using System.Diagnostics;


using System.Collections.Concurrent;


namespace GARSALIA.Fitting.Geometry
{
    /// <summary>
    /// Each public check runs the shared RunCheck and reads a different part of its result; every
    /// check returns null when there are fewer than 3 points or the decomposition gives no V
    /// matrix.
    /// </summary>
    public static class CheckCoverage
    {
        /// <summary>
        /// Returns the middle-to-largest spread ratio. Points spread evenly round a full circle
        /// give about 1, because both in-plane axes have variance r²/2; points bunched on a short
        /// arc give a value near 0.
        /// </summary>
        public static double? CheckCircle(IEnumerable<NVector> va)
        {
            var (output, _, _) = RunCheck(va);
            return output;
        }

        /// <summary>
        /// Returns the in-plane spread ratio with the axial component removed, plus the trimmed
        /// span of positions along zAxis.
        /// </summary>
        public static (double?, double?) CheckCylinder(IEnumerable<NVector> va, NUnitVector zAxis)
        {
            var (output, outputLength, _) = RunCheck(va, zAxis);
            return (output, outputLength);
        }

        /// <summary>
        /// Computes spread1·spread2/spread0², with spreads largest first. Equal spreads on all
        /// three axes give 1, and a flat or thin cloud drives it towards 0.
        /// </summary>
        public static double? CheckSphere(IEnumerable<NVector> va)
        {
            var (_, _, outputArray) = RunCheck(va);
            return outputArray == null ? null : outputArray[0] * outputArray[1] * outputArray[2] / Math.Pow(outputArray[0], 3);
        }

        /// <summary>
        /// Gives the same value as CheckCircle: a planar patch scores low when its points lie close
        /// to one line.
        /// </summary>
        public static double? CheckPlane(IEnumerable<NVector> va)
        {
            var (output, _, _) = RunCheck(va);
            return output;
        }

        /// <summary>
        /// Returns (mid/big spread ratio, axial span or null, spreads sorted largest first). The
        /// axial span is only filled when ZAxis is given.
        /// </summary>
        private static (double?, double?, double[]) RunCheck(IEnumerable<NVector> points, NVector ZAxis = null)
        {
            double? outAxial = null;
            double? outCirc = null;
            double[] zArray = null;

            // The input is copied first, because the points are centred in place below.
            List<NVector> pointsList = points.Select(pt => new NVector(pt)).ToList();
            if (pointsList.Count < 3)
            {
                return (null, null, null);
            }

            // The centroid is taken before any point is shifted, so every point is measured
            // against the same centre.
            NVector ptCentroid = pointsList.Avg();

            List<double> axialError = new List<double>();

            ISingularValueDecompositionProvider d = GarsaliaOptimizationMathProviderFactoryInstance.Instance.GetSingularValueDecompositionInstance();
            double[,] A = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    A[i, j] = 0.0;
                }
            }

            // Sums outer products of the centred points into the upper triangle of A; the lower
            // triangle is mirrored after the loop.
            for (int i = 0; i < pointsList.Count; i++)
            {
                NVector x = pointsList[i];
                x.Subtract(ptCentroid);

                // Removes each point's component along the axis so only the cross-section spread
                // reaches A, and records that component as the point's axial position. The axis is
                // used without normalising, so its length scales km.
                if (ZAxis != null) // Cylinder
                {
                    NVector n = new NVector(ZAxis);
                    double km = n.Dot(x);
                    n.Scale(km);
                    x.Subtract(n);
                    axialError.Add(km);
                }

                A[0, 0] += x.x * x.x;
                A[1, 1] += x.y * x.y;
                A[2, 2] += x.z * x.z;
                A[0, 1] += x.x * x.y;
                A[0, 2] += x.x * x.z;
                A[1, 2] += x.y * x.z;
            }
            A[1, 0] = A[0, 1];
            A[2, 0] = A[0, 2];
            A[2, 1] = A[1, 2];

            // perform SVD on the points (after subtracting average)
            d.SetAMatrixAndDecompose(A);
            // A null V matrix is treated as a failed decomposition, so all three outputs come back
            // null.
            if (d.GetVMatrix() == null)
            {
                return (null, null, null);
            }
            // The axial span keeps only positions within two spreads of the mean, so a few stray
            // points do not stretch it. For example, positions 0, 1, 2 and 50 give a limit of
            // about 50 with mean 13.25; 50 is excluded, so the span is 2.
            if (axialError.Count > 0)
            {
                double axMin = double.MaxValue;
                double axMax = double.MinValue;
                double limitErr = 2.0 * axialError.StandardDeviationMeanZero();
                double mean = axialError.Average();
                foreach (double err in axialError)
                {
                    if (Math.Abs(err - mean) <= limitErr)
                    {
                        if (axMax < err) { axMax = err; }
                        if (axMin > err) { axMin = err; }
                    }
                }
                outAxial = axMax - axMin;
            }

            // Ranks the three singular values. Ties put big on the earliest index and small on the
            // latest, so big and small always differ and 3 - (small + big) is the remaining index.
            int mid = 0;
            int small = 0;
            int big = 0;

            double[] sv = d.GetSingularValues();
            for (int i = 1; i < 3; i++)
            {
                if (sv[i] > sv[big])
                {
                    big = i;
                }
                if (sv[i] <= sv[small])
                {
                    small = i;
                }
            }
            mid = 3 - (small + big);

            zArray = new double[3];

            // Dividing by the point count and taking the root turns each value into an RMS spread
            // along that principal direction. Abs guards the root against a slightly negative
            // value.
            zArray[0] = Math.Sqrt(Math.Abs(sv[big] / pointsList.Count));
            zArray[1] = Math.Sqrt(Math.Abs(sv[mid] / pointsList.Count));
            zArray[2] = Math.Sqrt(Math.Abs(sv[small] / pointsList.Count));
            outCirc = zArray[1] / zArray[0];
            return (outCirc, outAxial, zArray);
        }
    }

    /// <summary>
    /// Solver state is the centre offset from the data centroid, the plane normal and the radius. A
    /// locked radius drops the radius from the parameter vector.
    /// </summary>
    public class CircleFit : PlanarGeometryFit
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CircleFit");

        public enum FitType
        {
            LeastSquares = 0,
            MinCircumscribe = 1,
            MaxInscribe = 2,
        }

        /// <summary>
        /// When set, the radius is held at this value in the guess, the solver vector and the
        /// provider fits.
        /// </summary>
        public double? LockRadius { get; set; }

        private double radius;
        private NVector localOrigin = new NVector();
        /// <summary>
        /// Choosing MinCircumscribe or MaxInscribe sends Guess-and-run and RunFit to the provider.
        /// LeastSquares uses the base solver.
        /// </summary>
        public FitType desiredFitType;

        public CircleFit() : base()
        {
            LockRadius = null;
            MeasuredOutside = false;
        }

        protected override bool ValidateGeometry()
        {
            return radius > 0.0;
        }

        /// <summary>
        /// Provider fit types skip Guess, because the provider fit needs no starting parameters
        /// from this class.
        /// </summary>
        public override bool GuessAndRunFit(CancellationTokenSource cancelTokenIn = null)
        {
            if (desiredFitType != FitType.LeastSquares)
            {
                return this.RunFit(cancelTokenIn);
            }
            else
            {
                return base.GuessAndRunFit(cancelTokenIn);
            }
        }

        /// <summary>
        /// The guess is the circle through the three mutually farthest points, optionally resized
        /// to the locked radius. Its normal is turned to the preferred side before it is stored.
        /// </summary>
        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            ComputeDataCentroidIfNeeded();

            if (points.Count < GetRequiredPointCount())
            {
                return false;
            }

            int id1, id2, id3;
            if (!points.Find3FarthestPoints(out id1, out id2, out id3))
            {
                return false;
            }

            Circle guessGeom;
            string hint;
            if (!CircleFactory.MakeCircle(points[id1].GetNVector(), points[id2].GetNVector(), points[id3].GetNVector(), out guessGeom, out hint))
            {
                return false;
            }

            if (LockRadius != null)
            {
                guessGeom.Radius = LockRadius.Value;
            }

            // flip the normal if we don't like it.
            NUnitVector desiredPlaneDirection = GetDesiredPlaneDirection(guessGeom.Frame.GetZAxis());
            // If we got a consistent direction, and it's flipped (dot is between 90 and 270 deg)...
            if (desiredPlaneDirection != null && desiredPlaneDirection.Dot(guessGeom.Frame.GetZAxis()) < 0)
            {
                guessGeom.Frame.FlipZAxisWhilePreservingXAxis();
            }

            // Params are stored relative to DataCentroid, which was computed at the top of this
            // method.
            SetParamsFromGeometry(guessGeom);

            AutoSetMeasuredOutsideIfNeeded();
            // A guess whose radius is not positive, for example after the offset side was applied,
            // gets one automatic switch of measured-outside. The switch also corrects the radius
            // before it is checked again.
            if (!ValidateGeometry() && SetMeasuredOutsideAutomatically)
            {
                FlipMeasuredOutside(MeasuredOutside, !MeasuredOutside);
                MeasuredOutside = !MeasuredOutside;
            }

            return ValidateGeometry();
        }

        public override int GetRequiredPointCount()
        {
            return 3;
        }

        /// <summary>
        /// For provider fit types this method runs the full fit itself and returns. Otherwise it
        /// falls through to the base solver.
        /// </summary>
        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            ComputeDataCentroidIfNeeded();

            if (desiredFitType != FitType.LeastSquares)
            {
                logger.Debug("Using GeomFitProvider for circle fit.");
                IGeomFitProvider provider = GeomFitProviderInstance.geomFitProvider;

                Circle hintGeom = null;
                // The provider is only told the radius through this hint. The separate lock flag
                // tells it to hold the radius fixed.
                if (LockRadius != null)
                {
                    hintGeom = new Circle(){Radius = LockRadius.Value};
                }

                UnitsProfile convertUnits = new UnitsProfile();
                // Zeroes each point's radial offset in place for the provider fits; the saved values
                // are put back once the provider fits are done.
                var savedOffsets = IgnoreOffset == true ? ZeroRadialOffsets() : null;

                Circle outputGeom;
                // The provider receives inward-is-positive as the inverse of MeasuredOutside. It
                // also receives the points with their offsets already zeroed when IgnoreOffset is
                // set.
                FitSuccessful = provider.DoCircleFit(hintGeom, !MeasuredOutside, points, MapFitTypeToCircleFitMethod(desiredFitType), convertUnits, LockRadius != null, out outputGeom);
                if (FitSuccessful && outputGeom != null)
                {
                    if (!outputGeom.ValidateGeometry())
                    {
                        FitSuccessful = false;
                    }
                }

                // Records that the side was switched here, so the auto-set refit below does not
                // switch it a second time.
                bool measuredOutsideFlipped = false;
                if (FitSuccessful == false)
                {
                    // One retry is made with the opposite measurement side. If that also fails or
                    // yields no geometry, the offsets are restored and the fit reports failure.
                    if (SetMeasuredOutsideAutomatically)
                    {
                        MeasuredOutside = !MeasuredOutside;
                        FitSuccessful = provider.DoCircleFit(hintGeom, !MeasuredOutside, points, MapFitTypeToCircleFitMethod(desiredFitType), convertUnits, LockRadius != null, out outputGeom);
                        if (FitSuccessful && outputGeom != null)
                        {
                            if (!outputGeom.ValidateGeometry())
                            {
                                FitSuccessful = false;
                            }
                        }
                        if (FitSuccessful == false || outputGeom == null)
                        {
                            RestoreRadialOffsets(savedOffsets);
                            return false;
                        }
                        measuredOutsideFlipped = true;
                        logger.Info(string.Format("Automatically switched in/out offset to avoid circle fit failure. MeasOutside = {0}", MeasuredOutside));
                    }
                    else
                    {
                        RestoreRadialOffsets(savedOffsets);
                        return FitSuccessful;
                    }
                }

                // The provider geometry becomes the fit parameters before any normal flip or
                // planar shift, so those adjustments act on this state.
                SetParamsFromGeometry(outputGeom);

                // A refit happens only when the auto-set call returns true. It keeps the earlier
                // parameters if the refit fails.
                if (measuredOutsideFlipped == false && AutoSetMeasuredOutsideIfNeeded())
                {
                    // This final re-fit reproduces the most logical geometry
                    FitSuccessful = provider.DoCircleFit(hintGeom, !MeasuredOutside, points, MapFitTypeToCircleFitMethod(desiredFitType), convertUnits, LockRadius != null, out outputGeom);
                    if (FitSuccessful == true)
                    {
                        SetParamsFromGeometry(outputGeom);
                    }
                }
                // The saved offsets are restored on every path through this branch before later
                // code reads offsetRadial.
                RestoreRadialOffsets(savedOffsets);

                // flip the normal if we don't like it.
                NUnitVector desiredPlaneDirection = GetDesiredPlaneDirection(this.normal);
                // If we got a consistent direction, and it's flipped (dot is between 90 and 270 deg)...
                if (desiredPlaneDirection != null && desiredPlaneDirection.Dot(this.normal) < 0)
                {
                    this.normal.Reverse();
                }

                // Moves the centre against the normal by the agreed planar offset. For example, a
                // consensus of 0.5 with normal (0,0,1) shifts the origin by (0,0,-0.5).
                if (IgnorePlanarOffset == false)
                {
                    double? offsetConcencus = GetOffsetConcensus();
                    if (offsetConcencus != null)
                    {
                        if (offsetConcencus != 0.0)
                        {
                            this.localOrigin += this.normal * -offsetConcencus.Value;
                            logger.Debug(string.Format("Applied Planar Offset to Circle after the fit: {0}", offsetConcencus));
                        }
                    }
                }

                if (FitSuccessful == true)
                {
                    // The flag is set on the provider's geometry, which is what the per-point
                    // projections below use.
                    outputGeom.InwardPositiveNormals = !MeasuredOutside;

                    if (!ValidateGeometry())
                    {
                        FitSuccessful = false;
                        return false;
                    }

                    bool d_compNormal = ProbeCompDirectionDiffersFromInwardPositiveOverride();
                    Plane plane = outputGeom.GetPlane();
                    foreach (FitPoint pt in points)
                    {
                        // Points are projected onto the fitted plane first, so the compensated
                        // distance reflects only radial deviation.
                        NVector probeCenter = plane == null ? pt.pt : plane.ProjectPointToPlane(pt.pt);
                        pt.probeCompInput = new ProbeOffsetCompensationInput()
                        {
                            probeCenter = probeCenter,
                            projectionResults = outputGeom.ProjectPoint(probeCenter),
                            probeOffset = IgnoreOffset ? 0.0 : pt.offsetRadial,
                        };
                        pt.probeCompResult = ProbeOffsetHelper.CompensateForProbe(pt.probeCompInput);
                        if (d_compNormal == true)
                        {
                            pt.probeCompResult.ReverseSignedDistance();
                        }
                        // The per-point error is the compensated signed distance, reversed when
                        // the probe-compensation direction differs from the override.
                        pt.error = pt.probeCompResult.signedDistance;
                    }
                    ComputeStatistics();

                    // The override is applied after the errors and statistics are computed, so it
                    // changes only the reported geometry's normal convention.
                    if (InwardPositiveNormalOverride != null)
                    {
                        outputGeom.InwardPositiveNormals = InwardPositiveNormalOverride.Value;
                    }
                }
                return FitSuccessful;
            }

            return base.RunFit(cancelTokenIn);
        }

        /// <summary>
        /// Any FitType value not listed falls back to least squares.
        /// </summary>
        private static CircleFitMethod MapFitTypeToCircleFitMethod(FitType type)
        {
            switch (type)
            {
                case FitType.LeastSquares:
                    return CircleFitMethod.LeastSquares;
                case FitType.MinCircumscribe:
                    return CircleFitMethod.MinimumCircumscribe;
                case FitType.MaxInscribe:
                    return CircleFitMethod.MaximumInscribe;
            }
            return CircleFitMethod.LeastSquares;
        }

        /// <summary>
        /// The circle's centre is stored minus DataCentroid, which is why the centroid must exist
        /// first. GetGeometryFromParams adds it back.
        /// </summary>
        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            ComputeDataCentroidIfNeeded();

            Circle local = geomIn as Circle;
            if (local != null)
            {
                this.normal = local.Frame.GetZAxis();
                this.localOrigin = local.Frame.GetTranslation() - DataCentroid;
                this.radius = local.Radius;
            }
        }

        /// <summary>
        /// The geometry is rebuilt from params with the centroid added back. Its normal convention
        /// is set from MeasuredOutside and then the override, and the plane normal is reversed last
        /// if requested.
        /// </summary>
        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();
            Circle local = geomOut as Circle;
            if (local != null)
            {
                local.Frame.SetOriginAndZAxis(localOrigin + DataCentroid, normal);
                local.Radius = radius;
                local.InwardPositiveNormals = !MeasuredOutside;
                if (InwardPositiveNormalOverride != null)
                {
                    local.InwardPositiveNormals = InwardPositiveNormalOverride.Value;
                }

                if (ReverseFinalPlaneNormal)
                {
                    local.Frame.FlipZAxisWhilePreservingXAxis();
                }
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Circle();
        }

        /// <summary>
        /// Unknowns are centre x, y and z plus two normal angles, and the radius only when it is
        /// not locked. Each point adds one radial and one planar equation.
        /// </summary>
        public override void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            variablesX = LockRadius == null ? 6 : 5;
            equationsRHS = this.points.Count * 2;
        }

        public override void GetPerturbationValues(double[] dx)
        {
            dx[0] = PerturbLength; // Cx
            dx[1] = PerturbLength; // Cy
            dx[2] = PerturbLength; // Cz
            dx[3] = PerturbAngle; // A
            dx[4] = PerturbAngle; // B
            if (LockRadius == null)
            {
                dx[5] = PerturbLength; // r
            }
            else
            {
                // With a locked radius, index 5 is not written, and the radius is pinned to the
                // lock before the solver starts varying parameters.
                radius = LockRadius.GetValueOrDefault();
            }
        }

        public override void GetXFromObject(double[] x)
        {
            x[0] = this.localOrigin.x;
            x[1] = this.localOrigin.y;
            x[2] = this.localOrigin.z;
            // The normal is held as two spherical angles, so the solver cannot change its length;
            // SetObjectFromX rebuilds it as a unit vector.
            NVectorSpheric ns = new NVectorSpheric(this.normal);
            x[3] = ns.theta;
            x[4] = ns.phi;
            if (LockRadius == null)
            {
                x[5] = this.radius;
            }
        }

        public override void SetObjectFromX(double[] x)
        {
            this.localOrigin.x = x[0];
            this.localOrigin.y = x[1];
            this.localOrigin.z = x[2];
            NVectorSpheric ns = new NVectorSpheric(1.0, x[3], x[4]);
            this.normal.Set(ns.GetCartesian());
            if (LockRadius == null)
            {
                this.radius = x[5];
            }
        }

        /// <summary>
        /// Writes residuals in pairs per point: index 2k is radial and 2k+1 is planar, matching the
        /// count in GetSystemSize.
        /// </summary>
        public override void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            Circle finalGeom = null;
            if (finalEvaluation == true)
            {
                finalGeom = GetGeometryFromParams() as Circle;
                if (finalGeom != null)
                {
                    finalGeom.InwardPositiveNormals = !MeasuredOutside;
                }
            }

            // Computed once for the whole pass; it decides whether each residual and compensation
            // result is reversed.
            bool d_compNormal = ProbeCompDirectionDiffersFromInwardPositiveOverride();
            int eqn = 0;
            foreach (FitPoint vdp in points)
            {
                NVector off = vdp.pt - DataCentroid;
                // Determine the "distance" of the measured point from the geometry
                // ASSUMING that the probe should be fully compensated
                vdp.errorRadial = off.DistanceFromAxisToPoint(localOrigin, normal) - radius;

                // The probe offset is removed on the side the point was measured from. Outside,
                // centre distance 12, radius 10 and offset 2 give 12-10-2=0. Inside, distance 8,
                // radius 10 and offset 2 give 8-10+2=0.
                if (!IgnoreOffset)
                {
                    if (MeasuredOutside)
                    {
                        vdp.errorRadial -= vdp.offsetRadial;
                    }
                    else
                    {
                        vdp.errorRadial += vdp.offsetRadial;
                    }
                }

                // For inside measurement the sign is reversed so that, with the next flip unset,
                // the residual's sign follows the side being measured.
                if (MeasuredOutside == false)
                {
                    vdp.errorRadial = -vdp.errorRadial;
                }   //flip sign

                if (d_compNormal)
                {
                    vdp.errorRadial = -vdp.errorRadial;
                }

                rhsResult[eqn] = vdp.errorRadial; // residual = indicated - target
                eqn++;

                // The planar residual is the point's distance along the normal from the centre,
                // less or plus the probe offset depending on which side of the plane it was
                // measured from.
                vdp.errorPlanar = off.DistanceAlongAxisToPoint(localOrigin, normal);
                if (!IgnorePlanarOffset)
                {
                    if (MeasuredOnPositiveNormalSide)
                    {
                        vdp.errorPlanar -= vdp.offset; //distance left = distance op. but - the offset
                    }
                    else
                    {
                        vdp.errorPlanar += vdp.offset;
                    }
                }

                rhsResult[eqn] = vdp.errorPlanar; // residual = indicated - target
                eqn++;

                // Only the radial part is kept as the point's reported error.
                vdp.error = vdp.errorRadial;
                // On the final pass, compensation uses the raw point rather than a plane
                // projection, unlike the provider path in RunFit.
                if (finalEvaluation && finalGeom != null)
                {
                    vdp.probeCompInput = new ProbeOffsetCompensationInput()
                    {
                        probeCenter = vdp.pt,
                        projectionResults = finalGeom.ProjectPoint(vdp.pt),
                        probeOffset = IgnoreOffset ? 0.0 : vdp.offsetRadial,
                    };
                    vdp.probeCompResult = ProbeOffsetHelper.CompensateForProbe(vdp.probeCompInput);
                    if (d_compNormal == true)
                    {
                        vdp.probeCompResult.ReverseSignedDistance();
                    }
                }

                // Cancellation is checked once per point. It throws, leaving rhsResult partly
                // filled.
                if (cancelToken != null)
                {
                    cancelToken.Token.ThrowIfCancellationRequested();
                }
            }
        }

        /// <summary>
        /// Works in the circle's own frame, with the centre at the origin and z along the normal.
        /// </summary>
        public override bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            // Map the world to our frame, chop the z-comp, and
            // dot it with the normalized pt-ck.

            NTransform localFrame = new NTransform();
            localFrame.SetOriginAndZAxis(this.localOrigin + DataCentroid, this.normal);
            NTransform mapWorldToLocal = !localFrame;

            NVector pt = mapWorldToLocal * point;
            // Zeroing z leaves the in-plane direction from the centre to the point.
            pt.z = 0.0f;
            NUnitVector toPtCk = new NUnitVector(pt);
            // The direction is mapped as a free vector, so only the rotation applies. A negative
            // dot means it points towards the axis.
            NVector arOut = mapWorldToLocal * (NFreeVector)direction;

            // This will return whether we're measuring inside or outside.
            // To really answer the question, however, we need to know
            // whether the geometry has an inward-positive normal, which
            // is only known from within EvaluateSystem.
            // Root-level functions likely need to call EvaluateSystem for just
            // cases of probe diameter compensation.
            return (arOut.Dot(toPtCk) < 0.0);
        }

        /// <summary>
        /// Moves the radius by the agreed radial offset when the side changes. With consensus 1 and
        /// radius 10, switching to inside gives 12 and switching to outside gives 9. An unchanged
        /// state or a null or zero consensus leaves the radius as it is.
        /// </summary>
        public override void FlipMeasuredOutside(bool fromMOState, bool toMOState)
        {
            if (fromMOState == toMOState)
            {
                return;
            }

            double? offsetConcensusRad = this.GetOffsetRadialConcensus();
            if (offsetConcensusRad == null || offsetConcensusRad.Value == 0.0)
            {
                return;
            }

            double offsetInward = offsetConcensusRad.Value * 2;
            if (toMOState == true)
            {
                // Measuring outside - normal offset magnitude
                offsetInward = -offsetConcensusRad.Value;
            }
            this.radius += offsetInward;
        }

        /// <summary>
        /// The coverage factor is the in-plane spread ratio of the fit points, between 0 and 1.
        /// </summary>
        public override double? GetCoverageFactor()
        {
            return CheckCoverage.CheckCircle(GetPoints());
        }
    }
}
