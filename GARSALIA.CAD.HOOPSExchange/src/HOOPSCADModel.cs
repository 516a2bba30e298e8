/*
 * Adapts a HOOPS Exchange/HPS CAD model to the CADModel base by finding the native model-file
 * pointer and handing each query or edit to JalriLor.Operations. Almost every operation first gets
 * that pointer from CADModelImpl and returns null, false, 0 or nothing when it is zero. Lengths
 * and points go into the native calls in CAD units and come back scaled into the caller's
 * UnitsProfile. Face edits run in a fixed order: flush caches, edit, reload the HPS model, then
 * regenerate caches. PrepareForAnalysis uses the same flush and cache steps. Binary serialization
 * carries the native model as a byte buffer, which is rebuilt through an HPS import on
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using HPS;
using HPS.Exchange;
using GARSALIA.Core;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GeometryBase = GARSALIA.Geometry.GeometryBase;
using Circle = GARSALIA.Geometry.Circle;
using Cone = GARSALIA.Geometry.Cone;
using Cylinder = GARSALIA.Geometry.Cylinder;
using Slot = GARSALIA.Geometry.Slot;
using Line = GARSALIA.Geometry.Line;
using Sphere = GARSALIA.Geometry.Sphere;
using Plane = GARSALIA.Geometry.Plane;

namespace GARSALIA.CAD.HOOPSExchange
{
    /// <summary>
    /// Marked serializable so formatters can store it; the native model itself travels only as
    /// bytes in _serBuf, which the serialization callbacks below fill and clear.
    /// </summary>
    [Serializable()]
    class HOOPSCADModel : CADModel
    {
        /// <summary>
        /// These loggers are static, so all instances share them and they are not part of the
        /// serialized state.
        /// </summary>
        static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("HOOPSCADModel");
        static readonly GARSALIA.Logging.ILogIt logGeomExtract = GARSALIA.Logging.LogItFactory.Instance.GetLogger("GeomExtract");
        static readonly GARSALIA.Logging.ILogIt logGDTExtract = GARSALIA.Logging.LogItFactory.Instance.GetLogger("GDTExtract");

        /// <summary>
        /// Non-null only from OnSerializing until OnSerialized, or from deserialization until
        /// OnDeserialized rebuilds the model from it.
        /// </summary>
        byte[] _serBuf;


        #region constructors

        public HOOPSCADModel() : base() { }

        public HOOPSCADModel(string fileName, CADModelUnits units, HPS.CADModel cadModel)
        : base(fileName, units, cadModel)
        {
        }

        #endregion


        /// <summary>
        /// get a pointer to the hoops exchange model entity, since functions like extract require it.
        /// also retain the HPS.Exchange.CADModel if someone needs one (caller must keep a refererence so it doesn't get freed!)
        /// </summary>
        /// <param name="ownerModel"></param>
        /// <returns></returns>
        IntPtr GetModelFilePointer(out HPS.Exchange.CADModel ownerModel)
        {

            // Outputs start as null and zero, so every early return leaves the caller with no
            // wrapper and a zero pointer.
            ownerModel = null;
            IntPtr pModelFile = IntPtr.Zero;
            // If CADModelImpl holds anything other than an HPS.CADModel, or nothing, the result is
            // IntPtr.Zero, which every caller treats as "no model".
            HPS.CADModel hoopsModel = this.CADModelImpl as HPS.CADModel;
            if (hoopsModel == null)
            {
                return pModelFile;
            }

            // The Exchange wrapper is built around the HPS model to reach its exchange entity; it
            // is handed out so the edit methods can call Reload on it afterwards.
            ownerModel = new HPS.Exchange.CADModel(hoopsModel);
            pModelFile = ownerModel?.GetExchangeEntity() ?? IntPtr.Zero;

            return pModelFile;

        }

        /// <summary>
        /// Overload for callers that need only the pointer and never reload the model; the Exchange
        /// wrapper is discarded.
        /// </summary>
        IntPtr GetModelFilePointer()
        {
            return GetModelFilePointer(out HPS.Exchange.CADModel junkModel);
        }

        public override void EnumerateCADPaths(out List<string> pathsInOrder, out Dictionary<string, int> pathTypes)
        {
            // Both outputs stay null when there is no model; otherwise JalriLor.Operations fills
            // them by ref.
            pathsInOrder = null;
            pathTypes = null;

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return;
            }

            JalriLor.Operations.EnumerateCADPaths(pModelFile, ref pathsInOrder, ref pathTypes);

        }

        public override void DumpModelTree(out List<string> results)
        {
            // Stays null when there is no model to dump.
            results = null;

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return;
            }

            JalriLor.Operations.DumpModelTree(pModelFile, ref results);

        }


        /// <summary>
        /// create a mesh from the cad tessellation. user can customize tessellation parameters.
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public override NMesh CreateMeshFromCADTessellation(UnitsProfile unitsProfile, CADTessellationParams tessParams, bool forceReTessellationToMatchParams, IntPtr specificBrep, out NTransform specificBrepTransform, CancellationTokenSource cancelToken = null)
        {
            // Set before the guard so the out value is defined on every path; it is filled by ref
            // only when the native tessellation runs.
            specificBrepTransform = null;
            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return null;
            }

            // Unit conversion is applied to a new params object built from tessParams, not to
            // tessParams itself.
            CADTessellationParams cadTP = new CADTessellationParams(tessParams);

            //angle and length params are passed in terms of CAD units, so convert them from input units profile
            cadTP.AngleToleranceDeg = UnitOfAngle.Convert(cadTP.AngleToleranceDeg, unitsProfile.AngleUnits, UnitOfAngle.UnitType.Degree);
            // Only the length is scaled; for example, a max edge length of 4 with a profile-to-CAD
            // scale of 0.5 becomes 2 in CAD units.
            cadTP.MaxTriangleEdgeLength *= this.GetScaleFromUnitsProfileToCAD(unitsProfile);

            NMesh mesh = JalriLor.Operations.CreateMeshFromCADTessellation(pModelFile, cadTP, forceReTessellationToMatchParams, specificBrep, ref specificBrepTransform, cancelToken);
            // A null native mesh is returned as null, with no scaling.
            if (mesh == null)
            {
                return null;
            }

            //convert verts from cad units to our profile units
            double scaleToProfile = this.GetScaleFromCADToUnitsProfile(unitsProfile);
            // Vertices are scaled in place, with a cancellation check before each one; a cancel
            // throws OperationCanceledException, so the partly scaled mesh is never returned.
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                cancelToken?.Token.ThrowIfCancellationRequested();
                mesh.Vertices[i] *= scaleToProfile;
            }

            return mesh;
        }




        public override CADEdgePoint ExtractClosestEdgePointFromCADFaceSelection(UnitsProfile unitsProfile, NVector pointOnCADFace, string faceEntityPath)
        {

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return null;
            }

            // Both factors are taken up front: one sends the picked point into CAD units, and the
            // other brings the result back into profile units.
            double scaleToCAD = this.GetScaleFromUnitsProfileToCAD(unitsProfile);
            double scaleFromCAD = this.GetScaleFromCADToUnitsProfile(unitsProfile);

            NVector pointOnCADModelConv = null;
            // A null point is passed on as null; otherwise a new NVector built from the input is
            // scaled, not the input itself.
            if (pointOnCADFace != null)
            {
                pointOnCADModelConv = new NVector(pointOnCADFace);
                pointOnCADModelConv.Scale(scaleToCAD);
            }

            CADEdgePoint edgePoint = JalriLor.Operations.ExtractClosestEdgePointFromCADFaceSelection(this, pModelFile, pointOnCADModelConv, faceEntityPath);

            // Only the edge point is converted back; a null result, or one with a null EdgePoint,
            // is returned as it is.
            if (edgePoint?.EdgePoint != null)
            {
                edgePoint.EdgePoint.Scale(scaleFromCAD);
            }

            return edgePoint;
        }

        public override Tuple<NVector, NUnitVector> GetExactPointAndNormalOnCADFeatureFromApproximation(UnitsProfile unitsProfile, NVector approximatePoint, string entityPath)
        {
            // Stays null unless the native search returns a point.
            Tuple<NVector, NUnitVector> result = null;

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return result; ;
            }


            double scaleToCAD = this.GetScaleFromUnitsProfileToCAD(unitsProfile);
            double scaleFromCAD = this.GetScaleFromCADToUnitsProfile(unitsProfile);

            NVector approxConv = null;
            if (approximatePoint != null)
            {
                approxConv = new NVector(approximatePoint);
                approxConv.Scale(scaleToCAD);
            }
            // Without a point there is nothing to project onto the feature, so no native call is
            // made.
            if (approxConv == null)
            {
                return result;
            }


            Tuple<NVector, NUnitVector> resultInCADUnits = JalriLor.Operations.GetExactPointAndNormalOnCADFeatureFromApproximation(this, pModelFile, approxConv, entityPath);
            // A result with no point counts as no result; the normal is optional.
            if ((resultInCADUnits != null) && (resultInCADUnits.Item1 != null))
            {
                NVector exactPointConv = new NVector(resultInCADUnits.Item1);
                exactPointConv.Scale(scaleFromCAD);
                NUnitVector normalConv = null;
                if (resultInCADUnits.Item2 != null)
                {
                    // The normal is copied but not scaled, because a direction does not change
                    // under a uniform unit scale.
                    normalConv = new NUnitVector(resultInCADUnits.Item2);
                }

                result = new Tuple<NVector, NUnitVector>(exactPointConv, normalConv);

            }

            return result;

        }

        public override CADGeometryExtractResults ExtractGeometryFromCAD(UnitsProfile unitsProfile, NVector pointOnCADModel, string entityPath, bool enableSlotSearch)
        {
            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return null;
            }

            double scaleToCAD = this.GetScaleFromUnitsProfileToCAD(unitsProfile);
            double scaleFromCAD = this.GetScaleFromCADToUnitsProfile(unitsProfile);

            NVector pointOnCADModelConv = null;
            if (pointOnCADModel != null)
            {
                pointOnCADModelConv = new NVector(pointOnCADModel);
                pointOnCADModelConv.Scale(scaleToCAD);
            }

            // Each part is converted back only when it is present: the point and the geometry
            // according to their flags, and the face mesh when it is non-null.
            CADGeometryExtractResults cadGeom = JalriLor.Operations.ExtractGeometryFromCAD(this, pModelFile, pointOnCADModelConv, entityPath, enableSlotSearch);

            if (cadGeom.GotPointAndNormal)
            {
                cadGeom.SelectionPoint.Scale(scaleFromCAD);
            }
            if (cadGeom.GotGeometry)
            {
                cadGeom.SelectionGeometry.Scale(scaleFromCAD);
            }
            if (cadGeom.FaceMesh != null)
            {
                cadGeom.FaceMesh.Scale(scaleFromCAD);
            }

            return cadGeom;
        }




        public override List<GDTBase> ExtractGDTFromCAD(UnitsProfile unitsProfile)
        {
            // An empty list means the model had no GDT; null is returned only when there is no
            // model to read.
            List<GDTBase> results = new List<GDTBase>();

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return null;
            }

            List<GDTBase> gdtFromHT = JalriLor.Operations.ExtractGDTFromCAD(this, pModelFile);
            if (gdtFromHT.HasElements())
            {

                // One reuse manager is shared by every Convert call made during this extraction.
                GDTReuseMgr reuseMgr = new GDTReuseMgr();
                // Native GDT is in the model's own units profile and is converted item by item
                // into the requested profile.
                UnitsProfile hoopsUnitsProfile = this.GetCADUnitsProfile();
                foreach (GDTBase gdt in gdtFromHT)
                {
                    GDTBase gdtInProfileUnits = gdt.Convert(hoopsUnitsProfile, unitsProfile, reuseMgr);
                    results.Add(gdtInProfileUnits);
                }
            }


            return results;
        }


        public override List<CADPoint> ExtractPointsFromCAD(UnitsProfile unitsProfile)
        {
            // As with GDT, an empty list means no points were found and null means there was no
            // model.
            List<CADPoint> results = new List<CADPoint>();

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return null;
            }

            List<CADPoint> pointsFromHT = JalriLor.Operations.ExtractPointsFromCAD(this, pModelFile);
            if (pointsFromHT.HasElements())
            {
                UnitsProfile hoopsUnitsProfile = this.GetCADUnitsProfile();
                foreach (CADPoint point in pointsFromHT)
                {
                    // Each point is rebuilt with its original name and a converted coordinate, not
                    // changed in place.
                    NVector pointInProfileUnits = point.Coord.Convert(hoopsUnitsProfile, unitsProfile);
                    CADPoint newPt = new CADPoint(point.Name, pointInProfileUnits);
                    results.Add(newPt);
                }
            }


            return results;
        }


        /// <summary>
        /// use hoops tools to sew the model where faces are gapped. only applicable to models originally imported without sewing (ignores STEP sewint etc).
        /// since sewing can create new brep objects, the HPS.CADModel needs to be re-loaded, requiring us to update our last references to it.
        /// </summary>
        /// <returns></returns>
        public bool SewModel(double sewingToleranceMM, bool fixNormals)
        {
            // The Exchange wrapper is kept here because it is the object that must be reloaded
            // after the native edit.
            IntPtr pModelFile = this.GetModelFilePointer(out HPS.Exchange.CADModel tempHPSCadModelRef);
            if (pModelFile == IntPtr.Zero)
            {
                return false;
            }


            FlushCachedData(); //make sure hoops doesn't have a ptr to face data that might be invalida fter sewing
            // The sewing outcome is not read; the method returns true once a model pointer was
            // found.
            JalriLor.Operations.SewModel(pModelFile, sewingToleranceMM, fixNormals);
            // Reload is awaited synchronously so that the caches below are built from the reloaded
            // model.
            tempHPSCadModelRef.Reload().Wait(); //hpscadmodel needs an update
            // A fresh token source means the caller cannot cancel cache regeneration here.
            this.GenerateCaches(new CancellationTokenSource());

            return true;
        }

        /// <summary>
        /// call hoops exchange tools to iterate the model, identify the indicated faces by unique name, and call their reverse function
        /// </summary>
        /// <param name="facesToReverse"></param>
        /// <returns></returns>
        public override bool ReverseFaceNormals(List<string> facesToReverse, CancellationTokenSource CancelToken)
        {
            IntPtr pModelFile = this.GetModelFilePointer(out HPS.Exchange.CADModel tempHPSCadModelRef);
            if (pModelFile == IntPtr.Zero)
            {
                return false;
            }

            // Same order as SewModel: flush, edit, reload, regenerate caches. The method returns
            // true whatever EditFaces reports.
            FlushCachedData();
            JalriLor.Operations.EditFaces(pModelFile, facesToReverse, FaceEditOperation.Reverse);
            tempHPSCadModelRef.Reload().Wait(); //hpscadmodel needs an update
            GenerateCaches(CancelToken);

            return true;
        }

        /// <summary>
        /// call hoops exchange tools to iterate the model, identify the indicated faces by unique name, and delete them
        /// </summary>
        /// <param name="facesToDelete"></param>
        /// <returns></returns>
        public override bool DeleteFacesFromModel(List<string> facesToDelete, CancellationTokenSource CancelToken)
        {
            IntPtr pModelFile = this.GetModelFilePointer(out HPS.Exchange.CADModel tempHPSCadModelRef);
            if (pModelFile == IntPtr.Zero)
            {
                return false;
            }


            FlushCachedData();
            // Unlike ReverseFaceNormals, this returns the edit's result, though the reload and
            // cache regeneration run either way.
            bool success = JalriLor.Operations.EditFaces(pModelFile, facesToDelete, FaceEditOperation.Delete);
            tempHPSCadModelRef.Reload().Wait(); //hpscadmodel needs an update
            GenerateCaches(CancelToken);

            return success;
        }






        public override void PrepareForAnalysis(CancellationTokenSource CancelToken, bool generateUniqueIDs = true)
        {
            // State is reset first so it reads None while preparation runs, and it ends as Success
            // or Fail.
            this.PrepForAnalysisState = AnalysisPrepState.None;

            var timer = System.Diagnostics.Stopwatch.StartNew();

            //purge any data that might exist already (handles a very rare condition where prepare gets called twice in a row, reuses the uniqueIDs twice)
            this.FlushCachedData();

            // OnDeserialized passes false, so this step is skipped when a model is rebuilt from
            // serialized bytes.
            if (generateUniqueIDs)
            {
                this.GenerateUniqueIDsForCAD();
            }

            // A zero model pointer also makes this false, so an instance with no model ends in
            // Fail.
            bool success = this.GenerateCaches(CancelToken);


            if (success == false)
            {
                this.PrepForAnalysisState = AnalysisPrepState.Fail;
                logger.Error("failed to generate caches for CAD model");
            }
            else
            {
                this.PrepForAnalysisState = AnalysisPrepState.Success;
            }


            logger.Trace($"prepared CAD model for analysis in {timer.Elapsed.TotalMilliseconds} ms ({System.IO.Path.GetFileName(this.FileName)}), PrepForAnalysisState={this.PrepForAnalysisState}");
        }


        public override int GetNumBrepsAndPolyBreps()
        {

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                // No model counts as zero breps.
                return 0;
            }

            return JalriLor.Operations.GetNumBrepsAndPolyBreps(pModelFile);

        }

        void GenerateUniqueIDsForCAD()
        {
            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return;
            }

            JalriLor.Operations.GenerateUniqueIDsForCAD(pModelFile);
        }



        /// <summary>
        /// Hands the flush to JalriLor.Operations; does nothing when there is no model.
        /// </summary>
        void FlushCachedData()
        {
            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return;
            }

            JalriLor.Operations.FlushCachedData(pModelFile);
        }

        /// <summary>
        /// Returns false when there is no model; PrepareForAnalysis turns that into
        /// AnalysisPrepState.Fail.
        /// </summary>
        bool GenerateCaches(CancellationTokenSource CancelToken)
        {
            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return false;
            }

            return JalriLor.Operations.GenerateCachesForModel(this, pModelFile, CancelToken);
        }

        /// <summary>
        /// These entity accessors work on any entity pointer the caller passes and do not look up
        /// the model pointer.
        /// </summary>
        public override int GetCADEntityID(IntPtr entity)
        {
            return JalriLor.Operations.GetExchangeEntityID(entity);
        }

        public override void SetCADEntityID(IntPtr entity, int ID)
        {
            JalriLor.Operations.SetExchangeEntityID(entity, ID);
        }

        public override string GetCADEntityName(IntPtr entity)
        {
            return JalriLor.Operations.GetExchangeEntityName(entity);
        }

        public override void SetCADEntityName(IntPtr entity, string name)
        {
            JalriLor.Operations.SetExchangeEntityName(entity, name);
        }

        public override int GetCADEntityType(IntPtr entity)
        {
            return JalriLor.Operations.GetExchangeEntityType(entity);
        }


        public override bool ExportToFile(string exportPath, ExportToFileOptions exportOptions)
        {
            try
            {
                // Only .prc paths, compared case-insensitively, are written; any other extension
                // returns false and no file is created.
                if (string.Compare(Path.GetExtension(exportPath), ".prc", true) != 0)
                {
                    return false;
                }

                IntPtr pModelFile = this.GetModelFilePointer();
                if (pModelFile == IntPtr.Zero)
                {
                    return false;
                }

                // Same serializer as OnSerializing, but with the caller's options; WriteAllBytes
                // replaces any file already at the path.
                byte[] serBuf = JalriLor.Operations.SerializeCADModelToByteArray(pModelFile, exportOptions);

                System.IO.File.WriteAllBytes(exportPath, serBuf);
            }
            catch (Exception ex)
            {
                // Any failure in serializing or writing is logged and reported as false.
                logger.Error("ERROR: HOOPSCADModel.ExportToFile exception: " + ex.Message, ex);
                return false;
            }

            return true;
        }


        public override Tuple<GeometryBase, double> GetNominalForActualFeature(UnitsProfile unitsProfile, GeometryBase actualFeature, double proximityTolerance)
        {
            #region validate input

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                // The pair (null, double.MaxValue) is the "no nominal found" value on every
                // failure path of this method.
                return new Tuple<GeometryBase, double>(null, double.MaxValue);
            }

            if ((unitsProfile == null) || (actualFeature == null))
            {
                return new Tuple<GeometryBase, double>(null, double.MaxValue);
            }

            // Exactly seven geometry types are accepted; any other type is logged and rejected.
            if (
                (!(actualFeature is Circle))
                &&
                (!(actualFeature is Line))
                &&
                (!(actualFeature is Slot))
                &&
                (!(actualFeature is Plane))
                &&
                (!(actualFeature is Cylinder))
                &&
                (!(actualFeature is Sphere))
                &&
                (!(actualFeature is Cone))
                )
            {
                logger.Error("un-supported geom type for GetNominalForActualFeature, " + actualFeature.GetType().Name);
                return new Tuple<GeometryBase, double>(null, double.MaxValue);
            }

            #endregion


            double scaleToCAD = this.GetScaleFromUnitsProfileToCAD(unitsProfile);
            double scaleFromCAD = this.GetScaleFromCADToUnitsProfile(unitsProfile);


            // need cad units for actual feature
            GeometryBase actualFeatureInCADUnits = actualFeature.MakeCopy();
            // The MakeCopy result is scaled so that actualFeature keeps its profile units for the
            // score computed at the end.
            actualFeatureInCADUnits.Scale(scaleToCAD);


            //convert proximity tolerance to cad units
            double prxToleranceInCADUnits = proximityTolerance * scaleToCAD;


            //ask hoops to search for nominal, result is returned in cad units
            GeometryBase nominalFeatureInCADUnits = JalriLor.Operations.GetNominalForActualFeature(this, pModelFile, actualFeatureInCADUnits, scaleFromCAD, prxToleranceInCADUnits);
            if (nominalFeatureInCADUnits == null)
            {
                return new Tuple<GeometryBase, double>(null, double.MaxValue);
            }


            //convert answer back to input units profile
            GeometryBase nominalFeature = nominalFeatureInCADUnits.MakeCopy();
            nominalFeature?.Scale(scaleFromCAD);


            //compute diff score
            double diffScore = nominalFeature.GetDifferenceScore(actualFeature);


            // The score compares the nominal and the actual feature, both in the caller's units
            // profile.
            return new Tuple<GeometryBase, double>(nominalFeature, diffScore);
        }



        public override IList<GeometryBase> ExtractFeatures(UnitsProfile unitsProfile, List<System.Type> desiredTypes, double proximityTolerance, double requiredValidPointRatio, IProgress<ProgressUpdate> progListener)
        {

            IntPtr pModelFile = this.GetModelFilePointer();
            if (pModelFile == IntPtr.Zero)
            {
                return null;
            }


            double scaleToCAD = this.GetScaleFromUnitsProfileToCAD(unitsProfile);
            double scaleFromCAD = this.GetScaleFromCADToUnitsProfile(unitsProfile);

            //convert proximity tolerance to cad units
            double prxToleranceInCADUnits = proximityTolerance * scaleToCAD;


            //ask hoops to extract features, result is returned in cad units
            List<GeometryBase> featuresInCADUnits = JalriLor.Operations.ExtractFeatures(this, pModelFile, desiredTypes, prxToleranceInCADUnits, requiredValidPointRatio, progListener);
            // A null native result returns null; otherwise every feature is converted, so the
            // output keeps the same count and order.
            if (featuresInCADUnits == null)
            {
                return null;
            }

            List<GeometryBase> features = new List<GeometryBase>();
            foreach (GeometryBase featureInCADUnits in featuresInCADUnits)
            {
                //convert answer back to input units profile
                GeometryBase feature = featureInCADUnits.MakeCopy();
                // Each feature is copied before scaling, so the native list is left untouched.
                feature.Scale(scaleFromCAD);

                features.Add(feature);
            }


            return features;
        }
        /// <summary>
        /// Runs before the formatter writes fields; it captures the native model as bytes in
        /// _serBuf so they are serialized with the object.
        /// </summary>
        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            try
            {
                IntPtr pModelFile = this.GetModelFilePointer();
                if (pModelFile == IntPtr.Zero)
                {
                    return;
                }

                _serBuf = JalriLor.Operations.SerializeCADModelToByteArray(pModelFile, new ExportToFileOptions());

            }
            catch (Exception ex)
            {
                // On failure the buffer is null, so deserialization will later skip rebuilding the
                // native model.
                logger.Error("ERROR: HOOPSCADModel.OnSerializing exception: ", ex);
                _serBuf = null;
            }

        }

        [OnSerialized]
        void OnSerialized(StreamingContext context)
        {
            // The buffer is needed only while the formatter writes, so it is released right after.
            _serBuf = null;
        }

        /// <summary>
        /// Runs after the formatter has restored _serBuf; rebuilds the native model from those
        /// bytes, imports it into HPS and prepares it for analysis.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            try
            {
                if (_serBuf == null)
                {
                    // Nothing was captured at serialization time, so the object stays without a
                    // model.
                    return;
                }

                // Marked unprepared before any rebuilding, so any early return below leaves the
                // state as None.
                this.PrepForAnalysisState = AnalysisPrepState.None;

                IntPtr pModelFile = JalriLor.Operations.DeserializeCADModelFromByteArray(_serBuf);
                if (pModelFile == IntPtr.Zero)
                {
                    return;
                }

                ModelFileImportOptionsKit importOptionsKit = ModelFileImportOptionsKit.GetDefault();
                ImportNotifier importNotifier = HPS.Exchange.File.Import(pModelFile, importOptionsKit);
                // Import is asynchronous; waiting makes sure the status and CAD model are ready
                // before they are read.
                importNotifier.Wait();

                if (importNotifier.Status() != IOResult.Success)
                {
                    return;
                }

                // Stores the imported model; PrepareForAnalysis then runs with false, so unique
                // IDs are not regenerated.
                _cadModelImpl = importNotifier.GetCADModel();

                //finish preparing stuff for analysis
                this.PrepareForAnalysis(new CancellationTokenSource(), false);

            }
            catch (Exception ex)
            {
                logger.Error("ERROR: HOOPSCADModel.OnDeserialized exception: ", ex);
            }

            _serBuf = null;
        }

        public override void Dispose()
        {
            //freeing a model that HOOPS DB doesn't own would crash, so only delete it through HPS when HOOPS owns it.

            HPS.CADModel hpsCADModel = this._cadModelImpl as HPS.CADModel;
            // Without an HPS model there is nothing native to release here, so only the base
            // cleanup runs.
            if (hpsCADModel == null)
            {
                base.Dispose();
                return;
            }
            HPS.Exchange.CADModel exchCadModel = new HPS.Exchange.CADModel(hpsCADModel);
            // When HOOPS does not own the entity, the model file is released through
            // JalriLor.Operations instead of through HPS.
            if (exchCadModel.GetEntityOwnership() == false) //HOOPS does not own the memory
            {
                IntPtr pModelFile = this.GetModelFilePointer();
                JalriLor.Operations.DisposeModelFile(pModelFile);
            }
            else
            {
                try
                {
                    // Delete is tried only on a model whose Type is not None; an exception is
                    // logged and disposal still goes on to base.
                    if (hpsCADModel != null && hpsCADModel.Type() != HPS.Type.None) //free HPS
                    {
                        hpsCADModel.Delete();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("exception while trying to delete HPS.CADModel object when disposing HOOPSCADModel, " + ex.Message, ex);
                }
            }

            base.Dispose();
        }
    }
}
