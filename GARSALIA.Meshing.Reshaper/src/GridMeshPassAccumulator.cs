/*
 * Collects scanned passes and turns them into either a rough grid mesh or a refined final mesh,
 * and can also mesh a plain point list on its own. Each GridPass is worked on lazily in two
 * stages, stripe filtering and then a mini grid, and its mini grid is transferred into one master
 * grid table. The rough mesh compounds the table's polyhedra and gathers its valid clouds into a
 * point list. The final mesh decimates, compounds and refines the same polyhedra against that
 * cloud. Validity flags cache each result until a new pass, a settings change or a reset clears
 * them, so repeated output requests do not rebuild anything.
 */
using GARSALIA.Geometry;
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using GARSALIA.Logging;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Reshaper.Common;
using ZalviRio;
using ZalviRio.Math;
using ZalviRio.Cloud;
using ZalviRio.Mesh;
using ZalviRio.Scanner;
using ZalviRio.Feature;
using RshDLL;
using GARSALIA.Data.Metrology;

namespace GARSALIA.Meshing.Reshaper
{
    /// <summary>
    /// Meshing front end driven by GridMeshOpts; the Get* methods build output only on demand,
    /// through the master grid table that UpdateMasterGridTableIfNeeded fills.
    /// </summary>
    class GridMeshPassAccumulator : IMeshPassAccumulator
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GridMesh");
        
        public ScanPassAccumulatorOptions MeshOpts { get; set; }
        /// <summary>
        /// Supplies GridSize, Finalize and DetectSharpFeatures; ApplyMeshSettings changes it
        /// through Set rather than replacing the reference.
        /// </summary>
        public MeshCreationGridSettings GridMeshOpts { get; set; }

        /// <summary>
        /// Pairs a polyhedron with the point resolution that StitchCombineMethod passes to
        /// StitchOverlap; that method expects every combiner item to be of this type.
        /// </summary>
        public class PolyPlus
        {
            public IMGPolyhedron poly = null;
            public double stitchResolution = .1;
            public PolyPlus(IMGPolyhedron PolyIn, double StitchResolution)
            {
                poly = PolyIn;
                stitchResolution = StitchResolution;
            }
                      

        }

        /// <summary>
        /// Cache flags: GridMeshValid and FinalMeshValid become true only when GenerateGridMesh or
        /// GenerateFinalMesh succeeds, and GridCloudPtsValid marks GridCloudPts as matching the
        /// current grid table.
        /// </summary>
        bool GridMeshValid = false;
        bool FinalMeshValid = false;
        bool GridCloudPtsValid = false;
        bool GridScoresValid = false;

        private IMGPolyhedron GridPoly { get; set; }
        private IMGPolyhedron FinalPoly { get; set; }
        private List<NPoint> GridCloudPts { get; set; }

        /// <summary>
        /// Concatenation of the master table's valid clouds; GenerateFinalMesh also uses it as the
        /// reference cloud for RemeshRefineDev.
        /// </summary>
        IMGCloud rsGridCloud = new MGCloud();

        /// <summary>
        /// Every accepted pass in the order it was added; UpdateMasterGridTableIfNeeded addresses
        /// passes by their index in this list.
        /// </summary>
        IList<GridPass> GridPasses = new List<GridPass>();
        /// <summary>
        /// Master table that receives all mini grids; when it is replaced, each pass must be
        /// transferred again, which is why ResetGridOutput clears AlreadyInGridManager.
        /// </summary>
        IMIGridTable gridTable;
        /// <summary>
        /// Factory for grid tables, overwritten by each GetNewGridTable call.
        /// </summary>
        MIGridTableStatic gridMeshStatic;

        IList<IMIGridTable> MiniGrids = new List<IMIGridTable>();

        /// <summary>
        /// GridMeshOpts must be assigned before ResetGridOutput, because GetNewGridTable reads
        /// GridSize.
        /// </summary>
        public GridMeshPassAccumulator(MeshCreationGridSettings meshOptsIn)
        {
            GridMeshOpts = meshOptsIn;
            GridCloudPts = new List<NPoint>();
            ResetGridOutput();
        }


