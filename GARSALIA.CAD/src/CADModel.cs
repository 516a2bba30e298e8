using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Core.Interfaces;
using GARSALIA.Geometry;
using GARSALIA.GDT;


namespace GARSALIA.CAD
{
    /// <summary>
    /// A class defines some useful operations on CAD models.  The specific CAD library (such as Creo)
    /// would implement this class.
    /// </summary>
    [Serializable]
    abstract public class CADModel : IDisposable
    {
        #region Members

        /// <summary>
        /// A serializable base for a CAD model. Derived classes supply the kernel-specific
        /// behaviour, and the base virtuals return empty, null or failure defaults.
        /// </summary>
        protected string _fileName;
        protected CADModelUnits _units;
        /// <summary>
        /// The native implementation object is excluded from serialization, so a deserialized model
        /// has a null CADModelImpl and must be reloaded before kernel calls.
        /// </summary>
        [NonSerialized]
        protected object _cadModelImpl;
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the CAD file name.
        /// </summary>
        public string FileName => _fileName;
        
        /// <summary>
        /// Gets the length unit of the CAD file.
        /// </summary>
        public CADModelUnits Units => _units;

        // Returns the implementation object.  Here is mainly to appease the C# compiler.
        public object CADModelImpl => _cadModelImpl;
        
        /// <summary>
        /// Indicates if the CAD model is ready to be analyzed.  It may NOT be ready
        /// if it has 1) never been tessellated to build the indexed array for efficient accessing
        /// or 2) it hasn't been analyzed by other stages.
        /// </summary>
        public AnalysisPrepState PrepForAnalysisState { get; protected set; }

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Unknown units are treated as millimetres by GetCADUnitsProfile.
        /// </summary>
        public CADModel()
        {
            _fileName = "";
            _units = CADModelUnits.Unknown;
            _cadModelImpl = null;
            PrepForAnalysisState = AnalysisPrepState.None;
        }

        public CADModel(string fileName, CADModelUnits units, object cadModelImpl)
        {
            _fileName = fileName;
            _units = units;
            _cadModelImpl = cadModelImpl;
            PrepForAnalysisState = AnalysisPrepState.None;
        }

        #endregion Constructors

        /// <summary>
        /// Exchange information from this one with the input cad model
        /// </summary>
        /// <param name="rhs"></param>
        public void SwapData(CADModel rhs)
        {
            // Swaps every field, including the native handle and prep state, so after the call
            // each object owns the other's resources. Dispose then releases the swapped impl.
            var fName = _fileName;
            var units = _units;
            var cadImpl = _cadModelImpl;
            var state = PrepForAnalysisState;
            _fileName = rhs._fileName;
            _units = rhs._units;
            _cadModelImpl = rhs._cadModelImpl;
            PrepForAnalysisState = rhs.PrepForAnalysisState;
            rhs._fileName = fName;
            rhs._units = units;
            rhs._cadModelImpl = cadImpl;
            rhs.PrepForAnalysisState = state;
        }

        /// <summary>
        /// return the scale factor for converting from the measurement system to the CAD model unit
        /// </summary>
        public double GetScaleFromUnitsProfileToCAD(UnitsProfile fromUnits)
        {
            // The reciprocal of the CAD-to-profile factor. A zero factor would give infinity. For
            // example, an inch model read in a millimetre profile gives 25.4 from CAD to profile
            // and 1/25.4 back.
            return 1 / GetScaleFromCADToUnitsProfile(fromUnits);
        }

        /// <summary>
        /// return the scale factor for converting from the CAD model unit to the measurement system
        /// </summary>
        public double GetScaleFromCADToUnitsProfile(UnitsProfile toUnits)
        {
            // Depends on Units, so Unknown converts as if it were millimetres.
            var cadUnits = GetCADUnitsProfile();
            return GARSALIA.Core.UnitOfLength.GetConversionFactor(cadUnits, toUnits);
        }

