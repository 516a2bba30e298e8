namespace GARSALIA.Data.Metrology
{
    // Prescribed-slot ids (Cubby.ChildTag values). They are saved with a project, so a value never
    // changes once given. Within one toy's class hierarchy they are unique and avoid the literal
    // ids in use there (42 and 53 on every MetrologyBuildingToy, 29 the GD&T bucket). Shared
    // meanings keep one number across toys: 1 inputs, 2 nominal, 3 actual/measured, 4 instrument,
    // 9/10/11 primary axis/secondary axis/origin, 13/14 the held data, 18 frame, 20 features,
    // 30 reference, 31 vector group, 37 colored cloud.

    /// <summary>Slots of an Alignment.</summary>
    public static class def
    {
        public static class PrescChildTypeIds
        {
            public const int NominalTargets = 2;
            public const int MeasuredTargets = 3;
            public const int Instrument = 4;
            public const int Frame = 18;
            public const int VectorGroup = 31;
            public const int Relationships = 32;
            public const int GuideTargets = 33;
            public const int ColoredCloud = 37;
        }
    }

    /// <summary>The alignment relationship's input slot (the Alignment's Relationships slot).</summary>
    public static class ToyContainerEct
    {
        public static class PurposeCode
        {
            public const int Alignment_Relationship_Input = def.PrescChildTypeIds.Relationships;
        }
    }

    /// <summary>Slots of a Construction.</summary>
    public static class NoSaveConstants
    {
        public const int HolderIDInputBucket = 1;
        public const int HolderIDNominal = 2;
        public const int HolderIDActualObject = 3;
        public const int HolderIDFilterGeometry = 5;
        public const int HolderIDComputedNominal = 6;
        public const int HolderID_FitVectors = 31;
        public const int HolderID_NominalToActualVectors_1 = 34;
        public const int HolderID_NominalToActualVectors_2 = 35;
        public const int HolderIDFeatureExtractionCloud = 37;
    }

    /// <summary>Slots of an InputBucket, a CalloutToy (and CalloutRegionalValueToy) and a WatchWindowToy.</summary>
    public enum StockChildIds
    {
        Inputs = 1,
        PrimaryAxis = 9,
        SecondaryAxis = 10,
        Origin = 11,
        Data = 13,
        Location = 14,
        Measurement = 15,
        CutPlaneBucket = 16,
        FrameOfRef = 18,
        CAD = 30,
    }

    /// <summary>The frame wizard's axis and origin buckets inside its input bucket.</summary>
    public enum FrameWizardContainerIndex
    {
        PrimaryAxis = StockChildIds.PrimaryAxis,
        SecondaryAxis = StockChildIds.SecondaryAxis,
        Origin = StockChildIds.Origin,
    }

    /// <summary>Slots of a CloudBundle.</summary>
    public enum ECubbyIndices
    {
        ScanBucketCloudBundle = 1,
        ClippingBucketCloudBundle = 2,
        VoxelizedCloudCloudBundle = 3,
        MeshOutputCloudBundle = 7,
        FinalMeshCloudBundle = 8,
        GridCloudCloudBundle = 48,
    }

    /// <summary>Slots of a CrossSectionAnalysis.</summary>
    public enum SpecialChildrenId
    {
        InputMeasurementAssembly = StockChildIds.Measurement,
        InputPlaneAssembly = StockChildIds.CutPlaneBucket,
        InputCutBucket = 20,
        InputCadAssembly = StockChildIds.CAD,
    }

    /// <summary>Slots of a PointGroupMeasurement.</summary>
    public static class AgentData
    {
        public const int checkBucket = 1;
        public const int instrument = 4;
        public const int referenceBucket = 30;
    }

    /// <summary>Slot of a Node holding its replicas.</summary>
    public static class NodeNames
    {
        public const int Replicas = 1;
    }

    /// <summary>Tag of the measurement cycles held in a PointGroupMeasurement's check bucket.</summary>
    public static class CycleBucket
    {
        public const int kCycle = 19;
    }

    /// <summary>Slot of a TargetToy holding its observations.</summary>
    public enum TargetReservedCubbyType
    {
        OBSERVATIONS = 5,
    }

    /// <summary>Slot of a PlayJumpInstrument holding the instrument jumped to.</summary>
    public enum PlayJumpInstrumentReservedCubbyType
    {
        JUMP_DESTINATION = 4,
    }

    /// <summary>Slot of a CADFeatureToy holding its CAD model.</summary>
    public enum InferenceEngineToyPrepCubbyId
    {
        CADToy = 12,
    }

    /// <summary>
    /// Slots shared by the GD&amp;T checks, drawings and the UI. The datum buckets of a check go by
    /// several names (datums, datum and modifier, composite buckets A/B/C): one slot each.
    /// </summary>
    public enum PrescribedChild
    {
        PrimaryBucketOrCoordinateSystemContainer = StockChildIds.PrimaryAxis,
        SecondaryBucketInComposite = StockChildIds.SecondaryAxis,
        OriginBucketInComposite = StockChildIds.Origin,
        Shown = 15,
        Hidden = 16,
        PrimaryDatums = 22,
        SecondaryDatums = 23,
        TertiaryDatums = 24,
        PrimaryDatumAndModifier = PrimaryDatums,
        SecondaryDatumAndModifier = SecondaryDatums,
        TertiaryDatumAndModifier = TertiaryDatums,
        DatumPrimaryBucket = PrimaryDatums,
        DatumSecondaryBucket = SecondaryDatums,
        DatumTertiaryBucket = TertiaryDatums,
        GdtCompDatumBucketA = PrimaryDatums,
        GdtCompDatumBucketB = SecondaryDatums,
        GdtCompDatumBucketC = TertiaryDatums,
        CheckCompositeRunoutPrimaryToy = 25,
        CheckCompositeRunoutSecondaryToy = 26,
        DirectionFeatures = 27,
        CheckCompositeRunoutTertiaryToy = 28,
        GdtBucket = 29,
        PrincipleAxisDirection = 31,
        InstrumentConfiguration = 39,
        DetailedFeatureFolders = 40,
    }
}