        /// <summary>
        /// Discards the master table and the cached rough output but keeps each pass's stripe and
        /// mini-grid work, so the next update only transfers the mini grids again. FinalPoly and
        /// FinalMeshValid are left alone, so callers clear FinalMeshValid themselves.
        /// </summary>
        private void ResetGridOutput()
        {
            foreach (GridPass pass in GridPasses)
            {
                pass.AlreadyInGridManager = false;
            }
            gridTable = GetNewGridTable();
            GridScoresValid = false;
            GridMeshValid = false;
            GridCloudPtsValid = false;
            GridPoly = null;
            MiniGrids = new List<IMIGridTable>();
            GridCloudPts = new List<NPoint>();
        }

        /// <summary>
        /// Builds an empty table from the grid size. For example, GridSize 0.2 gives smoothing 0.3
        /// and hole size 1.0, with the fixed hole diameter 8.0 and 5 iterations.
        /// </summary>
        private IMIGridTable GetNewGridTable()
        {
            gridMeshStatic = new MIGridTableStatic();
            MGridOptionFlags tableFlags = (MGridOptionFlags)4062;
            double gridSize = GridMeshOpts.GridSize;
            double smoothing = gridSize * 1.5;
            int iterations = 5;
            double maxHoleDia = 8.0;
            int doSmooth = 1;
            IMGridOptions primaryOptions = new MGridOptions();
            primaryOptions.SetOptionFlags(tableFlags);
            primaryOptions.SetPrimaryOptions(smoothing, maxHoleDia, iterations, doSmooth);
            primaryOptions.SetHoleSize(gridSize * 5.0);
            return gridMeshStatic.Create(gridSize, primaryOptions);
        }

        /// <summary>
        /// The GridPass is built before the cancellation check, so cancellation throws rather than
        /// returning false. A pass without cloud input is dropped and the method returns false. An
        /// accepted pass invalidates the rough mesh, the final mesh and the cloud but keeps the
        /// master table, so only the new pass has to be processed later.
        /// </summary>
        public bool AddPassToAccumulator(NScannedPointCloud cloud, CancellationTokenSource cancelToken)
        {
            Stopwatch watch = Stopwatch.StartNew();
            GridPass newPass = new GridPass(cloud, GridMeshOpts, cancelToken);
            if (cancelToken != null)
            {
                cancelToken.Token.ThrowIfCancellationRequested();
            }
            if (newPass.HasCloudInput == false) { return false; }
            GridPasses.Add(newPass);
            newPass.AlreadyInAccumulator = false;
            GridMeshValid = false;
            FinalMeshValid = false;
            GridCloudPtsValid = false;
            logger.Trace($"(RSH)    - Added Pass - Duration {watch.Elapsed}   Total Passes = {GridPasses.Count}  GridSize = {GridMeshOpts.GridSize}");
            return true;
        }

        /// <summary>
        /// Moves the cached rough mesh, final mesh and grid cloud in place, without marking them invalid.
        /// Returns true when there is nothing to move, and false only when the transform throws.
        /// </summary>
        public bool TransformMeshAccumulator(NScalingTransform delta)
        {
            try
            {
                bool DoGrid = true;
                bool DoCloud = true;
                // Only a live polyhedron with at least one triangle is moved.
                if (GridPoly != null && GridPoly.IsDisposed == false && GridPoly.GetTriangleNumber() >= 1)
                {
                }
                else DoGrid = false;

                if (GridCloudPts == null || GridCloudPts?.Count < 1) DoCloud = false;
                bool DoFinal = FinalPoly != null && FinalPoly.IsDisposed == false && FinalPoly.GetTriangleNumber() >= 1;

                // With nothing cached there is nothing to move, which counts as success.
                if (!(DoGrid | DoCloud | DoFinal)) { return true; }

                // Converts delta into the library's 3x4 matrix by copying the 3x3 rotation row by
                // row and setting the translation vector.
                IMMatrix3x4 transform = new MMatrix3x4();
                NVector tr = delta.GetTranslation();
                double[,] rot = delta.GetMatrix();
                ZalviRio.Math.MMatrix3x3 rmat = new ZalviRio.Math.MMatrix3x3();
                rmat.InitVal(rot[0, 0], rot[0, 1], rot[0, 2], rot[1, 0], rot[1, 1], rot[1, 2], rot[2, 0], rot[2, 1], rot[2, 2]);
                transform.SetTranslationVector(new MGVectorT<double>(tr.x, tr.y, tr.z));
                transform.SetRotationMatrix(rmat);

                if (DoGrid)
                {
                    GridPoly.Transform(transform);
                }
                if (DoFinal)
                {
                    FinalPoly.Transform(transform);
                }
                if (DoCloud)
                {
                    // Replaces the cached list with the transformed points returned by the helper.
                    GridCloudPts = Data.Metrology.CloudDataHelper.TransformPoints(GridCloudPts, delta);
                }
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: TransformMeshAccumulator: {ex}");
                return false;
            }
            return true;
        }
       
