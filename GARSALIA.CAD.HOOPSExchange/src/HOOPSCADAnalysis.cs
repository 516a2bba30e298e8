namespace GARSALIA.CAD.HOOPSExchange
{
    using GARSALIA.CAD;
    using GARSALIA.Core;
    using GARSALIA.GDT;
    using GARSALIA.Geometry;
    using GARSALIA.Logging;
    using System;
    using System.Collections.Generic;
    using System.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    [Export(typeof(ICADAnalysis))]
    [Shared]
    class HOOPSCADAnalysis : ICADAnalysis
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSCADAnalysis");

        /// <summary>
        /// provide direct access to the underlying cad converter global internal tolerance setting
        /// </summary>
        public double GeomExtractMaxTolInches
        {
            get => JalriLor.Operations.GeomExtractMaxTolInches;
            set => JalriLor.Operations.GeomExtractMaxTolInches = value;
        }

        /// <summary>
        /// clears data that has not yet been flushed
        /// </summary>
        public void FlushCachedData()
        {
            JalriLor.Operations.FlushCachedData(IntPtr.Zero);
        }

        /// <summary>
        /// Project points onto cad models and optionally intersect aligned to a plane.
        /// </summary>
        /// <param name="cadModels">The cad models that the points should be projected to</param>
        /// <param name="intersectPlane">Optional plane to cut the cad model with to create a nurbs curve for intersect data</param>
        /// <param name="pts">the points that should be projected to the cad model</param>
        /// <param name="ptsUnits">the units used by the algorithm to express the tolerances,
        /// this should be the units describing the pt position coordinates</param>
        /// <param name="numThreads">the number of threads to use when sampling</param>
        /// <param name="cancelToken">token that watches for user cancellation</param>
        /// <returns>
        /// the projection results, with the positions scaled back to the units of the points
        /// </returns>

        public PointProjectionResults ProjectPointsToCADModels(IEnumerable<CADModel> cadModels,
            Plane intersectPlane,
            IEnumerable<NVector> pts,
            UnitsProfile ptsUnits,
            int numThreads,
            CancellationTokenSource cancelToken = null)
        {
            var ret = new PointProjectionResults();
            if (!cadModels.Any() || !pts.Any())
            {
                return ret;
            }
            var cadModelList = cadModels.ToList();
            // The scale comes from the first model only, which holds because the units check below
            // rejects any mix of model units; e.g. points in inches against millimeter models give
            // 25.4.
            double ptToCADModelScale = cadModelList[0].GetScaleFromUnitsProfileToCAD(ptsUnits);

            //verify that all CAD models units are the same
            var unitsSet = new Dictionary<CADModelUnits, bool>();
            foreach (var model in cadModelList)
            {
                unitsSet[model.Units] = true;
            }
            // Mixed model units would make one scale wrong for some models, so the empty result is
            // returned rather than a partial projection.
            if (unitsSet.Keys.Count() > 1)
            {
                return ret;
            }

            //scale the pts to CAD units
            var pScaledPts = new List<NVector>();
            foreach (var pt in pts)
            {
                // Copies each point so the caller's vectors are not scaled in place.
                var scaledPt = new NVector(pt);
                scaledPt.Scale(ptToCADModelScale);
                pScaledPts.Add(scaledPt);
            }

            Plane pScaledPlane = null;
            if (intersectPlane != null)
            {
                pScaledPlane = new Plane(intersectPlane);
                pScaledPlane.Scale(ptToCADModelScale);
            }

            // Exchange must be initialized before any entity pointer is taken or any projection
            // runs; on failure the empty result is returned.
            if (!JalriLor.Operations.Init())
            {
                return ret;
            }

            var pSceneGraphPtrs = new List<IntPtr>();
            foreach (var model in cadModelList)
            {
                var cadModel = model.CADModelImpl as HPS.CADModel;
                if (cadModel == null)
                {
                    // A model with no HPS implementation aborts the whole call, since the pointer
                    // list has to line up with the model list passed to the projection.
                    return ret;
                }

                var hpsCADModel = new HPS.Exchange.CADModel(cadModel);
                pSceneGraphPtrs.Add(hpsCADModel.GetExchangeEntity());
            }

            // Started before the blocking projection call so a cancel request during it can raise
            // the interop cancel flag from another thread.
            var cancellationWatcher = new PointProjectionCancellationWatcher(cancelToken);
            ret = JalriLor.Operations.ProjectPointsToCADModels(cadModels, pSceneGraphPtrs, pScaledPlane, pScaledPts, numThreads, true, cancelToken);
            // Stop must follow the projection call so the watcher thread ends instead of waiting
            // on the token forever.
            cancellationWatcher.Stop();
            if (cancelToken?.IsCancellationRequested == true)
            {
                // On cancellation the results are returned unscaled, still in CAD model units.
                return ret;
            }

            if (ret.Success)
            {
                //since the adjusted points have been scaled to cadmodel units for distance comparisons apply a scale from cad model units back to ptsUnits
                double distMovedPtScaleFromCADModelUnitsToPtsUnits = 1.0 / ptToCADModelScale;

                //adjust the moved points out of cad model units back to final result coordinates
                for (var iNearestPtsContainer = 0; iNearestPtsContainer < ret.Results.Count(); iNearestPtsContainer++)
                {
                    var nearestPtInfo = ret.Results[iNearestPtsContainer];
                    if (nearestPtInfo.GotPoint)
                    {
                        var movedPtScaled = nearestPtInfo.ProjPoint.GetNVector();
                        movedPtScaled.Scale(distMovedPtScaleFromCADModelUnitsToPtsUnits);//apply scale to out of cad model units back to final result coordinates

                        nearestPtInfo.ProjPoint.Set(movedPtScaled);
                        // The entry is written back because the element fetched from Results is
                        // treated as a copy, so changes to it alone would be lost.
                        ret.Results[iNearestPtsContainer] = nearestPtInfo; //update original copy
                    }
                }

                //scale the face loop points out of cad model units back to final result coordinates.
                foreach (var face in ret.FaceLoopMap.Values)
                {
                    foreach (var loop in face)
                    {
                        foreach (var point in loop)
                        {
                            point.Scale(distMovedPtScaleFromCADModelUnitsToPtsUnits);
                        }
                    }
                }

                //scale the raw intersect data points
                if (ret.PlaneModelIntersectResults != null &&
                    ret.PlaneModelIntersectResults.Curves.HasElements())
                {
                    foreach (var curve in ret.PlaneModelIntersectResults.Curves)
                    {
                        if (curve.Points.HasElements())
                        {
                            foreach (var point in curve.Points)
                            {
                                point.Scale(distMovedPtScaleFromCADModelUnitsToPtsUnits);
                            }
                        }
                        if (curve.ExtractedGeom != null)
                        {
                            curve.ExtractedGeom.Scale(distMovedPtScaleFromCADModelUnitsToPtsUnits);
                        }
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// This is the fcn that should be used for preprocessing and initialization that can be done away from the time critical path
        /// this is a time consuming operation
        /// </summary>
        public void PrepareCADModelsForAnalysis(IEnumerable<CADModel> cadModels, CancellationTokenSource CancelToken)
        {
            foreach (var cadModel in cadModels)
            {
                // Checked before each model, so models already prepared stay prepared when
                // cancellation throws.
                if (CancelToken?.IsCancellationRequested == true)
                {
                    throw new OperationCanceledException();
                }
                var stp = Stopwatch.StartNew();
                cadModel.PrepareForAnalysis(CancelToken, true);
                logger.Trace($"finished analysis prep for CAD model in {stp.Elapsed.TotalMilliseconds} ms \"{cadModel.FileName}\"");
            }
        }

        public CADModel CreateCADModelFromFaces(IEnumerable<CADModelEntity> sourceFaces, out CADAnalysisErrorCode errCode)
        {
            errCode = CADAnalysisErrorCode.None;
            // An empty face list gives zero distinct units, which is reported as invalid arguments.
            var sourceUnits = sourceFaces.Select(sf => sf.Owner.Units).Distinct().ToList();
            if (sourceUnits.Count == 0)
            {
                errCode = CADAnalysisErrorCode.InvalidArgs;
                return null;
            }
            // Faces from models with different units cannot share one unit in the new model, so
            // the call is refused.
            if (sourceUnits.Count > 1)
            {
                errCode = CADAnalysisErrorCode.MixedUnits;
                return null;
            }
            var desiredUnits = sourceUnits[0];

            var entityPointersHpsInterop = new List<IntPtr>();
            var entityPathsHpsInterop = new List<string>();
            foreach (var face in sourceFaces)
            {
                var cadModel = face.Owner.CADModelImpl as HPS.CADModel;
                if (cadModel == null)
                {
                    // Faces whose owner has no HPS implementation are skipped; if every face is
                    // skipped, the count check below reports an error.
                    continue;
                }

                var hpsCADModel = new HPS.Exchange.CADModel(cadModel);
                entityPointersHpsInterop.Add(hpsCADModel?.GetExchangeEntity() ?? IntPtr.Zero);
                entityPathsHpsInterop.Add(face.EntityPath);
            }

            if (entityPointersHpsInterop.Count == 0 || entityPointersHpsInterop.Count != entityPathsHpsInterop.Count)
            {
                errCode = CADAnalysisErrorCode.InvalidArgs;
                return null;
            }

            var fileName = JalriLor.Operations.CreateNewCADModelFromSelectedFaces(entityPointersHpsInterop, entityPathsHpsInterop);
            if (fileName == IntPtr.Zero)
            {
                errCode = CADAnalysisErrorCode.FailedToCreateCADModelFromFaces;
                return null;
            }
            var importOptions = HPS.Exchange.ModelFileImportOptionsKit.GetDefault();
            var createdFromExchange = HPS.Exchange.File.Import(fileName, importOptions);
            // Blocks until the import finishes so the status and model can be read.
            createdFromExchange.Wait();
            if (createdFromExchange.Status() != HPS.IOResult.Success)
            {
                errCode = CADAnalysisErrorCode.FailedToLoadNewCADModel;
                return null;
            }

            var newCADModel = createdFromExchange.GetCADModel();
            // The new model takes the units of the source faces, because the file made by Exchange
            // is read with default import options.
            var newCADModelWrap = new HOOPSCADModel("model created from faces", desiredUnits, newCADModel);
            newCADModelWrap.PrepareForAnalysis(null, true);
            return newCADModelWrap;
        }

        /// <summary>
        /// Turns a CancellationTokenSource into the interop's global cancel flag by running a
        /// background thread for one projection call.
        /// </summary>
        private class PointProjectionCancellationWatcher
        {
            ManualResetEvent m_stopEvent;
            CancellationTokenSource m_cancelToken;
            Thread m_watcherThread;
            static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PointProjectionCancellationWatcher");
            public PointProjectionCancellationWatcher(CancellationTokenSource cancelToken)
            {
                // With no token, no thread or event is made, and Stop does nothing.
                if (cancelToken == null)
                    return;
                m_cancelToken = cancelToken;
                m_stopEvent = new ManualResetEvent(false);

                m_watcherThread = new Thread(Watcher);
                // Background, so a watcher left waiting never keeps the process alive.
                m_watcherThread.IsBackground = true;
                m_watcherThread.Start();
            }

            public void Stop()
            {
                m_stopEvent?.Set();
            }

            private void Watcher()
            {
                // Index 0 is the token handle; a stop signal returns 1 and leaves the flag alone.
                if (WaitHandle.WaitAny(new WaitHandle[] { m_cancelToken.Token.WaitHandle, m_stopEvent }) == 0)
                {
                    JalriLor.Operations.PointProjectionCancelFlag = 1;
                }
            }
        }
    }
}