        /// <summary>
        /// Returns a UnitsProfile with distance unit types set to the CAD model unit.
        /// </summary>
        /// <returns></returns>
        public UnitsProfile GetCADUnitsProfile()
        {
            var retVal = new UnitsProfile();
            // Any enum value not listed leaves LengthUnits at the UnitsProfile default.
            switch (Units)
            {
                // Unknown falls back to millimetres, so conversions never fail but may be wrong by
                // a unit factor.
                case CADModelUnits.Unknown:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Millimeter;
                        break;
                    }
                case CADModelUnits.Millimeter:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Millimeter;
                        break;
                    }
                case CADModelUnits.Centimeter:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Centimeter;
                        break;
                    }
                case CADModelUnits.Meter:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Meter;
                        break;
                    }
                case CADModelUnits.Kilometer:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Kilometer;
                        break;
                    }
                case CADModelUnits.Point:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Point;
                        break;
                    }
                case CADModelUnits.Pica:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Pica;
                        break;
                    }
                case CADModelUnits.Inch:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Inch;
                        break;
                    }
                case CADModelUnits.Foot:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Foot;
                        break;
                    }
                case CADModelUnits.Yard:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Yard;
                        break;
                    }
                case CADModelUnits.Mile:
                    {
                        retVal.LengthUnits = UnitOfLength.UnitType.Mile;
                        break;
                    }
            }

            return retVal;
        }

        /// <summary>
        /// iterate over all top level items in the tree
        /// </summary>
        /// <param name="pathsInOrder"></param>
        /// <param name="pathTypes"></param>
        virtual public void EnumerateCADPaths(out List<string> pathsInOrder, 
                                              out Dictionary<string, int> pathTypes)
        {
            pathsInOrder = null;
            pathTypes = null;
        }

        /// <summary>
        /// a basic dump after discovery of of tree on load
        /// </summary>
        /// <returns></returns>
        virtual public void DumpModelTree(out List<string> results)
        {
            results = null;
        }

        /// <summary>
        /// This method create Nmesh with triangles and normals and measurement points on it.
        /// </summary>
        /// <param name="unitsProfile"></param>
        /// <param name="tessParams"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        virtual public NMesh CreateMeshFromCADTessellation(UnitsProfile unitsProfile, 
                                                           CADTessellationParams tessParams,
                                                           bool forceReTessellationToMatchParams,
                                                           IntPtr specificBrep,
                                                           out NTransform specificBrepTransform,
                                                           System.Threading.CancellationTokenSource cancelToken = null)
        {
            // The base has no kernel. The out parameter must still be assigned before returning
            // null.
            specificBrepTransform = null;
            return null;
        }




        /// <summary>
        /// get results from CAD based on a mouse selection
        /// in real-world CAD, user will point Mouse cursor at a face (selection)
        ///     - Ultimately, API will place a window handle into
        ///     memory, GUI application will send window handle to CAD API, a point/normal will be calculated.
        ///      
        ///     - User selects a face (first). NX main interface will send CAD API a request for face normal 
        ///     at mouse location, in world coorindates. NX API will send face entity path to our application app.           
        ///     -  Next (second) request is to round trip a nearby edge - we might not know the face accurately enough to obtain
        ///     the face normal due to precision of mouse placement, so we ask for nearby edge.  We also use the user hit point
        ///     for the point on the face, although the profile methodology will not rely too heavily on point entered.
        ///     If user is not selecting a face, it could be an edge directly hit rather than near face.
        /// </summary>
        /// <param name="unitsProfile"></param>
        /// <param name="pointOnCADFace"></param>
        /// <param name="faceEntityPath"></param>
        /// <returns></returns>
        virtual public CADEdgePoint ExtractClosestEdgePointFromCADFaceSelection(UnitsProfile unitsProfile, 
                                                                                NVector pointOnCADFace, 
                                                                                string faceEntityPath)
        {
            return null;
        }

        /// <summary>
        /// Returns exact point and normal on the feature from :
        ///     <param name="approximatePoint" and also from "entityPath" />
        /// </summary>
        /// <param name="unitsProfile"></param>
        /// <param name="approximatePoint"></param>
        /// <param name="entityPath"></param>
        /// <returns></returns>
        virtual public System.Tuple<NVector, NUnitVector> GetExactPointAndNormalOnCADFeatureFromApproximation(UnitsProfile unitsProfile, NVector approximatePoint, string entityPath)
        {
            return null;
        }

        /// <summary>
        /// Get results from CAD (like for example, Catia V5, based on a mouse-type selection
        /// in real-world CAD, user will point Mouse cursor at an edge.
        /// </summary>
        /// <param name="unitsProfile">unit profile for models units</param>
        /// <param name="pointOnCADModel">CAD mouse selection point</param>
        /// <param name="entityPath">the entity path of the selected feature (face, edge (or brep))</param>
        /// <param name="enableSlotSearch">if true enable slot search feature which is expensive</param>
        /// <returns></returns>
        virtual public CADGeometryExtractResults ExtractGeometryFromCAD(UnitsProfile unitsProfile, NVector pointOnCADModel,
                                                                        string entityPath, bool enableSlotSearch)
        {
            // Returns an empty result with GotGeometry and GotPointAndNormal false, rather than
            // null.
            return  new CADGeometryExtractResults();
        }

        /// <summary>
        /// Extracts geometric dimensioning and tolerancing (GDT) from the CAD model.
        /// </summary>
        /// <param name="unitsProfile">Desired units profile for the extracted results.</param>
        /// <returns></returns>
        virtual public List<GDTBase> ExtractGDTFromCAD(UnitsProfile unitsProfile)
        {
            return null;
        }


        /// <summary>
        /// Extracts GD&amp;T points from CAD model.
        /// </summary>
        /// <param name="unitsProfile">Desired units profile for the extracted results.</param>
        /// <returns></returns>
        virtual public List<CADPoint> ExtractPointsFromCAD(UnitsProfile unitsProfile)
        {
            return null;
        }

        /// <summary>
        /// Reverse the surface normal for the collection of faces.
        /// </summary>
        /// <param name="facesToReverse">A list of face entities</param>
        /// <param name="CancelToken"></param>
        /// <returns>true=success;false=failure</returns>
        virtual public bool ReverseFaceNormals(List<string> facesToReverse, System.Threading.CancellationTokenSource CancelToken)
        {
            return false;
        }

        /// <summary>
        /// Remove the faces from the CAD model.
        /// </summary>
        /// <param name="facesToDelete">A list of face entities</param>
        /// <param name="CancelToken"></param>
        /// <returns>true=success;false=failure</returns>
        virtual public bool DeleteFacesFromModel(List<string> facesToDelete, System.Threading.CancellationTokenSource CancelToken)
        {
            return false;
        }

        /// <summary>
        /// Gets the CAD entity ID.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        virtual public int GetCADEntityID(IntPtr entity)
        {
            return 0;
        }

        /// <summary>
        /// Sets the CAD entity ID.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ID"></param>
        virtual public void SetCADEntityID(IntPtr entity, int ID)
        {
        }

        /// <summary>
        /// Gets the user-defined name (or Entity path) of a CAD object.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        virtual public string GetCADEntityName(IntPtr entity)
        {
            return "";
        }

        /// <summary>
        /// Sets the user-defined name (or Entity path) of a CAD object.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="name"></param>
        virtual public void SetCADEntityName(IntPtr entity, string name)
        {
        }

        /// <summary>
        /// Gets the type of CAD object.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        virtual public int GetCADEntityType(IntPtr entity)
        {
            // -1 marks that no type is available. Derived classes return kernel type codes.
            return -1;
        }

        /// <summary>
        /// Options passed to ExportToFile. The defaults apply no compression and remove nothing.
        /// </summary>
        public class ExportToFileOptions
        {
            public enum CompressBrepType
            {
                None = 0,
                Low = 1,
                Medium = 2,
                High = 3
            }
            public ExportToFileOptions()
            {
                BrepCompression = CompressBrepType.None;
                CompressTessellation = false;
                RemoveBrep = false;
                RemoveAttributes = false;
            }
            public CompressBrepType BrepCompression { get; set; }
            public bool CompressTessellation { get; set; }
            public bool RemoveBrep { get; set; }
            public bool RemoveAttributes { get; set; }
        }
        virtual public bool ExportToFile(string exportFilePath, ExportToFileOptions exportOptions)
        {
            return false;
        }

        /// <summary>
        /// None means not yet prepared or reset, and the base PrepareForAnalysis always leaves it
        /// at None.
        /// </summary>
        public enum AnalysisPrepState
        {
            None,
            Success,
            Fail
        }

        /// <summary>
        /// Prepares the object for analysis.
        /// </summary>
        /// <param name="generateUniqueIDs">For each CAD entity, this flag enables creation of a unique ID that represents the object.
        /// This flag defaults to true, to support CADPartGraph generation and any downstream code that uses ExtractGeometryFromCAD.
        /// This flag can be used to disable ID generation to support persistent and performing ExtractGeometryFromCAD side of the cad interface</param>
        virtual public void PrepareForAnalysis(System.Threading.CancellationTokenSource CancelToken, bool generateUniqueIDs = true)
        {
            // Resets the state, so overrides must set Success or Fail after their own work.
            PrepForAnalysisState = AnalysisPrepState.None;
        }

        virtual public int GetNumBrepsAndPolyBreps()
        {
            return 0;
        }

        /// <summary>
        /// gets the geometry from the model that represents the actual part
        /// </summary>
        /// <param name="unitsProfile"></param>
        /// <param name="actualFeature"></param>
        /// <param name="proximityTolerance"></param>
        /// <returns></returns>
        virtual public System.Tuple<GeometryBase,System.Double> GetNominalForActualFeature(UnitsProfile unitsProfile, GeometryBase actualFeature,
            double proximityTolerance)
        {
            // MaxValue as the distance means no nominal was found. Callers should test the
            // geometry for null.
            return new System.Tuple<GeometryBase, double>(null,System.Double.MaxValue);
        }

        virtual public IList<GeometryBase> ExtractFeatures(UnitsProfile unitsProfile,
                                                            List<System.Type> desiredTypes,
                                                            double proximityTolerance,
                                                            double requiredValidPointRatio,
                                                            IProgress<ProgressUpdate> progListener)
        {
            return null;
        }

        /// <summary>
        /// Release model resources.  This isn't great in the sense that we don't have dispose
        /// patterns.  The reason we don't do that is because this model object is will cause
        /// an extremely long chain of triggered disposals.  So we kind of want to leave it
        /// explicit like this.
        /// </summary>
        public virtual void Dispose()
        {
            (_cadModelImpl as IDisposable)?.Dispose();
            // The handle is cleared so a later Dispose or SwapData does not reach a released
            // object.
            _cadModelImpl = null;
            // CADModel declares no finalizer, so this only matters for derived types that add one.
            GC.SuppressFinalize(this);
        }
    }
}