        /// <summary>
        /// Simplifies the polyhedron in place: OptimStruct(0), then ReduceDeviation with tolerance
        /// cast to float and maxEdgeLength, then OptimStruct(1). It returns false for null or on an
        /// exception, and a cancellation requested before it starts throws. The callers shown here
        /// ignore the result.
        /// </summary>
        private bool DecimatePoly(IMGPolyhedron poly, double tolerance, double maxEdgeLength, CancellationTokenSource cancelToken)
        {
            if (cancelToken != null)
            {
                cancelToken.Token.ThrowIfCancellationRequested();
            }
            if (poly == null) { return false; }
            try
            {
                if(poly!=null)  poly.OptimStruct(0);
                RSProgressCancelHandler DecProg = new RSProgressCancelHandler(cancelToken, "Decimate", 10, true);
                if(poly!=null)   poly.ReduceDeviation((float)tolerance, 2, null, null, DecProg.GetThermometer(), null, null, maxEdgeLength);

                if(poly!=null)  poly.OptimStruct(1);
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT:(RSH)  DecimatePoly  - EXCEPTION  -  {ex}");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Brings every pass not yet in the master table up to date in three stages. Stripe
        /// filtering and mini-grid creation run in parallel, and a sequential step collects the
        /// results. A filtering failure clears HasCloudInput, so that pass is never tried again. A
        /// mini-grid failure clears HasFilteredStripes, so the next call filters the pass again.
        /// Cancellation inside the loops only skips work and surfaces through the throw that
        /// follows them. The method returns true whenever it does not throw.
        /// </summary>
        private bool UpdateMasterGridTableIfNeeded(CancellationTokenSource cancelToken)
        {
            logger.Trace($"(GridMesh) UpdateMasterGridTableIfNeeded - begin ");
            ParallelOptions po = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
            List<int> PassesToAdd = new List<int>();
            for (int i = 0; i < GridPasses.Count; i++)
            {
                if (GridPasses[i].AlreadyInGridManager == false)
                {
                    PassesToAdd.Add(i);
                    logger.Trace($"(GridMesh) UpdateMasterGridTableIfNeeded - Grids to Add Adding {PassesToAdd.Count} passes, Total Passes = {GridPasses.Count} ");
                }
            }
            // Each index in the list is distinct, so each GridPass is changed by only one worker.
            Parallel.ForEach(PassesToAdd, po, (index) =>
            {
                if (cancelToken != null && cancelToken.IsCancellationRequested)
                {
                    return;
                }
                if (GridPasses[index].HasCloudInput && !GridPasses[index].HasFilteredStripes)
                {
                    if (GridPasses[index].GenerateStripeFilterArray(cancelToken))
                    {
                        GridPasses[index].HasFilteredStripes = true;
                        logger.Trace($"(GridMesh) UpdateMasterGridTableIfNeeded - FilteredStripe for {index} ");
                    }
                    else
                    {
                        GridPasses[index].HasCloudInput = false;
                    }
                }
            });

            // Depends on the first loop having finished, because it needs the HasFilteredStripes
            // results.
            Parallel.ForEach(PassesToAdd, po, (index) =>
            {
                if (cancelToken != null && cancelToken.IsCancellationRequested)
                {
                    return;
                }
                if (GridPasses[index].HasFilteredStripes && !GridPasses[index].HasMiniGrid)
                {
                    if (GridPasses[index].GenerateMiniGrid(cancelToken))
                    {
                        GridPasses[index].HasMiniGrid = true;
                        logger.Trace($"(GridMesh) UpdateMasterGridTableIfNeeded - MiniGrids for Pass{index} {GridPasses[index].MiniGridManager.GetNumberOfGrids()} grids");
                    }
                    else
                    {
                        GridPasses[index].HasFilteredStripes = false;
                    }
                }
            });

            List<IMIGridTable> newMiniGrids = new List<IMIGridTable>();
            cancelToken?.Token.ThrowIfCancellationRequested();

            // Runs sequentially, so AlreadyInGridManager is set only for passes whose mini grid is
            // actually handed over.
            foreach (int index in PassesToAdd)
            {
                if (!GridPasses[index].AlreadyInGridManager && GridPasses[index].HasMiniGrid)
                {
                    newMiniGrids.Add(GridPasses[index].MiniGridManager);
                    GridPasses[index].AlreadyInGridManager = true;
                    logger.Trace($"(GridMesh) - newMiniGrid added = {newMiniGrids.Count} ");
                }
            }
            logger.Trace($"(GridMesh) - newMiniGrids Count = {newMiniGrids.Count} ");

            // This fresh table is replaced when any mini grids exist, and with none the master
            // table is left untouched.
            IMIGridTable newMiniGridMerged = GetNewGridTable();
            if (newMiniGrids.Count > 1)
            {
                logger.Trace($"(GridMesh) - TRANSFERRING newMiniGrids");
                // Orders mini grids by grid count, smallest first, and merges them pairwise on the
                // worker threads before one transfer into the master table. For example, counts 9,
                // 2 and 5 enter the combiner as 2, 5, 9.
                newMiniGridMerged = new ThreadedCombiner(newMiniGrids.OrderBy(x => x.GetNumberOfGrids()), TransferCombineMethod, cancelToken)
                    .Combine(GarsaliaParallelProcessing.GetNumComputationThreads()) as IMIGridTable;
                gridTable.Transfer(newMiniGridMerged);
            }
            else if (newMiniGrids.Count == 1)
            {
                logger.Trace($"(GridMesh) - TRANSFERRING SINGLETON newMiniGrid");
                newMiniGridMerged = newMiniGrids[0];
                gridTable.Transfer(newMiniGridMerged);
            }
            return true;
        }
        /// <summary>
        /// Worker loop for ThreadedCombiner. It takes up to two tables, transfers the second into
        /// the first and pushes the merged table back. It stops on cancellation or when no batch is
        /// returned.
        /// </summary>
        static void TransferCombineMethod(Object state)
        {
            ThreadedCombiner Combiner = state as ThreadedCombiner;
            while (true)
            {
                if (Combiner.IsCancelRequested()) return;
                List<object> inList = Combiner.TakeBatch(2);
                if (inList == null) return;
                if (inList.Count < 1) return;
                else if (inList.Count == 1)
                {
                    Combiner.PushResult(inList[0]);
                }
                IMIGridTable Output = inList[0] as IMIGridTable;
                IMIGridTable Input = inList[1] as IMIGridTable;
                Output.Transfer(Input);
                Combiner.PushResult(Output);
            }
        }

        /// <summary>
        /// Rebuilds the rough mesh from scratch: update the master table, fetch its polyhedra with
        /// triangle scores, drop the empty ones, rebuild the cloud, and compound the polyhedra into
        /// GridPoly. On failure GridMeshValid stays false, so the next request tries again.
        /// </summary>
        private bool GenerateGridMesh(CancellationTokenSource cancelToken)
        {
            Stopwatch watch = Stopwatch.StartNew();
            logger.Info("(GridMesh)- Generate Rough Mesh Started");
            GridPoly = new MGPolyhedron();
            GridCloudPts = new List<NPoint>();
            GridCloudPtsValid = false;
            UpdateMasterGridTableIfNeeded(cancelToken);
            if (cancelToken != null)
            {
                cancelToken.Token.ThrowIfCancellationRequested();
            }
            IList<IMGPolyhedron> gridOutPolys = new List<IMGPolyhedron>();
            GridScoresValid = false;
            bool SaveTriangleScores = true;
            gridTable?.GetAllPolys(gridOutPolys, false, SaveTriangleScores, null);
            logger.Trace($"(GridMesh) - Grid OutPolys Original {gridOutPolys.Count}");
            // Stepping i back after RemoveAt keeps the element that slid into slot i from being
            // skipped.
            for(int i = 0; i < gridOutPolys.Count; i++)
            {
                if(gridOutPolys[i].GetTriangleNumber() < 1 || gridOutPolys[i].IsDisposed == true)
                {
                    gridOutPolys.RemoveAt(i);
                    i--; 
                }
            }
            logger.Trace($"(GridMesh) - Grid OutPolys Cleaned {gridOutPolys.Count}");

            // Rebuilt here and marked valid, so GenerateFinalMesh can reuse the list unless a new
            // pass clears the flag.
            rsGridCloud = new MGCloud();
            List<IMGCloud> allCloudValids = new List<IMGCloud>();
            gridTable.GetAllValidClouds(allCloudValids);
            foreach (IMGCloud cl in allCloudValids)
            {
                rsGridCloud.Append(cl);
            }
            GridCloudPts = Operations.ConvertGCloudToNPointList(rsGridCloud);
            GridCloudPtsValid = true;

            // Replaces the polyhedron created at the start of the method, and the merged result is
            // what GetGridMesh converts.
            GridPoly = new MGPolyhedron();
            RSProgressCancelHandler MergeProg = new RSProgressCancelHandler(cancelToken, "Merging Grids", 10, true);
            MergeProg.ResetProgress();
            GridPoly.AddCompound(gridOutPolys, 0, MergeProg.GetThermometer());

            if (GridPoly == null || GridPoly?.IsDisposed == true || GridPoly?.GetTriangleNumber() < 1)
            {
                return false;
            }
           
            GridMeshValid = true;
            logger.Trace($"(GridMesh) - Rough Mesh Complete - Duration {watch.Elapsed}");
            return true;
        }

        /// <summary>
        /// Worker loop that stitches pairs of PolyPlus items using the first item's resolution. A
        /// StitchOverlap result above 1, or any exception (mapped to 2), falls back to adding the
        /// second polyhedron as a separate compound. The merged item is pushed back until the
        /// combiner has no more batches.
        /// </summary>
        static void StitchCombineMethod(Object state)
        {
            ThreadedCombiner Combiner = state as ThreadedCombiner;
            while (true)
            {
                if (Combiner.IsCancelRequested()) return;

                List<object> inList = Combiner.TakeBatch(2);
                if (inList == null) return;
                if (inList.Count < 1) return;
                else if (inList.Count == 1)
                {
                    Combiner.PushResult(inList[0]);
                }

                PolyPlus Output = inList[0] as PolyPlus;
                PolyPlus Input = inList[1] as PolyPlus;

                float ptres = (float)Output.stitchResolution;
                short result = 0;
                try
                {
                    result = Output.poly.StitchOverlap(Input.poly, ptres, 3);
                }
                catch(Exception ex)
                {
                    logger.Error($"CAUGHT: Stitching bug: {ex}");
                    result = 2;
                }
                

                if (result > 1)
                {
                    Output.poly.AddCompound(Input.poly, 1);
                }
                Combiner.PushResult(Output);
            }
        }
        /// <summary>
        /// Produces the refined mesh. Parameters scale with the grid size: for GridSize 0.5,
        /// ReduceDev is 0.05, DevisionFilter 0.01, MaxEdgeDev 0.5, MaxEdgeLength 5.0 and MaxDevDev
        /// 2.0. Each grid polyhedron is decimated, the results are compounded, the whole is
        /// decimated again, and then it is refined against rsGridCloud. GridMeshValid is not
        /// changed here.
        /// </summary>
        private bool GenerateFinalMesh(CancellationTokenSource cancelToken)
        {
            Stopwatch watch = Stopwatch.StartNew();
            logger.Info("(GridMesh)- Generate Final Mesh Started");
            UpdateMasterGridTableIfNeeded(cancelToken);
            cancelToken?.Token.ThrowIfCancellationRequested();
            IList<IMGPolyhedron> gridOutPolys = new List<IMGPolyhedron>();
            GridScoresValid = false;
            bool SaveTriangleScores = true;
            gridTable?.GetAllPolys(gridOutPolys, false, SaveTriangleScores, null);
            double gridmeshGridSize = GridMeshOpts.GridSize;
            float ParamReduceDev = (float)(gridmeshGridSize/10);
            float MaxDevDev = (float)(gridmeshGridSize * 4);
            float ParamDevisionFilter = (float)(gridmeshGridSize/50);
            float MaxEdgeDev = (float)gridmeshGridSize;
            double MaxEdgeLength = gridmeshGridSize * 10;
            bool stitch = true;
            bool SParamUseMaxDevDev = false;
            bool preDecimate = true;

            logger.Trace($"(GridMesh) - Final OutPolys Original {gridOutPolys.Count}");
            for (int i = 0; i < gridOutPolys.Count; i++)
            {
                if (gridOutPolys[i].GetTriangleNumber() < 1 || gridOutPolys[i].IsDisposed == true)
                {
                    gridOutPolys.RemoveAt(i);
                    i--;
                }
            }
            logger.Trace($"(GridMesh) - Final OutPolys Cleaned {gridOutPolys.Count}");

            // Reuses the cloud built by GenerateGridMesh when it is still valid, and otherwise
            // rebuilds it in the same way.
            if (!GridCloudPtsValid)
            {
                rsGridCloud = new MGCloud();
                List<IMGCloud> allCloudValids = new List<IMGCloud>();
                gridTable.GetAllValidClouds(allCloudValids);
                foreach (IMGCloud cl in allCloudValids)
                {
                    rsGridCloud.Append(cl);
                }
                GridCloudPts = Operations.ConvertGCloudToNPointList(rsGridCloud);
                GridCloudPtsValid = true;
            }

            // stitch is set true above, so every grid polyhedron is decimated in place before
            // compounding.
            if (stitch)
            {
                ParallelOptions po = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
                // The lambda parameter named index is the polyhedron itself, not a position.
                Parallel.ForEach(gridOutPolys, po, (index) =>
                {
                    if (cancelToken != null && cancelToken.IsCancellationRequested)
                    {
                        return;
                    }
                    DecimatePoly(index, ParamReduceDev, MaxEdgeLength, cancelToken);
                });
            }

            // The flag stays false until the end, so any early return or exception leaves the
            // final mesh to be rebuilt on the next request.
            FinalPoly = new MGPolyhedron();
            FinalMeshValid = false; 
            if (gridOutPolys.Count > 0)
            {
                // SParamUseMaxDevDev is set false above, so the plain AddCompound path is the one
                // taken.
                if (SParamUseMaxDevDev==false)
                {
                    RSProgressCancelHandler CompoundProg = new RSProgressCancelHandler(cancelToken, "Stitching", 10, true);
                    CompoundProg.ResetProgress();
                    FinalPoly.AddCompound(gridOutPolys, 0, CompoundProg.GetThermometer());
                }
                else // ADV STITCH 
                { logger.Trace($"(GridMesh) - STITCHING");
                    List<PolyPlus> PolysToStitch = new List<PolyPlus>();
                    foreach(IMGPolyhedron poly in gridOutPolys)
                    {
                        PolyPlus polyToStitch = new PolyPlus(poly, MaxDevDev);
                        PolysToStitch.Add(polyToStitch);
                    }
                    PolyPlus StitchedResult = new ThreadedCombiner(PolysToStitch, StitchCombineMethod, cancelToken)
                        .Combine(GarsaliaParallelProcessing.GetNumComputationThreads()) as PolyPlus;
                    FinalPoly = StitchedResult.poly;
                }
                cancelToken?.Token.ThrowIfCancellationRequested();
            }
            // An empty compound means no final mesh; the function returns before decimation or
            // refinement.
            if (FinalPoly == null || FinalPoly?.IsDisposed == true || FinalPoly?.GetTriangleNumber() < 1)
            {
                return false;
            }
            if (preDecimate)
            {
                logger.Trace($"(GridMesh) -Second tier Reduce Deviations Begin  ");
                DecimatePoly(FinalPoly, ParamReduceDev, MaxEdgeLength, cancelToken);
                logger.Trace($"(GridMesh) -Second Tier Reduce Deviations End  ");
            }
            logger.Trace($"(GridMesh) -Refine Mesh Begin  ");

            RSProgressCancelHandler Refine = new RSProgressCancelHandler(cancelToken, "Refine", 10, true);
            Refine.ResetProgress();
            // Refines with the gathered grid cloud as reference and the grid size as maximum edge
            // deviation; a null result keeps the unrefined polyhedron.
            IMGPolyhedron refinedFinalPoly = FinalPoly.RemeshRefineDev(ParamDevisionFilter,ParamDevisionFilter,5000000,2,1, rsGridCloud, Refine.GetThermometer(), MaxEdgeDev, -1);
            if (refinedFinalPoly != null)
            {
                FinalPoly = refinedFinalPoly;
            }

            FinalMeshValid = true;
            logger.Trace($"(GridMesh) - Final Mesh Complete - Duration {watch.Elapsed}");
            return true;
        }
        /// <summary>
        /// Builds the rough mesh if needed, which also fills GridCloudPts, and then copies the
        /// points into pts. A null pts, or the cached list itself, skips the copy and still returns
        /// true. Exceptions, including cancellation, are logged and reported as false.
        /// </summary>
        public bool GetGridCloud(List<NPoint> pts, CancellationTokenSource cancelToken)
        {
            try
            {
                if (GridMeshValid == false)
                {
                    if (GenerateGridMesh(cancelToken) == false)
                    {
                        return false;
                    }
                }
                if (GridCloudPts == null || GridCloudPts?.Count() < 1)
                {
                    return false;
                }
                if (pts != null && !ReferenceEquals(pts, GridCloudPts))
                {
                    pts.Clear();
                    pts.AddRange(GridCloudPts);
                }
            }
            catch(Exception ex)
            {
                logger.Error($"CAUGHT: GetGridCloud: {ex}");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses the cached rough mesh or builds it, then converts it with sharp-feature detection
        /// taken from the settings. Errors and cancellation come back as false.
        /// </summary>
        private bool GetGridMesh(NValueMesh mesh, CancellationTokenSource cancelToken)
        {
            try
            {
                if (GridMeshValid == false)
                {
                    if (GenerateGridMesh(cancelToken) == false)
                    {
                        return false;
                    }
                }
                if (GridPoly == null || GridPoly?.IsDisposed == true || GridPoly?.GetTriangleNumber() < 1)
                {
                    return false;
                }
                return Operations.ConvertPolyToNMesh(GridPoly, ref mesh, GridMeshOpts.DetectSharpFeatures);
            }
            catch(Exception ex)
            {
                logger.Error($"CAUGHT: GetGridMesh: {ex}");
                return false;
            }
        }
        /// <summary>
        /// Same flow as GetGridMesh, but for the final mesh and its own validity flag.
        /// </summary>
        private bool GetFinalMesh(NValueMesh mesh, CancellationTokenSource cancelToken)
        {
            try
            {
                if (FinalMeshValid == false)
                {
                    if (GenerateFinalMesh(cancelToken) == false)
                    {
                        return false;
                    }
                }
                if (FinalPoly == null || FinalPoly?.IsDisposed == true || FinalPoly?.GetTriangleNumber() < 1)
                {
                    return false;
                }
                return Operations.ConvertPolyToNMesh(FinalPoly, ref mesh, GridMeshOpts.DetectSharpFeatures);
            }
            catch(Exception ex)
            {
                logger.Error($"CAUGHT: GetFinalMesh: {ex}");
                return false;
            }
        }
        
        /// <summary>
        /// Finalize alone picks which cached mesh is produced; each path keeps its own cache.
        /// </summary>
        public bool GetOutputMesh(NValueMesh mesh, CancellationTokenSource cancelToken)
        {
            if (GridMeshOpts.Finalize) { return GetFinalMesh(mesh, cancelToken); }
            else { return GetGridMesh(mesh, cancelToken); }
        }
        /// <summary>
        /// How much cached work survives depends on how the new settings compare with the current
        /// ones. needsStripeFiltering discards stripes and mini grids, needsMiniGrids keeps the stripes but rebuilds the
        /// mini grids, and any other outcome only stores the settings and keeps all output.
        /// </summary>
        public void ApplyMeshSettings(MeshCreationGridSettings newSettings)
        {
            MeshCreationGridSettings.CompareOutcomes outcome = GridMeshOpts.SettingsCompare(newSettings);
            switch (outcome)
            {
                case MeshCreationGridSettings.CompareOutcomes.needsStripeFiltering:
                    // Set first, so ResetGridOutput creates the new table with the new grid size.
                    GridMeshOpts.Set(newSettings);
                    // Clears the master table and the rough output, keeping the passes.
                    ResetGridOutput();
                    GridMeshValid = false;
                    FinalMeshValid = false;
                    foreach (GridPass pass in GridPasses)
                    {
                        // With both flags cleared, the next update repeats filtering and mini
                        // grids for every pass that still has cloud input.
                        pass.HasFilteredStripes = false;
                        pass.HasMiniGrid = false;
                    }
                    return;
                case MeshCreationGridSettings.CompareOutcomes.needsMiniGrids:
                    GridMeshOpts.Set(newSettings);
                    ResetGridOutput();
                    GridMeshValid = false;
                    FinalMeshValid = false;
                    foreach (GridPass pass in GridPasses)
                    {
                        // Stripes are kept, so only the second stage of the update runs again.
                        pass.HasMiniGrid = false;
                    }
                    return;
                case MeshCreationGridSettings.CompareOutcomes.needsFinalize:
                    GridMeshOpts.Set(newSettings);
                    return;
                default:
                    GridMeshOpts.Set(newSettings);
                    return;
            }
        }
        /// <summary>
        /// Meshes an arbitrary point list directly, without the passes, the grid table or any
        /// cached field. Parameters scale with MaxTriangleSize: for 2.0, ReduceDev is 0.2,
        /// tolerance 0.04, refine edge deviation 2.0 and decimation edge length 20. Fewer than 20
        /// points fails with Insufficient_Data. A thrown or empty Direct3DMesh result fails with
        /// Mesh_algorithm_failed. With Finalize, the mesh is decimated and then refined against the
        /// input cloud.
        /// </summary>
        public bool CreateGeneralMesh(List<NPoint> PointsIn,double MaxTriangleSize,double SmallestHoleDia, bool Finalize, ref  NValueMesh MeshOutput, ref string ReasonForFailure, CancellationTokenSource cancelToken)
        {
            float ParamMaxEdgeDeviation = (float)MaxTriangleSize;
            float ParamReduceDev = ParamMaxEdgeDeviation / 10;
            float ParamTolerance = ParamMaxEdgeDeviation / 50;
            float ParamStitchResolution = ParamMaxEdgeDeviation;
            IMGPolyhedron poly = new MGPolyhedron();
            IMGCloud refIn = new MGCloud();
            refIn = Operations.ConvertNPointListToGCloud(PointsIn);
            if (refIn.GetNumber() < 20)
            {
                ReasonForFailure = Strings.GetKey(() => Strings.Insufficient_Data);
                return false;
            }
            poly = null;
            MGPolyhedronStatic poom = new MGPolyhedronStatic();
            try
            {
                RSProgressCancelHandler MeshProg = new RSProgressCancelHandler(cancelToken, "Direct3DMesh", 10, true);
                MeshProg.ResetProgress();
                // Meshes the cloud with the maximum triangle size and the smallest hole diameter,
                // reporting progress through the handler.
                poly = poom.Direct3DMesh(refIn, 0, 0, ParamMaxEdgeDeviation, 0, (float)SmallestHoleDia, MeshProg.GetThermometer());
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: Direct3DMesh: {ex}");
                ReasonForFailure = Strings.GetKey(() => Strings.Mesh_algorithm_failed);
                return false;
            }
            if (poly == null || (poly != null && poly.IsDisposed) || (poly != null && poly.GetTriangleNumber() < 1))
            {
                ReasonForFailure = Strings.GetKey(() => Strings.Mesh_algorithm_failed);
                return false;
            }
            if (Finalize)
            {
                logger.Trace($"(GenMesh) - Reduce Deviations Begin  ");
                // Decimation runs before refinement, and its own failure is only logged inside
                // DecimatePoly.
                DecimatePoly(poly, ParamReduceDev, ParamMaxEdgeDeviation * 10, cancelToken);
                logger.Trace($"(GenMesh) -Refine Mesh Begin  ");
                try
                {
                    RSProgressCancelHandler RefineProg = new RSProgressCancelHandler(cancelToken, "refine", 10, true);
                    RefineProg.ResetProgress();

                    // A null result keeps the decimated mesh instead of failing.
                    IMGPolyhedron refinedPoly = poly.RemeshRefineDev(ParamTolerance, ParamTolerance, 5000000, 2, 1, refIn, RefineProg.GetThermometer(), ParamStitchResolution, -1);
                    if (refinedPoly != null)
                    {
                        poly = refinedPoly;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error($"CAUGHT: Direct3DMesh: {ex}");
                    ReasonForFailure = Strings.GetKey(() => Strings.Mesh_algorithm_failed);
                    return false;
                }
            }
            // A fresh mesh is assigned before conversion, so the caller never gets back the object
            // it passed in; the conversion skips sharp-feature detection.
            MeshOutput = new NValueMesh();
            if (!Operations.ConvertPolyToNMesh(poly, ref MeshOutput, false))
            {
                ReasonForFailure = Strings.GetKey(() => Strings.Mesh_algorithm_failed);
                return false;
            }
            return true;
        }
    }
}
