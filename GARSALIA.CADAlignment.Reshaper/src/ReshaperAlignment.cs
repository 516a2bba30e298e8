/*
 * Runs point-on-CAD, cloud-to-cloud and multi-scan best-fit alignment through the Reshaper SDK,
 * converting NMesh and NPoint input into SDK meshes and clouds and the resulting 3x4 matrices back
 * into NScalingTransform values. The single-cloud paths keep the reference and moving objects in
 * fields; each Make method disposes the previous object first, and ResetContent, Dispose or the
 * finalizer release what is still held. The CAD path may begin with an inertia fit, then runs
 * repeated passes that move the cloud in place and composes every step. The multi-scan path keeps
 * its clouds local and disposes them before each return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Logging;
using ZalviRio.Cloud;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using RSProgressCancelHandler = GARSALIA.Reshaper.Common.RSProgressCancelHandler;

namespace GARSALIA.CADAlignment.Reshaper
{
    /// <summary>
    /// Implementation of CAD Alignment using Reshaper SDK.
    /// </summary>
    internal class ReshaperAlignment : IDisposable
    {
        /// <summary>
        /// Shared across instances; pass progress goes to Trace and Debug, and caught SDK
        /// exceptions go to Error.
        /// </summary>
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("ReshaperAlignment");

        /// <summary>
        /// Holds on to the reference CAD mesh.
        /// </summary>
        private IMGPolyhedron refPoly;

        /// <summary>
        /// Holds on to the reference CAD cloud.
        /// </summary>
        private IMGCloud refCloud;

        /// <summary>
        /// Holds on to the Move Cloud. The transforms are applied directly to this cloud.
        /// </summary>
        private IMGCloud moveCloud;

        /// <summary>
        /// Constructor
        /// </summary>
        public ReshaperAlignment()
        {
        }
        
        /// <summary>
        /// MakeReferencePoly: Converts the given mesh into a RSH format mesh.
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        public bool MakeReferencePoly(NMesh mesh)
        {
            // clear previous refPoly;
            ResetMesh();
            // A null result means the conversion failed; refPoly has already been reset, so the
            // aligner holds no mesh afterwards.
            refPoly = GARSALIA.Reshaper.Common.Operations.ConvertNMeshToPoly(mesh, null);
            if (refPoly==null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds points to a moving cloud to be transformed in point on CAD alignment.
        /// </summary>
        /// <param name="Points"></param>
        /// <returns></returns>
        public bool MakeCoorespondingCloud(IList<NPoint> Points)
        {
            // clear previous moveCloud;
            ResetMoveCloud();
            // The old cloud has just been disposed, so repeated calls on one instance never mix in
            // earlier points. Points are copied one by one as double coordinates, and the method
            // returns true whenever it gets this far; a null Points list throws instead.
            moveCloud = new MGCloud();
            for (int i=0; i<Points.Count; ++i)
            {
                MGPointT<double> rPoint = new MGPointT<double>(Points[i].x, Points[i].y, Points[i].z);
                moveCloud.AddPointInMemory(rPoint);
            }
            return true;
        }
        /// <summary>
        /// Creates one cloud for each scan.
        /// </summary>
        /// <param name="Scans"></param>
        /// <returns></returns>
        public List<MGCloud> MakeScanClouds(List<NPoint>[] Scans)
        {
            // Unlike the Make methods, these clouds are not stored in fields, so the caller owns
            // them and must dispose them. An empty scan yields an empty cloud rather than being
            // skipped, which keeps one cloud per scan in scan order.
            List<MGCloud> rValue = new List<MGCloud>();
            foreach(List<NPoint> scan in Scans)
            {
                MGCloud newCloud = new MGCloud();
                foreach(NPoint point in scan)
                {
                    MGPointT<double> rPoint = 
                        new MGPointT<double>(point.x, point.y, point.z);
                    newCloud.AddPointInMemory(rPoint);
                }
                rValue.Add(newCloud);
            }
            return rValue;
        }
        /// <summary>
        /// Adds points to the reference cloud.
        /// </summary>
        /// <param name="Points"></param>
        /// <returns></returns>
        public bool MakeReferenceCloud(IList<NPoint> Points)
        {
            // clear previous refCloud;
            ResetRefCloud();
            // Mirrors MakeCoorespondingCloud for the reference side, after the previous refCloud
            // has been disposed.
            refCloud = new MGCloud();
            for (int i=0; i<Points.Count; ++i)
            {
                MGPointT<double> rPoint = new MGPointT<double>(Points[i].x, Points[i].y, Points[i].z);
                refCloud.AddPointInMemory(rPoint);
            }
            return true;
        }

        /// <summary>
        /// Performs the CloudToCADAlignment
        /// </summary>
        /// <param name="Points">Points to align</param>
        /// <param name="CADMesh">GARSALIA CAD Mesh.</param>
        /// <param name="trans">GARSALIA Scaling Transform</param>
        /// <param name="offSurfaceFilterForPreciseAlign">filter off surface points if >0</param>
        /// <param name="probeRadius">probe radius correction if !=0</param>
        /// <param name="repeatCount">number of times to repeat. >=1.</param>
        /// <param name="residuals">Array to receive residual data. Array must be at least 8 elements long.</param>
        /// <param name="cancelToken">Cancel token for operation</param>
        /// <returns></returns>
        public bool CloudToCADAlignment(
            IList<NPoint> Points, 
            NMesh CADMesh, 
            NScalingTransform trans,
            double offSurfaceFilterForPreciseAlign,
            double probeRadius,
            int repeatCount,
            double[] residuals,
            bool InertiaAlignFirst,
            CancellationTokenSource cancelToken)
        {
            // Both inputs are rebuilt on every call, so any mesh or cloud left from an earlier
            // call is replaced.
            if (!MakeReferencePoly(CADMesh))
            {
                return false;
            }
            if (!MakeCoorespondingCloud(Points))
            {
                return false;
            }

            Stopwatch sw = Stopwatch.StartNew();

            Stopwatch stepsw = Stopwatch.StartNew();
            if (refPoly==null || moveCloud==null) 
            {
                return false;
            }
            refPoly.GetTriangleNumber();
            moveCloud.GetNumber();

            // Collects each step's matrix in order: the inertia fit or an identity first, then one
            // entry per pass that returned a moving-cloud matrix.
            List<IMMatrix3x4> trans_results = new List<IMMatrix3x4>();

            int ret = 0;

            if (InertiaAlignFirst){
                IMMatrix3x4 pMatrix = new MMatrix3x4();
                // The handler is built from the caller's cancel token, and its thermometer is
                // handed to the SDK call.
                RSProgressCancelHandler PCH = new RSProgressCancelHandler(cancelToken, "InertialAlignment", 10, false);
                try {
                    // Any nonzero code or exception from this coarse inertia fit ends the whole
                    // alignment with false.
                    ret = pMatrix.BestFitInertia(refPoly, moveCloud, PCH.GetThermometer());
                }
                catch(Exception ex) {
                    logger.Error(string.Format("CAUGHT: CloudToCADAlignment inertial fit: {0} ", ex) );
                    return false;
                }
                if (ret != 0)
                {
                    logger.Trace(string.Format("(RSH)             Best Fit Inertia Failed {0}", ret));
                    return false;
                }
                logger.Trace(string.Format("(RSH)             Best Fit Inertia Suceeded"));

                stepsw.Restart();
                trans_results.Add(pMatrix);
                // Moving the cloud in place makes the fine passes start from the coarse pose,
                // while the matrix kept in trans_results lets the total be rebuilt afterwards.
                moveCloud.Transform(pMatrix);
            }
            else {
                IMMatrix3x4 pMatrix = new MMatrix3x4();
                // An identity matrix stands in for the skipped coarse step, so trans_results
                // always starts with one entry and the count rule below still holds.
                pMatrix.InitIdentity();
                trans_results.Add(pMatrix);
            }

            // The first pass uses a fixed filter of 20 with mode 0; from the second pass on, the
            // caller's filter and mode 2 take over. With repeatCount 1,
            // offSurfaceFilterForPreciseAlign is never used.
            float offset_filter = 20;
            float probeRadius_Input = (float)probeRadius;
            int sign = 0;
            int mode = 0;

            // With repeatCount 0 no pass runs and the coarse matrix alone is returned. A negative
            // value also skips the loop, but then fails the count check below, since
            // final_transform is 0 or less against one entry.
            for (int i = 0; i < repeatCount; ++i)
            {
                if (i > 0)
                {
                    offset_filter = (float)offSurfaceFilterForPreciseAlign;
                    mode = 2;
                }
                logger.Trace(string.Format("(RSH)             Best Fit Compute Pass {0}", i) );
                // The reference goes first and the moving cloud second; the moving cloud's matrix
                // is read from index 1 below.
                List<IMGComp> comps = new List<IMGComp>();
                comps.Add(refPoly);
                comps.Add(moveCloud);
                
                List<IMMatrix3x4> pMatrixes = new List<IMMatrix3x4>();
                // Eight error slots are copied into residuals, so the caller's array needs at
                // least eight elements.
                float[] fittingError = new float[8];
                RSProgressCancelHandler PCH = new RSProgressCancelHandler(cancelToken, "CloudToCADAlignment", 10, false);
                try { 
                    ret = (new MMatrix3x4Static()).BestFitCompute(comps, pMatrixes, 
                        offset_filter, 
                        probeRadius_Input, 
                        sign, 
                        mode, 
                        PCH.GetThermometer(), 
                        3u, 
                        fittingError, 
                        63u);
                }
                catch(Exception ex) {
                    logger.Error(string.Format("CAUGHT: CloudToCADAlignment cloud fit: {0} ", ex) );
                    return false;
                }

                logger.Debug(string.Format("(RSH)             Best Fit Compute {0}", stepsw.Elapsed));
                stepsw.Restart();

                // A nonzero code here is only logged and the pass goes on. Its errors still
                // overwrite residuals, and whether it contributes a matrix depends on a second
                // matrix being returned.
                if (ret != 0)
                {
                    logger.Trace(string.Format("(RSH)             Best Fit Compute Pass {0} Failed", i) );
                    logger.Debug("Precise Alignment Failed");
                }

                logger.Trace(string.Format("(RSH)             Best Fit Compute Pass {0} Suceed", i) );

                // residuals is overwritten on each pass, so after the loop it holds the errors of
                // the last pass.
                for (int j = 0; j < 8; j++)
                {
                    residuals[j] = fittingError[j];
                    logger.Trace(string.Format("fittingError {0} {1} ", j, fittingError[j]));
                }

                // Applying the pass result to moveCloud lets the next pass refine from the
                // improved pose.
                if (pMatrixes.Count() >= 2)
                {
                    trans_results.Add(pMatrixes[1]);
                    moveCloud.Transform(pMatrixes[1]);
                }
            }
            
            // Expects one entry per pass plus the first. A pass that returned fewer than two
            // matrices leaves the list short and the alignment fails; for repeatCount 2 the list
            // must hold 3 matrices.
            int final_transform = repeatCount + 1;

            if (trans_results.Count != final_transform)
            {
                return false;
            }

            IMMatrix3x4 pmat = new MMatrix3x4();
            for (int i = 0; i < trans_results.Count; i++)
            {
                logger.Debug("(RSH) Matrix " + i.ToString());
                DebugMatrix(trans_results[i]);
            }
            IMMatrix3x4 current_pmat = trans_results[0];
            pmat = current_pmat;
            // Each later matrix is applied to the running product: with entries M0, M1 and M2 the
            // result is M2.Transform(M1.Transform(M0)). With a single entry the loop is skipped
            // and pmat is M0.
            for (int i = 1; i < trans_results.Count; i++)
            {
                pmat = trans_results[i].Transform(current_pmat);
                current_pmat = pmat;
            }

            // The translation and rotation of the combined matrix are written into the caller's
            // trans, which together with residuals is the only output.
            MGVectorT<double> translation = pmat.GetTranslationVector();
            NVector transVector = new NVector(translation.X, translation.Y, translation.Z);
            trans.SetTranslation(transVector);

            IMMatrix3x3 rotation = pmat.GetRotationMatrix();
            MGVectorT<double> rotx = rotation.GetDirX();
            MGVectorT<double> roty = rotation.GetDirY();
            MGVectorT<double> rotz = rotation.GetDirZ();

            // Fix - rsh seems to pass us the transpose of the rotation matrix. This swizzles around
            // the values.
            NUnitVector newRotx = new NUnitVector(rotx.X, roty.X, rotz.X);
            NUnitVector newRoty = new NUnitVector(rotx.Y, roty.Y, rotz.Y);
            NUnitVector newRotz = new NUnitVector(rotx.Z, roty.Z, rotz.Z);

            trans.SetAxes(newRotx, newRoty, newRotz);

            return true;
        }

        /// <summary>
        /// Logs one matrix's translation and its axes, built with the same row and column swap used
        /// for the results, so logged axes match what goes into trans. Always returns true.
        /// </summary>
        public bool DebugMatrix(IMMatrix3x4 matrix)
        {
            MGVectorT<double> translation = matrix.GetTranslationVector();
            NVector transVector = new NVector(translation.X, translation.Y, translation.Z);
            logger.Debug("Alignment Pos  " + transVector);

            IMMatrix3x3 rotation = matrix.GetRotationMatrix();
            MGVectorT<double> rotx = rotation.GetDirX();
            MGVectorT<double> roty = rotation.GetDirY();
            MGVectorT<double> rotz = rotation.GetDirZ();

            NUnitVector[] Axis = new NUnitVector[3];
            Axis[0] = new NUnitVector(rotx.X, roty.X, rotz.X);
            Axis[1] = new NUnitVector(rotx.Y, roty.Y, rotz.Y);
            Axis[2] = new NUnitVector(rotx.Z, roty.Z, rotz.Z);

            logger.Debug("Alignment XAxis  " + Axis[0]);
            logger.Debug("Alignment YAxis  " + Axis[1]);
            logger.Debug("Alignment ZAxis  " + Axis[2]);

            return true;
        }

        /// <summary>
        /// DoCloudToCloudAlignment
        /// </summary>
        /// <param name="RefPoints"></param>
        /// <param name="MovePoints"></param>
        /// <param name="trans"></param>
        /// <param name="offSurfaceFilterForPreciseAlign"></param>
        /// <param name="probeRadius"></param>
        /// <param name="residuals"></param>
        /// <returns></returns>
        public bool DoCloudToCloudAlignment(
            IList<NPoint> RefPoints, 
            IList<NPoint> MovePoints, 
            NScalingTransform trans,
            double offSurfaceFilterForPreciseAlign,
            double probeRadius,
            double[] residuals,
            CancellationTokenSource cancelToken)
        {
            // Both clouds are rebuilt from the inputs, disposing any held from earlier calls.
            if (!MakeReferenceCloud(RefPoints))
            {
                return false;
            }
            if (!MakeCoorespondingCloud(MovePoints))
            {
                return false;
            }

            Stopwatch sw = Stopwatch.StartNew();

            Stopwatch stepsw = Stopwatch.StartNew();
            if (refCloud==null || moveCloud==null) 
            {
                return false;
            }

            int ret = 0;
            IMMatrix3x4 pMatrix = new MMatrix3x4();
            // Uses a single pass in mode 2 with the caller's filter from the start, and sign 1
            // instead of the 0 used by the CAD passes.
            float offset_filter = (float)offSurfaceFilterForPreciseAlign;
            float probeRadius_Input = (float)probeRadius;
            int sign = 1;

            List<IMGComp> comps = new List<IMGComp>();
            comps.Add(refCloud);
            comps.Add(moveCloud);
            
            List<IMMatrix3x4> pMatrixes = new List<IMMatrix3x4>();
            float[] fittingError = new float[8];
            // Progress and cancellation for the single fit go through this handler's thermometer,
            // as on the CAD path.
            RSProgressCancelHandler PCH = new RSProgressCancelHandler(cancelToken, "DoCloudToCloudAlignment", 10, false);
            try {
                ret = (new MMatrix3x4Static()).BestFitCompute(comps, pMatrixes, 
                                                              offset_filter, 
                                                              probeRadius_Input, 
                                                              sign, 
                                                              2, 
                                                              PCH.GetThermometer(), 
                                                              2u, 
                                                              fittingError, 
                                                              63u);
            }
            catch(Exception ex) {
                logger.Error(string.Format("CAUGHT: DoCloudToCloudAlignment: {0} ", ex) );
                return false;
            }

            logger.Debug(string.Format("(RSH)             Best Fit Compute {0}", stepsw.Elapsed));
            stepsw.Restart();

            // Unlike the CAD passes, a nonzero code fails here before residuals or trans are
            // touched.
            if (ret != 0)
            {
                logger.Debug("Precise Alignment Failed");
                return false;
            }

            // The same eight-slot copy as the CAD path; residuals needs at least eight elements.
            for (int j = 0; j < 8; j++)
            {
                residuals[j] = fittingError[j];
            }

            // If the SDK returns fewer than two matrices, pMatrix stays as constructed above and
            // is written to trans as is.
            if (pMatrixes.Count() >= 2)
            {
                pMatrix = pMatrixes[1];
            }
            
            // Save the transformation

            MGVectorT<double> translation = pMatrix.GetTranslationVector();
            NVector transVector = new NVector(translation.X, translation.Y, translation.Z);
            trans.SetTranslation(transVector);

            IMMatrix3x3 rotation = pMatrix.GetRotationMatrix();
            MGVectorT<double> rotx = rotation.GetDirX();
            MGVectorT<double> roty = rotation.GetDirY();
            MGVectorT<double> rotz = rotation.GetDirZ();

            // Fix - rsh seems to pass us the transpose of the rotation matrix. This swizzles around
            // the values.
            NUnitVector newRotx = new NUnitVector(rotx.X, roty.X, rotz.X);
            NUnitVector newRoty = new NUnitVector(rotx.Y, roty.Y, rotz.Y);
            NUnitVector newRotz = new NUnitVector(rotx.Z, roty.Z, rotz.Z);

            trans.SetAxes(newRotx, newRoty, newRotz);

            return true;
        }

        /// <summary>
        /// Reset all of the content of the aligner.
        /// </summary>
        /// <returns></returns>
        public bool ResetContent()
        {
            // Releases the mesh and both clouds. Each reset tolerates a field that is already
            // null, so repeated calls do nothing further.
            ResetMesh();
            ResetMoveCloud();
            ResetRefCloud();
            return true;
        }
        
        /// <summary>
        /// Reset the aligner reference mesh.
        /// </summary>
        /// <returns></returns>
        public bool ResetMesh()
        {
            // Nulling the field after Dispose keeps a later reset or Make call from disposing the
            // same object a second time; the other two resets follow the same rule.
            if (refPoly != null)
            {
                refPoly.Dispose();
                refPoly = null;
            }
            return true;
        }

        /// <summary>
        /// Reset the aligner moving cloud.
        /// </summary>
        /// <returns></returns>
        public bool ResetMoveCloud()
        {
            if (moveCloud != null)
            {
                moveCloud.Dispose();
                moveCloud = null;
            }
            return true;
        }
        
        /// <summary>
        /// Reset the aligner reference cloud.
        /// </summary>
        /// <returns></returns>
        public bool ResetRefCloud()
        {
            if (refCloud != null)
            {
                refCloud.Dispose();
                refCloud = null;
            }
            return true;
        }

        /// <summary>
        /// This method disposes its scan clouds before returning, and it needs
        /// residuals to be at least four times the scan count.
        /// </summary>
        public bool DoMultiScanAlignment(List<NPoint>[] scans, List<NScalingTransform> trans, double offSurfaceFilterForPreciseAlign, double[] residuals, CancellationTokenSource cancelToken)
        {
            // Prepare
            List<MGCloud> clouds = new List<MGCloud>();
            // Builds one cloud per scan; scans and each list in it must be non-null.
            clouds = MakeScanClouds(scans);
            foreach(MGCloud cloud in clouds)
            {
                // From here on, every return first disposes all scan clouds.
                if (cloud == null)
                {
                    DisposeScanClouds(clouds);
                    return false;
                }
            }

            int ret = 0;
            float offset_filter = (float)offSurfaceFilterForPreciseAlign;
            int sign = 1;

            // Create the IMGComp for Reshaper
            List<IMGComp> comps = new List<IMGComp>();
            // Component order follows scan order. Matrices are converted in the order returned,
            // and their count must equal the cloud count.
            foreach (MGCloud cloud in clouds)
            {
                comps.Add(cloud);
            }

            // Perform the alignment
            List<IMMatrix3x4> matrices = new List<IMMatrix3x4>();
            // Four error slots per cloud, matching the residual size the caller allocates; probe
            // radius is fixed at 0 for scan-to-scan fits.
            int bufferSize = clouds.Count() * 4;
            float[] error = new float[bufferSize];
            RSProgressCancelHandler PCH = new RSProgressCancelHandler(cancelToken, "DoMultiScanAlignment", 10, false);
            try { 
                ret = (new MMatrix3x4Static()).BestFitCompute(comps, matrices, 
                                                              offset_filter, 
                                                              0,
                                                              sign, 
                                                              2, 
                                                              PCH.GetThermometer(), 
                                                              2u, 
                                                              error, 
                                                              63u);
            }
            catch(Exception ex) {
                logger.Error(string.Format("CAUGHT: DoMultiScanAlignment: {0} ", ex) );
                DisposeScanClouds(clouds);
                return false;
            }

            if (ret != 0)
            {
                logger.Debug("Precise Scan Registration Failed");
                DisposeScanClouds(clouds);
                return false;
            }

            // Map the error
            for (int i = 0; i < bufferSize; ++i)
            {
                // Residuals are copied before the matrix count is checked, so they are filled even
                // when the method returns false next.
                residuals[i] = error[i];
            }

            // Convert all the matrices
            if (matrices.Count() != clouds.Count)
            {
                DisposeScanClouds(clouds);
                return false;
            }

            foreach(IMMatrix3x4 matrix in matrices)
            {
                NScalingTransform newTrans = new NScalingTransform();

                MGVectorT<double> translation = matrix.GetTranslationVector();
                NVector transVector = new NVector(translation.X, translation.Y, translation.Z);
                newTrans.SetTranslation(transVector);

                IMMatrix3x3 rotation = matrix.GetRotationMatrix();
                MGVectorT<double> rotx = rotation.GetDirX();
                MGVectorT<double> roty = rotation.GetDirY();
                MGVectorT<double> rotz = rotation.GetDirZ();

                // Fix - rsh seems to pass us the transpose of the rotation matrix. This swizzles around
                // the values.
                NUnitVector newRotx = new NUnitVector(rotx.X, roty.X, rotz.X);
                NUnitVector newRoty = new NUnitVector(rotx.Y, roty.Y, rotz.Y);
                NUnitVector newRotz = new NUnitVector(rotx.Z, roty.Z, rotz.Z);

                newTrans.SetAxes(newRotx, newRoty, newRotz);

                // Each converted transform passes through the NScalingTransform ! operator before
                // it is added, unlike the single-transform methods, which write the converted
                // matrix directly.
                trans.Add(!newTrans);
            }

            DisposeScanClouds(clouds);
            return true;

        }

        /// <summary>
        /// Releases the kernel clouds created for each scan.
        /// </summary>
        private static void DisposeScanClouds(List<MGCloud> clouds)
        {
            // Null entries are skipped, so this can run on any list built by MakeScanClouds.
            foreach (MGCloud cloud in clouds)
            {
                if (cloud != null)
                {
                    cloud.Dispose();
                }
            }
        }

#region IDisposable Members
        /// <summary>
        /// Dispose of the C# resources.
        /// </summary>
        private void InnerDispose()
        {
            // Called from both Dispose and the finalizer. Suppressing finalization after the first
            // run stops the finalizer from repeating the work after an explicit Dispose.
            ResetContent();

            GC.SuppressFinalize(this);
        }

        public void Dispose()
        {
            InnerDispose();
        }

        ~ReshaperAlignment()
        {
            // Releases the SDK objects if Dispose was never called on this instance.
            InnerDispose();
        }
#endregion

    }



}
