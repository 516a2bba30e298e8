/*
 * Static state and helpers shared by the partial Operations class for working with Exchange.
 * Fields include a global lock and separate lock objects, per-area loggers that InitLoggers fills
 * in lazily, slot-shape patterns and markup sort constants. The helpers wrap native entity ID,
 * name and type calls so that a null pointer returns a fixed value or does nothing. Others map
 * length units to Exchange unit codes, list the CAD export formats, project one point through the
 * batch projection path, order markup nodes, and trace how watched entities fare across an
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using GARSALIA.GDT;
using System.Text.RegularExpressions;
using GARSALIA.Logging;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Geometry;


namespace JalriLor
{
    /// <summary>
    /// This class provides all the functionality that's needed to interact with Exchange HOOPs. 
    /// </summary>
    public partial class Operations
    {
        #region members
        static bool _exchangeInitialized = false;

        /// <summary>
        /// Distinct lock objects, so code holding one does not wait on code holding another.
        /// </summary>
        static object _projectPointCloudCacheMapLock = new object();
        static object _edgeConnectivityMapsLock = new object();
        static object _tessMapLock = new object();

        /// <summary>
        /// All start null and stay null until InitLoggers runs.
        /// </summary>
        static ILogIt geomExtractLogger = null;
        static ILogIt geomExtractTimingLogger = null;
        static ILogIt slotExtractLogger = null;
        static ILogIt pointProjectionLogger = null;
        static ILogIt edgePointExtractLogger = null;
        static ILogIt exactPointFromApproximateLogger = null;
        static ILogIt exchangeInteropLogger = null;
        static ILogIt getNominalFromActualLogger = null;

        public static String ExchangeDir = null;
        public static Object GlobalExchangeLock = new System.Object();

        public static double GeomExtractMaxTolInches = 0;

        public static int PointProjectionCancelFlag;

        /// <summary>
        /// Patterns over strings of L and C letters. reRoundSlot needs four alternating runs in the
        /// order L, C, L, C, so "LLCLC" matches but "LCLCLCLC" does not. The rounded-corner pattern
        /// needs eight such runs. reSquareSlot needs four or more L and nothing else, so "LLLL"
        /// matches and "LLL" fails.
        /// </summary>
        static Regex reRoundSlot = new Regex("^L+C+L+C+$");
        static Regex reSquareSlotWithRoundedCorners = new Regex("^L+C+L+C+L+C+L+C+$");
        static Regex reSquareSlot = new Regex("^L{4,}$");

        /// <summary>
        /// GetMarkupNodeTypeSortValue ranks these node types 0, 1 and 2 in this order, and any
        /// other type 3.
        /// </summary>
        private const int FirstSortedMarkupNodeType = 10115;
        private const int SecondSortedMarkupNodeType = 10118;
        private const int ThirdSortedMarkupNodeType = 10116;

        #endregion members

        private static void InitLoggers()
        {
            // Each logger is created only if still null, so repeated calls keep existing
            // instances; every logger except the interop one is a LogItTestDouble.
            if (geomExtractLogger == null)
            {
                geomExtractLogger = new LogItTestDouble();
            }
            if (geomExtractTimingLogger == null)
            {
                geomExtractTimingLogger = new LogItTestDouble();
            }
            if (slotExtractLogger == null)
            {
                slotExtractLogger = new LogItTestDouble();
            }
            if (pointProjectionLogger == null)
            {
                pointProjectionLogger = new LogItTestDouble();
            }
            if (edgePointExtractLogger == null)
            {
                edgePointExtractLogger = new LogItTestDouble();
            }
            if (exactPointFromApproximateLogger == null)
            {
                exactPointFromApproximateLogger = new LogItTestDouble();
            }
            if (getNominalFromActualLogger == null)
            {
                getNominalFromActualLogger = new LogItTestDouble();
            }
            if (exchangeInteropLogger == null)
            {
                // Only this logger comes from the factory, under the name "ExchangeInterop";
                // CheckForDroppedGeom writes to it.
                exchangeInteropLogger = LogItFactory.Instance.GetLogger("ExchangeInterop");
            }
        }

        public static unsafe int GetExchangeEntityID(IntPtr entity)
        {
            void* entityPtr = entity.ToPointer();
            // A null entity returns 0 without calling native code.
            if (entityPtr == null)
            {
                return 0;
            }
            return (int)ExchangeNative.GetEntityID(entityPtr);
        }

        public static unsafe void SetExchangeEntityID(IntPtr entity, int ID)
        {
            void* entityPtr = entity.ToPointer();
            if (entityPtr != null)
            {
                ExchangeNative.SetEntityID(entityPtr, (uint)ID);
            }
        }

        public static unsafe string GetExchangeEntityName(IntPtr entity)
        {
            void* entityPtr = entity.ToPointer();
            if (entityPtr == null)
            {
                // A null entity gives an empty name instead of a native call.
                return "";
            }
            return ExchangeNative.GetEntityName(entityPtr);
        }

        public static unsafe void SetExchangeEntityName(IntPtr entity, string name)
        {
            void* entityPtr = entity.ToPointer();
            if (entityPtr != null)
            {
                ExchangeNative.SetEntityName(entityPtr, name);
            }
        }

        public static unsafe int GetExchangeEntityType(IntPtr entity)
        {
            void* entityPtr = entity.ToPointer();
            if (entityPtr == null)
            {
                // Returns -1 for a null entity, so callers can tell it apart from a type returned
                // by the native call.
                return -1;
            }
            return ExchangeNative.GetEntityType(entityPtr);
        }

        private static A3DEUnits GetExchangeUnits(UnitOfLength.UnitType lengthUnits)
        {
            A3DEUnits units;
            // Unit types not listed fall through to kA3DUnitUnknown.
            switch (lengthUnits)
            {
                case UnitOfLength.UnitType.Inch:
                    units = A3DEUnits.kA3DUnitInch;
                    break;
                case UnitOfLength.UnitType.Meter:
                    units = A3DEUnits.kA3DUnitMeter;
                    break;
                case UnitOfLength.UnitType.Centimeter:
                    units = A3DEUnits.kA3DUnitCentimeter;
                    break;
                case UnitOfLength.UnitType.Millimeter:
                    units = A3DEUnits.kA3DUnitMillimeter;
                    break;
                case UnitOfLength.UnitType.Foot:
                    units = A3DEUnits.kA3DUnitFoot;
                    break;
                case UnitOfLength.UnitType.Kilometer:
                    units = A3DEUnits.kA3DUnitKilometer;
                    break;
                case UnitOfLength.UnitType.Point:
                    units = A3DEUnits.kA3DUnitPoint;
                    break;
                case UnitOfLength.UnitType.Pica:
                    units = A3DEUnits.kA3DUnitPicas;
                    break;
                case UnitOfLength.UnitType.Yard:
                    units = A3DEUnits.kA3DUnitYard;
                    break;
                case UnitOfLength.UnitType.Mile:
                    units = A3DEUnits.kA3DUnitMile;
                    break;
                default:
                    units = A3DEUnits.kA3DUnitUnknown;
                    break;
            }
            return units;
        }

        public static List<ExportFormatType> GetSupportedCADExportFormats()
        {
            // Each entry gives a display name, the main extension and a file-dialog filter of the
            // form "description|patterns"; a new list is built on every call.
            return new List<ExportFormatType>
            {
                new ExportFormatType("3D Manufacturing Format (3MF)", ".3MF", "3D Manufacturing Format 3MF (*.3MF)|*.3MF"),
                new ExportFormatType("3D ACIS Modeler (ASCII)", ".SAT", "ACIS Text (*.SAT)|*.SAT"),
                new ExportFormatType("3D ACIS Modeler (Binary)", ".SAB", "ACIS Binary (*.SAB)|*.SAB"),
                new ExportFormatType("Kaydara Filmbox (FBX)", ".FBX", "Kaydara Filmbox FBX (*.FBX)|*.FBX"),
                new ExportFormatType("Initial Graphics Exchange Specification (IGES)", ".IGS", "IGES (*.IGS; *.IGES)|*.IGS; *.IGES"),
                new ExportFormatType("Jupiter Tesselation (JT)", ".JT", "Jupiter Tesselation JT (*.JT)|*.JT"),
                new ExportFormatType("Wavefront (OBJ)", ".OBJ", "Wavefront OBJ (*.OBJ)|*.OBJ"),
                new ExportFormatType("Parasolid", ".X_T", "Parasolid (*.X_T)|*.X_T"),
                new ExportFormatType("Product Representation Compact (PRC)", ".PRC", "PRC (*.PRC)|*.PRC"),
                new ExportFormatType("STandard for the Exchange of Product (STEP)", ".STP", "STEP (*.STP; *.STEP; *.STPZ)|*.STP; *.STEP; *.STPZ"),
                new ExportFormatType("Stereolithography (STL)", ".STL", "STL (*.STL)|*.STL"),
                new ExportFormatType("Universal 3D (U3D)", ".U3D", "U3D (*.U3D)|*.U3D"),
                new ExportFormatType("Virtual Reality Modeling Language (VRML/WRL)", ".WRL", "VRML (*.WRL; *.VRML)|*.WRL; *.VRML")
            };
        }

        private static PointProjectionResult InnerProjectPoint(CADModel cadModelHolder, IntPtr cadModel, NVector inputPt, bool useLock)
        {
            // Stays default(PointProjectionResult) unless the batch call succeeds and its first
            // result has both a point and a normal.
            PointProjectionResult result = default(PointProjectionResult);
            List<NVector> points = new List<NVector>();
            // Wraps the single point in a one-element list so the batch InnerProjectPoints does
            // the work; useLock is passed through unchanged.
            points.Add(new NVector(inputPt));
            PointProjectionResults results = InnerProjectPoints(cadModelHolder, cadModel, points, useLock);
            if (results != null && results.Success && results.Results.Count >= 1)
            {
                if (results.Results[0].GotPoint && results.Results[0].GotNormal)
                {
                    result = results.Results[0];
                }
            }
            return result;
        }

        private static int GetMarkupNodeTypeSortValue(MarkupNodeInfo mni)
        {
            // NodeType is cast to int so it can be compared with the integer constants.
            switch ((int)mni.NodeType)
            {
                case FirstSortedMarkupNodeType:
                    return 0;
                case SecondSortedMarkupNodeType:
                    return 1;
                case ThirdSortedMarkupNodeType:
                    return 2;
                default:
                    return 3;
            }
        }

        /// <summary>
        /// Orders first by node-type rank, then by Name using string.CompareTo. For example, a node
        /// of type 10118 sorts after one of type 10115 whatever their names, two nodes of other
        /// types sort by name, and a null Name on lhs throws.
        /// </summary>
        private static int CompareMarkupNodeInfo(MarkupNodeInfo lhs, MarkupNodeInfo rhs)
        {
            int lhsSortValue = GetMarkupNodeTypeSortValue(lhs);
            int rhsSortValue = GetMarkupNodeTypeSortValue(rhs);
            if (lhsSortValue < rhsSortValue)
            {
                return -1;
            }
            if (lhsSortValue > rhsSortValue)
            {
                return 1;
            }
            return lhs.Name.CompareTo(rhs.Name);
        }

        /// <summary>
        /// Logs nothing when the watch list is null or empty. Otherwise, for each watched name it
        /// checks whether any item in the old and new lists ends with it. Matching is by suffix, so
        /// "Face1" matches "Part/Face1" and also "Part/SubFace1". It then logs one of four
        /// outcomes: added, missing in both, present in both, or dropped.
        /// </summary>
        private static void CheckForDroppedGeom(IEnumerable<string> entitiesToWatch, IEnumerable<string> oldList, IEnumerable<string> newList, string opName)
        {
            if (entitiesToWatch != null && entitiesToWatch.Any())
            {
                foreach (string entity in entitiesToWatch)
                {
                    bool inOldList = false;
                    foreach (string item in oldList)
                    {
                        if (item.EndsWith(entity))
                        {
                            inOldList = true;
                            break;
                        }
                    }
                    bool inNewList = false;
                    foreach (string item in newList)
                    {
                        if (item.EndsWith(entity))
                        {
                            inNewList = true;
                            break;
                        }
                    }
                    if (!inOldList)
                    {
                        if (inNewList)
                        {
                            exchangeInteropLogger.Trace("ExtractFeatures, feature " + entity + " added in operation: " + opName);
                        }
                        else
                        {
                            exchangeInteropLogger.Trace("ExtractFeatures, feature " + entity + " is missing before and after operation: " + opName);
                        }
                    }
                    else if (inNewList)
                    {
                        exchangeInteropLogger.Trace("ExtractFeatures, feature " + entity + " present before and after operation: " + opName);
                    }
                    else
                    {
                        exchangeInteropLogger.Trace("ExtractFeatures, feature " + entity + " dropped in operation: " + opName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 for every exception code and ignores ep; in a Windows structured exception
        /// filter, 1 means the handler runs.
        /// </summary>
        public static unsafe int InnerDeserializeCADModelFromByteArray_SEHFilter(uint code, _EXCEPTION_POINTERS* ep)
        {
            return 1;
        }
    }
}
