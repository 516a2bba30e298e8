/*
 * Holds the serializable option bundles for grid management, mesh accumulation, mesh creation,
 * finalizing and scan-pass accumulation, plus two result holders. Most option classes share one
 * pattern: the parameterless constructor and the OnDeserializing hook both run SetDefaults, a copy
 * constructor runs Set, and Default returns a fresh instance. Several classes add equality tests
 * over all or part of their fields. GridManagerOptions, MeshCreationGridSettings and
 * ScanPassAccumulatorOptions compare chosen field subsets to decide how much meshing state a
 * settings change invalidates. Doubles are always compared with exact equality, so values that
 * differ only by rounding count as different.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Meshing
{
    /*
     * 
     * In C++ this was passed as a void* to allow modification of the options by
     * UI code that is not part of the same DLL.  In C# we can just pass this object
     * and modify it.  No gets to set actual UI coded defaults - but this is a nice
     * place so all implementations start out with reasonable values
     * 
     * */
     
    [Serializable]
    public class GridManagerOptions
    {
        // In meters
        public double ManualGridSize;
        /// <summary>
        /// Chooses which field GetGridSize returns: true picks AutoGridSize and false picks
        /// ManualGridSize.
        /// </summary>
        public bool AutoSetGridSize;
        public double AutoGridSize;
        public double ClippingPlaneOffset;
        public bool StripeFilterSmoothes;
        public bool StitchPolys;
        public bool Finalize;
        public bool DecimateMesh;
        public double FinalMeshTolerance;
        public double FinalMinFacetEdgeLengthFactor;
        public double FinalOutlierDeviation;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GridManagerOptions");

        /// <summary>
        /// A new instance is built on every read, so changing the object one caller got never
        /// affects what another caller gets.
        /// </summary>
        public static GridManagerOptions Default => new GridManagerOptions();

        public GridManagerOptions()
        {
            SetDefaults();
        }

        /// <summary>
        /// Copies all eleven fields through Set; a null src throws NullReferenceException.
        /// </summary>
        public GridManagerOptions(GridManagerOptions src)
        {
            Set(src);
        }

        /// <summary>
        /// As an OnDeserializing hook this runs before stored field values are written, so any
        /// field absent from the serialized data keeps the value set here. The optional
        /// StreamingContext lets the constructor call it without an argument, and because it is
        /// public, callers can also use it to reset an existing object.
        /// </summary>
        [OnDeserializing]
        public void SetDefaults(StreamingContext c = new StreamingContext())
        {
            AutoSetGridSize = true;
            ManualGridSize = 0.02;
            AutoGridSize = 0.02;
            ClippingPlaneOffset = 0.1;
            StripeFilterSmoothes = true;
            StitchPolys = false;
            DecimateMesh = false;
            FinalMeshTolerance = 0.0005;
            FinalOutlierDeviation = 0.01;
            Finalize = false;
            FinalMinFacetEdgeLengthFactor = 5;
        }

        /// <summary>
        /// Returns the effective grid size. For example, with AutoSetGridSize false and
        /// ManualGridSize 0.05, the result is 0.05 whatever AutoGridSize holds; with the defaults,
        /// both fields are 0.02, so either branch gives 0.02.
        /// </summary>
        public double GetGridSize()
        {
            return AutoSetGridSize ? AutoGridSize : ManualGridSize;
        }

        public void Set(GridManagerOptions src)
        {
            AutoSetGridSize = src.AutoSetGridSize;
            ManualGridSize = src.ManualGridSize;
            AutoGridSize = src.AutoGridSize;
            ClippingPlaneOffset = src.ClippingPlaneOffset;
            StripeFilterSmoothes = src.StripeFilterSmoothes;
            StitchPolys = src.StitchPolys;
            DecimateMesh = src.DecimateMesh;
            Finalize = src.Finalize;
            FinalMeshTolerance = src.FinalMeshTolerance;
            FinalOutlierDeviation = src.FinalOutlierDeviation;
            FinalMinFacetEdgeLengthFactor = src.FinalMinFacetEdgeLengthFactor;

        }

        /// <summary>
        /// Compares only six fields. StitchPolys, Finalize and the three Final fields do not affect
        /// the result, so two objects that differ only in those still count as equal.
        /// </summary>
        public bool IsEqualTo(GridManagerOptions src)
        {
            if (AutoSetGridSize != src.AutoSetGridSize)
                return false;
            if (ManualGridSize != src.ManualGridSize)
                return false;
            if (AutoGridSize != src.AutoGridSize)
                return false;
            if (ClippingPlaneOffset != src.ClippingPlaneOffset)
                return false;
            if (StripeFilterSmoothes != src.StripeFilterSmoothes)
                return false;
            if (DecimateMesh != src.DecimateMesh)
                return false;
            return true;
        }

        /*
         * REQUIRES a brand new accumulator to be setup
         * */
        public bool RequiresNewAccumulator(GridManagerOptions src)
        {
            // Returns true only when ClippingPlaneOffset or StripeFilterSmoothes differ; a grid
            // size change alone returns false here. Both fields are also checked by
            // RequiresGridOutputReset, so any case that needs a new accumulator also reports a
            // grid output reset.
            if (ClippingPlaneOffset != src.ClippingPlaneOffset)
                return true;
            if (StripeFilterSmoothes != src.StripeFilterSmoothes)
                return true;
            return false;
        }

        /*
         * In this case, the grids are not the same and the SEEDING of the grids needs to be reset (new grids created) but no new
         * precheaded accumulator needs to be created
         * */
        public bool RequiresGridOutputReset(GridManagerOptions src)
        {
            // Compares the effective sizes from GetGridSize rather than the raw fields. Example:
            // this has AutoSetGridSize true with AutoGridSize 0.02, and src has AutoSetGridSize
            // false with ManualGridSize 0.02; both give 0.02, so switching auto sizing off alone
            // forces no reset. If ManualGridSize were 0.03, the result would be true.
            if (GetGridSize() != src.GetGridSize())
                return true;
            if (ClippingPlaneOffset != src.ClippingPlaneOffset)
                return true;
            if (StripeFilterSmoothes != src.StripeFilterSmoothes)
                return true;
            return false;
        }
    }


    /// <summary>
    /// Pairs a success flag with the resulting mesh; the test double fills both.
    /// </summary>
    public class CreateMeshResult
    {
        public bool Successful { get; set; }
        public NValueMesh MeshResult { get; set; }
    }


    public class Create2DMeshResult
    {
        public bool Successful { get; set; }
        public NValueMesh MeshResult { get; set; }
        public NValueMesh MeshResultBad { get; set; }
    }

    /// <summary>
    /// Groups the voxel, facet, stripe, stitch, decimate and final-mesh settings for an
    /// accumulator. Unlike GridManagerOptions, its IsEqualTo compares every field.
    /// </summary>
    [Serializable]
    public class MeshAccumulatorOptions
    {
        // in meters
        public bool AutoSetVoxelSize;
        public double VoxelSize;
        public double VisualVoxelFactor;
        public bool IsVisualPass;
        public double MaxFacetEdgeLengthFactor;
        public double MaxIncidentAngle;// in degrees
        public bool RemoveBadFacets;
        public double ClippingPlaneOffset;
        public int StripeOverlap;
        public double CriticalTiltAngle;
        public double StitchMaxSurfaceSeparationFactor;
        public int StitchOptions;
        public double FinalTolerance;
        public double DecimateToleranceFactor;
        public double DecimateSharpEdgeToleranceFactor;
        public double FinalOutlierDeviation;
        public int FinalReOrganize;
        public int FinalRefineOptions;
        public int FinalMaxFacetCount;
        public double FinalMinFacetEdgeLengthFactor;

        public static MeshAccumulatorOptions Default => new MeshAccumulatorOptions();

        public MeshAccumulatorOptions()
        {
            SetDefaults();
        }

        public MeshAccumulatorOptions(MeshAccumulatorOptions src)
        {
            Set(src);
        }

        /// <summary>
        /// Private, so outside code cannot reset an instance. Only the constructor and the
        /// serializer, through the OnDeserializing attribute, run it; deserialization sets defaults
        /// first, then overwrites the stored fields.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        private void SetDefaults(System.Runtime.Serialization.StreamingContext c = new System.Runtime.Serialization.StreamingContext())
        {

            // AUTO PARAMS FOR MESHING
            AutoSetVoxelSize = false;

            VoxelSize = 0.02;
            VisualVoxelFactor = 1;
            IsVisualPass = true;
            MaxFacetEdgeLengthFactor = 4;
            MaxIncidentAngle = 50;
            RemoveBadFacets = true;
            ClippingPlaneOffset = 0.1;
            StripeOverlap = 6;
            CriticalTiltAngle = 40;
            StitchMaxSurfaceSeparationFactor = 2.5;
            // The expression stores the single value 15.
            StitchOptions = 7 + 8;
            FinalTolerance = 0.0001;
            DecimateToleranceFactor = 10;
            DecimateSharpEdgeToleranceFactor = 5;
            FinalOutlierDeviation = 0.1;
            FinalReOrganize = 1;
            FinalRefineOptions = 5;
            FinalMaxFacetCount = 5000000;
            FinalMinFacetEdgeLengthFactor = 1;
        }

        /// <summary>
        /// Copies all twenty fields. A new field has to be added here, in SetDefaults and in
        /// IsEqualTo, or copies and comparisons will silently skip it.
        /// </summary>
        public void Set(MeshAccumulatorOptions src)
        {
            AutoSetVoxelSize = src.AutoSetVoxelSize;
            VoxelSize = src.VoxelSize;
            VisualVoxelFactor = src.VisualVoxelFactor;
            IsVisualPass = src.IsVisualPass;
            MaxFacetEdgeLengthFactor = src.MaxFacetEdgeLengthFactor;
            MaxIncidentAngle = src.MaxIncidentAngle;
            RemoveBadFacets = src.RemoveBadFacets;
            ClippingPlaneOffset = src.ClippingPlaneOffset;
            StripeOverlap = src.StripeOverlap;
            CriticalTiltAngle = src.CriticalTiltAngle;
            StitchMaxSurfaceSeparationFactor = src.StitchMaxSurfaceSeparationFactor;
            StitchOptions = src.StitchOptions;
            FinalTolerance = src.FinalTolerance;
            DecimateToleranceFactor = src.DecimateToleranceFactor;
            DecimateSharpEdgeToleranceFactor = src.DecimateSharpEdgeToleranceFactor;
            FinalOutlierDeviation = src.FinalOutlierDeviation;
            FinalReOrganize = src.FinalReOrganize;
            FinalRefineOptions = src.FinalRefineOptions;
            FinalMaxFacetCount = src.FinalMaxFacetCount;
            FinalMinFacetEdgeLengthFactor = src.FinalMinFacetEdgeLengthFactor;

        }

        /// <summary>
        /// Checks the same twenty fields that Set copies, returning false at the first one that
        /// differs.
        /// </summary>
        public bool IsEqualTo(MeshAccumulatorOptions src)
        {
            if (AutoSetVoxelSize != src.AutoSetVoxelSize)
                return false;
            if (VoxelSize != src.VoxelSize)
                return false;
            if (VisualVoxelFactor != src.VisualVoxelFactor)
                return false;
            if (IsVisualPass != src.IsVisualPass)
                return false;
            if (MaxFacetEdgeLengthFactor != src.MaxFacetEdgeLengthFactor)
                return false;
            if (MaxIncidentAngle != src.MaxIncidentAngle)
                return false;
            if (RemoveBadFacets != src.RemoveBadFacets)
                return false;
            if (ClippingPlaneOffset != src.ClippingPlaneOffset)
                return false;
            if (StripeOverlap != src.StripeOverlap)
                return false;
            if (CriticalTiltAngle != src.CriticalTiltAngle)
                return false;
            if (StitchMaxSurfaceSeparationFactor != src.StitchMaxSurfaceSeparationFactor)
                return false;
            if (StitchOptions != src.StitchOptions)
                return false;
            if (FinalTolerance != src.FinalTolerance)
                return false;
            if (DecimateToleranceFactor != src.DecimateToleranceFactor)
                return false;
            if (DecimateSharpEdgeToleranceFactor != src.DecimateSharpEdgeToleranceFactor)
                return false;
            if (FinalOutlierDeviation != src.FinalOutlierDeviation)
                return false;
            if (FinalReOrganize != src.FinalReOrganize)
                return false;
            if (FinalRefineOptions != src.FinalRefineOptions)
                return false;
            if (FinalMaxFacetCount != src.FinalMaxFacetCount)
                return false;
            if (FinalMinFacetEdgeLengthFactor != src.FinalMinFacetEdgeLengthFactor)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Unlike the accumulator options, this class has a copy constructor and Set but no equality
    /// test.
    /// </summary>
    [Serializable]
    public class MeshCreationOptions
    {
        // in meters
        public long FillHoleKey;// non zero will upate the mesh "filled holes"
        public double MaxTryHoleSize;
        public double VoxelSize;
        public double ClippingPlaneOffset;
        public int ReorganizeNeighbors;

        public static MeshCreationOptions Default => new MeshCreationOptions();

        public MeshCreationOptions()
        {
            SetDefaults();
        }

        public MeshCreationOptions(MeshCreationOptions source)
        {
            Set(source);
        }

        [OnDeserializing]
        private void SetDefaults(StreamingContext c = new StreamingContext())
        {
            // meshing params
            FillHoleKey = 1;
            MaxTryHoleSize = .3;
            VoxelSize = 0.07;
            ClippingPlaneOffset = 0.1;
            ReorganizeNeighbors = 3;
        }

        public void Set(MeshCreationOptions source)
        {
            FillHoleKey = source.FillHoleKey;
            MaxTryHoleSize = source.MaxTryHoleSize;
            VoxelSize = source.VoxelSize;
            ClippingPlaneOffset = source.ClippingPlaneOffset;
            ReorganizeNeighbors = source.ReorganizeNeighbors;
        }

    }

    /// <summary>
    /// Settings for 2D mesh creation. Set copies all nine fields, so a copy made with the copy
    /// constructor matches its source exactly.
    /// </summary>
    [Serializable]
    public class MeshCreationOptions2D
    {
        public bool AutoSetVoxelSizeAndMaxEdgeLength;
        public double VoxelSize;
        public double MaxFacetEdgeLength;
        public double BadIncidentAngle;
        public bool RemoveBadFacets;
        public double ClippingPlaneOffset;
        public int StripeOverlap;
        public double CriticalTiltAngle;
        public double CriticalSpinAngle;

        public static MeshCreationOptions2D Default => new MeshCreationOptions2D();

        public MeshCreationOptions2D()
        {
            SetDefaults();
        }

        public MeshCreationOptions2D(MeshCreationOptions2D src)
        {
            Set(src);
        }

        [OnDeserializing]
        private void SetDefaults(StreamingContext c = new StreamingContext())
        {
            AutoSetVoxelSizeAndMaxEdgeLength = false;
            VoxelSize = 0.04;
            // Derived once from the line above: 0.04 × 6 = 0.24. Changing VoxelSize later does not
            // update MaxFacetEdgeLength, so callers must set both.
            MaxFacetEdgeLength = VoxelSize * 6;
            BadIncidentAngle = 75;
            RemoveBadFacets = false; // could be overridden by UI
            ClippingPlaneOffset = 0.1; // this is now customisable from the UI. 
            StripeOverlap = 6;
            CriticalTiltAngle = 40;
            CriticalSpinAngle = 5;
        }

        /// <summary>
        /// The fields are plain value copies, so their order here has no effect on the result.
        /// </summary>
        public void Set(MeshCreationOptions2D src)
        {
            VoxelSize = src.VoxelSize;
            MaxFacetEdgeLength = src.MaxFacetEdgeLength;
            BadIncidentAngle = src.BadIncidentAngle;
            RemoveBadFacets = src.RemoveBadFacets;
            ClippingPlaneOffset = src.ClippingPlaneOffset;
            StripeOverlap = src.StripeOverlap;
            CriticalTiltAngle = src.CriticalTiltAngle;
            CriticalSpinAngle = src.CriticalSpinAngle;
            AutoSetVoxelSizeAndMaxEdgeLength = src.AutoSetVoxelSizeAndMaxEdgeLength;

        }
    }

    /// <summary>
    /// Its defaults are separate from MeshCreationOptions2D: StripeOverlap 10 and CriticalTiltAngle
    /// 15 here, against 6 and 40 there, while CriticalSpinAngle is 5 in both.
    /// </summary>
    [Serializable]
    public class MeshCreationOptions2DScanDivision
    {
        public int StripeOverlap;
        public double CriticalTiltAngle;
        public double CriticalSpinAngle;

        public static MeshCreationOptions2DScanDivision Default => new MeshCreationOptions2DScanDivision();

        public MeshCreationOptions2DScanDivision()
        {
            SetDefaults();
        }

        public MeshCreationOptions2DScanDivision(MeshCreationOptions2DScanDivision source)
        {
            Set(source);
        }

        [OnDeserializing]
        private void SetDefaults(StreamingContext c = new StreamingContext())
        {
            StripeOverlap = 10;
            CriticalTiltAngle = 15;
            CriticalSpinAngle = 5;
        }

        public void Set(MeshCreationOptions2DScanDivision source)
        {
            StripeOverlap = source.StripeOverlap;
            CriticalTiltAngle = source.CriticalTiltAngle;
            CriticalSpinAngle = source.CriticalSpinAngle;
        }
    }


    /// <summary>
    /// Final-mesh settings. Default, the parameterless constructor and deserialization all start
    /// from the values in SetDefaults.
    /// </summary>
    [Serializable]
    public class MeshCreationOptionsFinalize
    {
        public double Tolerance;
        public double MinFacetEdgeLength;
        public int MaxFacetCount;
        public int RefineOptions;
        public int Reorganize;
        public double OutlierDeviation;

        public static MeshCreationOptionsFinalize Default
        {
            get
            {
                return new MeshCreationOptionsFinalize();
            }
        }

        public MeshCreationOptionsFinalize()
        {
            SetDefaults();
        }

        public MeshCreationOptionsFinalize(MeshCreationOptionsFinalize source)
        {
            Set(source);
        }

        /// <summary>
        /// With no access modifier this method is private, so only the constructor and the
        /// serializer can run it.
        /// </summary>
        [OnDeserializing()]
        void SetDefaults(StreamingContext c = new StreamingContext())
        {
            Tolerance = 0.001;
            MinFacetEdgeLength = 0.001;
            MaxFacetCount = 1500000;
            RefineOptions = 7;
            Reorganize = 1;
            OutlierDeviation = 0.2;
        }

        public void Set(MeshCreationOptionsFinalize source)
        {
            Tolerance = source.Tolerance;
            MinFacetEdgeLength = source.MinFacetEdgeLength;
            MaxFacetCount = source.MaxFacetCount;
            RefineOptions = source.RefineOptions;
            Reorganize = source.Reorganize;
            OutlierDeviation = source.OutlierDeviation;

        }

        /// <summary>
        /// Compares five of the six fields; MaxFacetCount is not compared, so objects that differ
        /// only in facet count are reported equal.
        /// </summary>
        public bool IsEqualTo(MeshCreationOptionsFinalize source)
        {
            if (Tolerance != source.Tolerance)
                return false;
            if (MinFacetEdgeLength != source.MinFacetEdgeLength)
                return false;
            if (RefineOptions != source.RefineOptions)
                return false;
            if (Reorganize != source.Reorganize)
                return false;
            if (OutlierDeviation != source.OutlierDeviation)
                return false;
            return true;
        }

    }

    /// <summary>
    /// Grid settings handed to CreatePassAccumulator and to ApplyMeshSettings. There is no Default
    /// property, so new instances come from a constructor.
    /// </summary>
    [Serializable]
    public class MeshCreationGridSettings
    {
        /// <summary>
        /// SettingsCompare returns these values; the explicit values 0 to 3 fix each member's
        /// integer value.
        /// </summary>
        public enum CompareOutcomes : int
        {
            needsStripeFiltering = 0,
            needsMiniGrids = 1,
            needsFinalize = 2,
            unknown = 3
        }

        public bool AutoGridSize;
        public double GridSize;
        public bool SmoothStripes;
        public bool Finalize;
        /// <summary>
        /// Neither SetDefaults nor the four-argument constructor assigns this field, so it stays
        /// false unless Set copies it or a caller assigns it.
        /// </summary>
        public bool DetectSharpFeatures;

        public MeshCreationGridSettings()
        {
            SetDefaults();
        }

        /// <summary>
        /// Does not run SetDefaults: the four given fields are set directly and DetectSharpFeatures
        /// keeps the bool default, false.
        /// </summary>
        public MeshCreationGridSettings(double gridSize, bool autoGridSize, bool smoothStripes, bool finalize)
        {
            AutoGridSize = autoGridSize;
            GridSize = gridSize;
            SmoothStripes = smoothStripes;
            Finalize = finalize;
        }

        public MeshCreationGridSettings(MeshCreationGridSettings src)
        {
            Set(src);
        }

        [OnDeserializing]
        public void SetDefaults(StreamingContext c = new StreamingContext())
        {
            AutoGridSize = true;
            GridSize = 0.02;
            SmoothStripes = true;
            Finalize = false;
        }

        /// <summary>
        /// Copies all five fields, including DetectSharpFeatures.
        /// </summary>
        public void Set(MeshCreationGridSettings src)
        {
            AutoGridSize = src.AutoGridSize;
            GridSize = src.GridSize;
            SmoothStripes = src.SmoothStripes;
            Finalize = src.Finalize;
            DetectSharpFeatures = src.DetectSharpFeatures;
        }


        /// <summary>
        /// Returns the first difference found, in priority order. Example: if SmoothStripes and
        /// GridSize both differ, the result is needsStripeFiltering. needsFinalize is returned only
        /// when Finalize goes from false here to true in other; the reverse, true to false, gives
        /// unknown. Equal settings also give unknown, as do differences only in AutoGridSize or
        /// DetectSharpFeatures, which are never compared.
        /// </summary>
        public CompareOutcomes SettingsCompare(MeshCreationGridSettings other)
        {
            if (SmoothStripes != other.SmoothStripes)
                return CompareOutcomes.needsStripeFiltering;
            if (GridSize != other.GridSize)
                return CompareOutcomes.needsMiniGrids;
            if ((Finalize != other.Finalize) && other.Finalize)
                return CompareOutcomes.needsFinalize;
            return CompareOutcomes.unknown;
        }
    }

    /// <summary>
    /// Settings for building a general mesh from points. The parameterless constructor applies
    /// MaxTriangleSize 0.05, SmallestHoleDiameter 0.25 and Finalize false.
    /// </summary>
    public class MeshCreationGeneralSettings
    {
        public double MaxTriangleSize;
        public double SmallestHoleDiameter;
        public bool Finalize;


        public MeshCreationGeneralSettings()
        {
            SetDefaults();
        }

        /// <summary>
        /// Sets the three fields directly without running SetDefaults first; every field is given
        /// here, so none is left unset.
        /// </summary>
        public MeshCreationGeneralSettings(double maxTriangleSize, double smallestHoleDiameter, bool finalize)
        {
            MaxTriangleSize = maxTriangleSize;
            SmallestHoleDiameter = smallestHoleDiameter;
            Finalize = finalize;
        }

        public MeshCreationGeneralSettings(MeshCreationGeneralSettings src)
        {
            Set(src);
        }


        public void Set(MeshCreationGeneralSettings src)
        {
            MaxTriangleSize = src.MaxTriangleSize;
            SmallestHoleDiameter = src.SmallestHoleDiameter;
            Finalize = src.Finalize;
        }

        [OnDeserializing]
        public void SetDefaults(StreamingContext c = new StreamingContext())
        {

            MaxTriangleSize = 0.05;
            SmallestHoleDiameter = 0.25;
            Finalize = false;
        }


    }

    /// <summary>
    /// Scan-pass accumulator options, split into stripe-filter, rough-mesh and final-mesh subsets.
    /// Callers compare the subsets separately to learn which stage a settings change affects.
    /// </summary>
    [Serializable]
    public class ScanPassAccumulatorOptions
    {
        // Filter is in play when rough mesh is not yet available, accumulating stripe data etc
        public static ScanPassAccumulatorOptions Default => new ScanPassAccumulatorOptions();

        public double ClippingPlaneOffset;

        public double ReducedCloudVoxelSize;

        public double SmallestHoleInPart;

        public double StripeFilterSmallestSegment;
        public bool StripeFilterUsesIncidentAngleLimit;
        public double StripeFilterIncidentAngleLimit;
        public bool StripeFilterSmoothes;
        public double StripeFilterSmoothingBasisDistance;
        public double StripeFilterSmoothingDeviation;

        // The rough mesh settings
        public double RoughMeshVoxelSize;
        public bool RoughMeshReducePasses;
        public double RoughMeshReductionTolerance;
        public bool RoughMeshStitchPasses;

        // Final mesh creation settings
        public double FinalMeshTolerance;
        public double DecimateToleranceFactor;
        public double FinalMinFacetEdgeLengthFactor;
        public double FinalOutlierDeviation;
        public int FinalMaxFacetCount;

        public ScanPassAccumulatorOptions()
        {
            SetDefaults();
        }

        public ScanPassAccumulatorOptions(ScanPassAccumulatorOptions src)
        {
            Set(src);
        }

        /// <summary>
        /// Sets all eighteen fields. Serializable data that lacks a field keeps the value set here,
        /// because this runs before deserialized values are written.
        /// </summary>
        [OnDeserializing]
        public void SetDefaults(StreamingContext c = new StreamingContext())
        {
            ClippingPlaneOffset = .1;
            SmallestHoleInPart = 0.2;
            StripeFilterUsesIncidentAngleLimit = true;
            StripeFilterIncidentAngleLimit = 60;
            StripeFilterSmoothes = true;
            StripeFilterSmoothingBasisDistance = 0.02;
            StripeFilterSmoothingDeviation = 0.001;
            StripeFilterSmallestSegment = 0.04;

            ReducedCloudVoxelSize = 0.02;

            RoughMeshVoxelSize = 0.05;
            RoughMeshReducePasses = false;
            RoughMeshReductionTolerance = 0.0005;
            RoughMeshStitchPasses = false;

            FinalMeshTolerance = 0.0001;
            DecimateToleranceFactor = 5;

            FinalOutlierDeviation = 0.01;
            FinalMaxFacetCount = 5000000;
            FinalMinFacetEdgeLengthFactor = 5;
        }

        /// <summary>
        /// Copies all eighteen fields, in groups matching the subsets below.
        /// </summary>
        public void Set(ScanPassAccumulatorOptions src)
        {
            StripeFilterUsesIncidentAngleLimit = src.StripeFilterUsesIncidentAngleLimit;
            StripeFilterIncidentAngleLimit = src.StripeFilterIncidentAngleLimit;
            StripeFilterSmoothes = src.StripeFilterSmoothes;
            StripeFilterSmoothingBasisDistance = src.StripeFilterSmoothingBasisDistance;
            StripeFilterSmoothingDeviation = src.StripeFilterSmoothingDeviation;
            StripeFilterSmallestSegment = src.StripeFilterSmallestSegment;

            ReducedCloudVoxelSize = src.ReducedCloudVoxelSize;

            RoughMeshVoxelSize = src.RoughMeshVoxelSize;
            RoughMeshReducePasses = src.RoughMeshReducePasses;
            RoughMeshReductionTolerance = src.RoughMeshReductionTolerance;
            RoughMeshStitchPasses = src.RoughMeshStitchPasses;

            ClippingPlaneOffset = src.ClippingPlaneOffset;
            SmallestHoleInPart = src.SmallestHoleInPart;

            FinalMeshTolerance = src.FinalMeshTolerance;
            DecimateToleranceFactor = src.DecimateToleranceFactor;

            FinalOutlierDeviation = src.FinalOutlierDeviation;

            FinalMaxFacetCount = src.FinalMaxFacetCount;
            FinalMinFacetEdgeLengthFactor = src.FinalMinFacetEdgeLengthFactor;
        }

        /// <summary>
        /// Compares all eighteen fields. ReducedCloudVoxelSize appears in none of the subset tests,
        /// so changing it alone makes this return false while all three subset tests return true.
        /// </summary>
        public bool IsEqualTo(ScanPassAccumulatorOptions src)
        {
            if (StripeFilterUsesIncidentAngleLimit != src.StripeFilterUsesIncidentAngleLimit)
                return false;

            if (StripeFilterIncidentAngleLimit != src.StripeFilterIncidentAngleLimit)
                return false;

            if (StripeFilterSmoothes != src.StripeFilterSmoothes)
                return false;

            if (StripeFilterSmoothingBasisDistance != src.StripeFilterSmoothingBasisDistance)
                return false;

            if (StripeFilterSmoothingDeviation != src.StripeFilterSmoothingDeviation)
                return false;

            if (StripeFilterSmallestSegment != src.StripeFilterSmallestSegment)
                return false;

            if (ReducedCloudVoxelSize != src.ReducedCloudVoxelSize)
                return false;

            if (RoughMeshVoxelSize != src.RoughMeshVoxelSize)
                return false;

            if (RoughMeshReducePasses != src.RoughMeshReducePasses)
                return false;

            if (RoughMeshReductionTolerance != src.RoughMeshReductionTolerance)
                return false;

            if (RoughMeshStitchPasses != src.RoughMeshStitchPasses)
                return false;

            if (ClippingPlaneOffset != src.ClippingPlaneOffset)
                return false;

            if (SmallestHoleInPart != src.SmallestHoleInPart)
                return false;

            if (FinalMeshTolerance != src.FinalMeshTolerance)
                return false;

            if (DecimateToleranceFactor != src.DecimateToleranceFactor)
                return false;

            if (FinalOutlierDeviation != src.FinalOutlierDeviation)
                return false;

            if (FinalMaxFacetCount != src.FinalMaxFacetCount)
                return false;
            if (FinalMinFacetEdgeLengthFactor != src.FinalMinFacetEdgeLengthFactor)
                return false;
            return true;
        }

        /// <summary>
        // This test fpr stripe filters this is defined by a subset and only controls the "stripe filtering" aka the accumualtor is determined completely by this subset
        /// the remaining paramaters get used by the rough mesh and the final mesh - and that determined if the final mesh needs changed or just the grid forced to rebuild  
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>

        public bool AreStripeFiltersEqual(ScanPassAccumulatorOptions src)
        {
            // Eight fields decide equality: ClippingPlaneOffset, SmallestHoleInPart and the six
            // StripeFilter fields. Changing only a rough-mesh or final-mesh value leaves this
            // true.
            if (ClippingPlaneOffset != src.ClippingPlaneOffset)
                return false;
            if (SmallestHoleInPart != src.SmallestHoleInPart)
                return false;
            if (StripeFilterUsesIncidentAngleLimit != src.StripeFilterUsesIncidentAngleLimit)
                return false;
            if (StripeFilterIncidentAngleLimit != src.StripeFilterIncidentAngleLimit)
                return false;
            if (StripeFilterSmoothes != src.StripeFilterSmoothes)
                return false;
            if (StripeFilterSmoothingBasisDistance != src.StripeFilterSmoothingBasisDistance)
                return false;
            if (StripeFilterSmoothingDeviation != src.StripeFilterSmoothingDeviation)
                return false;
            if (StripeFilterSmallestSegment != src.StripeFilterSmallestSegment)
                return false;

            return true;
        }

        /// <summary>
        /// Test to see if the parameters in this subset are equal
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public bool AreRoughMeshParamsEqual(ScanPassAccumulatorOptions src)
        {
            // Compares only the four RoughMesh fields. Example: changing RoughMeshReducePasses
            // alone makes this false, while AreFinalMeshParamsEqual stays true because it does not
            // check that field.
            if (RoughMeshVoxelSize != src.RoughMeshVoxelSize)
                return false;
            if (RoughMeshReducePasses != src.RoughMeshReducePasses)
                return false;
            if (RoughMeshReductionTolerance != src.RoughMeshReductionTolerance)
                return false;
            if (RoughMeshStitchPasses != src.RoughMeshStitchPasses)
                return false;
            return true;
        }

        /// <summary>
        /// Test to see if the parameters in this subset are equal
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public bool AreFinalMeshParamsEqual(ScanPassAccumulatorOptions src)
        {
            // Compares RoughMeshVoxelSize and RoughMeshReductionTolerance as well as the five
            // final-mesh fields. A change to either rough field therefore makes both this test and
            // AreRoughMeshParamsEqual report a difference. Changes to RoughMeshReducePasses or
            // RoughMeshStitchPasses are not seen here.
            if (RoughMeshVoxelSize != src.RoughMeshVoxelSize)
                return false;
            if (RoughMeshReductionTolerance != src.RoughMeshReductionTolerance)
                return false;
            if (FinalMeshTolerance != src.FinalMeshTolerance)
                return false;
            if (DecimateToleranceFactor != src.DecimateToleranceFactor)
                return false;
            if (FinalOutlierDeviation != src.FinalOutlierDeviation)
                return false;
            if (FinalMaxFacetCount != src.FinalMaxFacetCount)
                return false;
            if (FinalMinFacetEdgeLengthFactor != src.FinalMinFacetEdgeLengthFactor)
                return false;
            return true;
        }
    }
}
