/* ==========================================================================
   Class  : IMInputParameter
   Prefix : M
   ==========================================================================
   Comments : Managed IMInputParameter Interface
   ========================================================================== */
using System;
using ZalviRio.Back;
using ZalviRio.General;
using ZalviRio.Cloud;
using ZalviRio.Math;

namespace ZalviRio.Feature.VWMM
{
    /// <summary>
    /// Numeric values cross into the native kernel as int, so renumbering or reordering members
    /// changes which processing is run. Append new processings at the end.
    /// </summary>
    public enum MProcessingName : int
    {
        /// <summary>
        /// Zero is the undefined state, so a default-initialised field reads as "no processing
        /// chosen".
        /// </summary>
        VW_PROCESSING_UNDEFINIED = 0,
        VW_PROCESSING_AA = 1, // Diameter on opposite sides
        VW_PROCESSING_AC = 2, // Diameter on cylinder
        VW_PROCESSING_BA = 3, // Length on opposite sides
        VW_PROCESSING_BB = 4, // Length on opposite sides with external surface
        VW_PROCESSING_BC = 5, // Length on opposite sides with large external surface
        VW_PROCESSING_BD = 6, // Profile on opposite sides
        VW_PROCESSING_BF = 7, // Profile on opposite sides with plane surface
        VW_PROCESSING_BG = 8, // Profile on opposite sides with large plane surface
        VW_PROCESSING_BH = 9, // Profile on opposite sides with cylinder surface
        VW_PROCESSING_BM = 10, // Profile on opposite symmetric sides
        VW_PROCESSING_BN = 11, // Profile on opposite symmetric sides with plane surface
        VW_PROCESSING_BO = 12, // Profile on opposite symmetric sides with large plane surface
        VW_PROCESSING_BP = 13, // Profile on opposite symmetric sides with cyclinder surface
        /// <summary>
        /// This member sits between BP and CAnm and has its own value. Value order does not follow
        /// letter order, so never derive one member from another by arithmetic.
        /// </summary>
        VW_PROCESSING_BK = 14, // Compute Delta Length DC - DB
        /// <summary>
        /// The nm and m variants come in consecutive pairs from here to IIm, nm always on the odd
        /// value. Treat them as distinct processings even when their comments are identical.
        /// </summary>
        VW_PROCESSING_CAnm = 15, // Radius on cylinder
        VW_PROCESSING_CAm = 16, // Radius on cylinder
        VW_PROCESSING_CBnm = 17, // Radius on external surface
        VW_PROCESSING_CBm = 18, // Radius on external surface
        VW_PROCESSING_CDnm = 19, // Radius on large external surface
        VW_PROCESSING_CDm = 20, // Radius on large external surface
        VW_PROCESSING_DGnm = 21, // Radius on cylinder
        VW_PROCESSING_DGm = 22, // Radius on cylinder
        VW_PROCESSING_DHnm = 23, // Radius on external surface
        VW_PROCESSING_DHm = 24, // Radius on external surface
        VW_PROCESSING_DInm = 25, // Radius on large external surface
        VW_PROCESSING_DIm = 26, // Radius on large external surface
        VW_PROCESSING_EGnm = 27, // Radius on cylinder
        VW_PROCESSING_EGm = 28, // Radius on cylinder
        VW_PROCESSING_EHnm = 29, // Radius on external surface
        VW_PROCESSING_EHm = 30, // Radius on external surface
        VW_PROCESSING_EInm = 31, // Radius on large external surface
        VW_PROCESSING_EIm = 32, // Radius on large external surface
        VW_PROCESSING_GAnm = 33, // Angle on cylinder
        VW_PROCESSING_GAm = 34, // Angle on cylinder
        VW_PROCESSING_GBnm = 35, // Angle on external surface
        VW_PROCESSING_GBm = 36, // Angle on external surface
        VW_PROCESSING_GDnm = 37, // Angle on large external surface
        VW_PROCESSING_GDm = 38, // Angle on large external surface
        VW_PROCESSING_HAnm = 39, // Angle on cylinder
        VW_PROCESSING_HAm = 40, // Angle on cylinder
        VW_PROCESSING_HBnm = 41, // Angle on external surface
        VW_PROCESSING_HBm = 42, // Angle on external surface
        VW_PROCESSING_HDnm = 43, // Angle on large external surface
        VW_PROCESSING_HDm = 44, // Angle on large external surface
        VW_PROCESSING_IGnm = 45, // Angle on cylinder
        VW_PROCESSING_IGm = 46, // Angle on cylinder
        VW_PROCESSING_IHnm = 47, // Angle on external surface
        VW_PROCESSING_IHm = 48, // Angle on external surface
        VW_PROCESSING_IInm = 49, // Angle on large external surface
        VW_PROCESSING_IIm = 50, // Angle on large external surface
        /// <summary>
        /// Members LA to LEH work on cross sections of cylindrical or conical features, either one
        /// feature or a pair of features.
        /// </summary>
        VW_PROCESSING_LA = 51, // Distance between cross sections of a same cylindrical or cone feature
        VW_PROCESSING_LB = 52, // Distance between cross sections of identical cylindrical or cone feature 1 and feature 2
        VW_PROCESSING_LC = 53, // Parallelism between cross sections of a same cylindrical feature
        VW_PROCESSING_LD = 54, // Parallelism between cross sections of identical cylindrical feature 1 and feature 2
        VW_PROCESSING_LE = 55, // Angle between cross sections of a same conial feature
        VW_PROCESSING_LF = 56, // Angle between cross sections of identical conial feature 1 and feature 2
        VW_PROCESSING_LG = 57, // Angle between cross sections of a same conial feature
        VW_PROCESSING_LH = 58, // Angle between cross sections of identical conical feature 1 and feature 2
        VW_PROCESSING_LEH = 59, // Angle between cross sections of div distinct conical features 1 and feature 2
        VW_PROCESSING_MA = 60, // Angle conique d'ouverture
        VW_PROCESSING_MB = 61, // Diameter à la base (dans l'axe ou sur la base)
        VW_PROCESSING_MC = 62, // Moyen d'un cone
        VW_PROCESSING_NA = 63, // Profil d'un cône sur la distance normale utile (jauges diverses pour cône)
        VW_PROCESSING_VA = 64, // Concentricite used to process Straighteness and Concentricity in a unified method
        VW_PROCESSING_VC = 65, // Concentricite PROCESSING
        VW_PROCESSING_MD = 66, // Diameter sur cylindre
        EXPECTING_COMPARISON_CIRCLE = 67,
        EXPECTING_COMPARISON_ROUND_SLOT = 68,
        EXPECTING_COMPARISON_SQUARE_SLOT = 69,
    };

    /// <summary>
    /// Values are the NA computation cases read through VW_COMPUTATION_STRATEGY_FG_NA_CASE, so they
    /// must stay 0, 1 and 2.
    /// </summary>
    public enum MFlushNaTypeId : int
    {
        NA_CASE_A = 0,
        NA_CASE_B = 1,
        NA_CASE_C = 2
    };

    /// <summary>
    /// Values are the MA computation cases read through VW_COMPUTATION_STRATEGY_FG_MA_CASE. They
    /// keep the same 0-based numbering as the NA cases.
    /// </summary>
    public enum MGapMaTypeId : int
    {
        MA_CASE_A = 0,
        MA_CASE_B = 1,
        MA_CASE_C = 2
    };

    /// <summary>
    /// Static services are kept on a separate interface so they can be reached without an
    /// IMInputParameter instance.
    /// </summary>
    public interface IMInputParameterStatic
    {
        string LogFormat(string iFormat);
    }


    /// <summary>
    /// Wraps a native parameter object and is IDisposable. Callers own each instance and must
    /// dispose it to release the native side.
    /// </summary>
    public interface IMInputParameter : IWrapper, IDisposable
    {
        /// <summary>
        /// Log all input parameter in the report file
        /// This method should be called at the end of the fetch of the input parameters
        /// </summary>
        void LogParameters();
        /// <summary>
        /// Set input parameters for development (for debug only)
        /// WARNING : should only be used for DEBUG
        /// </summary>
        void DefineForDebug();
        /// <summary>
        /// Use default directory as output directory for debug
        /// WARNING : should only be used for DEBUG
        /// </summary>
        void UseDefaultOutputDir();
        /// <summary>
        /// log message of level error into the report file
        /// </summary>
        void LogError(string iMessage);
        /// <summary>
        /// log message of level warning into the report file
        /// </summary>
        void LogWarning(string iMessage);
        /// <summary>
        /// log message of level info into the report file
        /// </summary>
        void LogInfo(string iMessage);
        /// <summary>
        /// log message of level debug into the report file
        /// </summary>
        void LogDebug(string iMessage);
        /// <summary>
        /// Update and create output directory, in order to group all outputs into a same directory
        /// If flag VW_GLOBAL_STRATEGY__CREATE_SPECIFIC_SUBFOLDER is TRUE :
        ///  - iFeatureName is added to the output directory
        ///  - The output directory is created if needed
        /// </summary>
        void UpdateAndCreateOutputDirectory(string iFeatureName);
        /// <summary>
        /// Get the full path of the report file, in UCS2 encoding (UTF16 with BOM).
        /// </summary>
        string GetLogFilePath();
        /// <summary>
        /// Resets parameters to their defaults. Passing true asks to keep additional data set
        /// through SetAdditionalData, and the default false discards it.
        /// </summary>
        void SetDefaultValues(bool iNeedToKeepAdditionalDataIfPresent = false);
        /// <summary>
        /// Are mandatory parameters found ?
        /// </summary>
        bool AreMandatoryParametersAvailable();
        /// <summary>
        /// Is parameter <param name="iInputParameterId"> present in Input Parameter Object ?
        /// </summary>
        bool IsParameterMissing(MInputParameterId iInputParameterId);
        /// <summary>
        /// IsParameterMissing and IsParameterDefined are separate queries. Do not assume one is
        /// simply the negation of the other.
        /// </summary>
        bool IsParameterDefined(MInputParameterId iInputParameterId);
        /// <summary>
        /// Set the input parameter VW_GLOBAL_STRATEGY__PROCESSING_NAME
        /// Since this parameter is present in almost all measures, an helper is provided
        /// WARNING :The parameter is no more considered as mandatory
        /// </summary>
        void SetProcessingName(MProcessingName iProcessingName);
        /// <summary>
        /// Set additional geometrical data (optional data) that can be use in addition to the input cloud that is used for contoller.
        /// 
        /// These data are not used for processing, but only to log its coordinates in the report file and to make visualization.
        /// 
        /// STRONG LIMITATIONS :
        ///  - Should not be too big (logging into the report file, visualization).
        ///  - No fetch of master data if formats do not match ?
        ///  - Not possible to check additional data, or to bind parameter VW_GEOMETRICAL_STRATEGY__USE_ADDITIONAL_DATA to TRUE/FALSE.
        /// </summary>
        void SetAdditionalData(IMGCloud iAdditionalData);
        /// <summary>
        /// Each overload stores a typed value under the key. The overload must match the type the
        /// key documents (bool, int, double, string or vector), and the value must be read back
        /// with the matching Get method.
        /// </summary>
        void SetValue(MInputParameterId iKey, bool iValue);
        void SetValue(MInputParameterId iKey, int iValue);
        void SetValue(MInputParameterId iKey, double iValue);
        /// <summary>
        /// This overload takes its string as an out argument, unlike the other setters.
        /// </summary>
        void SetValue(MInputParameterId iKey, out string iValue);
        void SetValue(MInputParameterId iKey, string iValue);
        void SetValue(MInputParameterId iKey, MGVectorT <double> iValue);
        /// <summary>
        /// Removes the key, so later presence checks will report it as missing.
        /// </summary>
        void UnSetValue(MInputParameterId iKey);
        /// <summary>
        /// Writes the value only when the key is absent, so an explicit earlier setting is kept.
        /// </summary>
        void SetValueIfMissing(MInputParameterId iKey, bool iValue);
        /// <summary>
        /// Counterpart of SetAdditionalData.
        /// </summary>
        void UnSetAdditionalData();
        /// <summary>
        /// Reads back VW_GLOBAL_STRATEGY__PROCESSING_NAME as the enum that SetProcessingName
        /// writes.
        /// </summary>
        MProcessingName GetProcessingName();
        //---- Interface _get ----
        bool GetBooleanValue(MInputParameterId iParameterId);
        /// <summary>
        /// The typed getters must be called with the type the parameter was stored as.
        /// </summary>
        int GetIntValue(MInputParameterId iParameterId);
        double GetDoubleValue(MInputParameterId iParameterId);
        string GetStringValue(MInputParameterId iParameterId);
        MGVectorT<double> GetVectorValue(MInputParameterId iParameterId);

    }

    /// <summary>
    /// Ids are passed to native code as int, so existing values must not change. VW_INTERNAL is
    /// deliberately far from the contiguous 0 to 50 range.
    /// </summary>
    public enum MInputParameterId : int
    {
        // Point cloud extraction strategy
        VW_CLOUD_EXTRACTION_STRATEGY__USE_COMPLETE_CLOUD = 0, // BOOL_YES : Whole point cloud is considered for computation / BOOL_NO : only points located around feature get expected points are considered for computation. In this case,  sphere size is used to extract point cloud located around expected point
        /// <summary>
        /// Used only when USE_COMPLETE_CLOUD is BOOL_NO. It is the radius of the sphere that
        /// extracts points around each expected point.
        /// </summary>
        VW_CLOUD_EXTRACTION_STRATEGY__SPHERE_SIZE = 1, // case VW_CLOUD_EXTRACTION_STRATEGY__USE_COMPLETE_CLOUD is TRUE (BOOL_NO), radius of the sphere that will be used to extract points of point cloud located around the feature (generally standard deviation of the noise of point cloud)

        // Computation strategy
        VW_COMPUTATION_STRATEGY__MIN_POINT_CLOUD_SIZE = 2, // minimum point cloud size that is required to proceed to results computation. If not respected, error VW_EXIT_CODE__NOT_ENOUGH_POINTS_TO_PROCESS returned
        /// <summary>
        /// The leading marker encodes unit, default and range as *[unit][default] followed by
        /// |range=[min][max]. Here that reads as mm, default 0.03, range 0 to +INF.
        /// </summary>
        VW_COMPUTATION_STRATEGY__MAX_AVERAGE_DISTANCE = 3, // *[mm][0].03[] maximum deviation between the expected feature (cloud, core or spline) and the ideal feature generateds beginning of the algorithm. If not respected, error VW_EXIT_CODE__TOO_SPARSE_INPUT_DATA is returned. WARNING : value corresponds to the mesure variability (bt x2,5) and not to the mesure uncertainty.|range=[0][+INF]
        /// <summary>
        /// A percentage from 0 to 100, with a default of 50.
        /// </summary>
        VW_COMPUTATION_STRATEGY__MIN_PERCENTAGE_OF_POINT_REPARTITION = 4, // *[0][50] minimum percentage of feature points that define a side (to evaluate Sp and Sk) or opposite sides of cloud (to evaluate profils)|range=[0][100]
        /// <summary>
        /// A value of -1 is the default, meaning no explicit maximum point spacing is given.
        /// </summary>
        VW_COMPUTATION_STRATEGY__MAX_DISTANCE_PT_PT = 5, // *[mm][-1] maximum distance between two neighbouring points of the cloud. Used to create a mesh
        VW_COMPUTATION_STRATEGY__OFFSET_ALIGNMENT = 6, // *[][0.75] Offset to use for the sections alignment|range=[1][2]
        VW_COMPUTATION_STRATEGY__REDUCE_POINT_CLOUD = 7, // *[][1] Reduce the point cloud to generate smaller sections|range=[1][INF]
        VW_COMPUTATION_STRATEGY__MAX_DEVIATION = 8, // *[][10] Maximum allowed deviation between two alignments|range=[0][100]
        /// <summary>
        /// A value of -1 means the radius is derived from the gap width, for example H1 = 4 mm
        /// gives R1 = abs(4/2) = 2 mm.
        /// </summary>
        VW_COMPUTATION_STRATEGY__R1 = 9, // *[mm][-1] Radius of first circle of envelop set (-1 means that radii will be computed from gap dimensions R1 = abs(H1/2))
        /// <summary>
        /// Same rule as R1, applied to H2.
        /// </summary>
        VW_COMPUTATION_STRATEGY__R2 = 10, // *[mm][-1] Radius of first circle of envelop set (-1 means that radii will be computed from gap dimensions R2 = abs(H2/2))
        /// <summary>
        /// Same rule as R1, applied to H3.
        /// </summary>
        VW_COMPUTATION_STRATEGY__R3 = 11, // *[mm][-1] Radius of first circle of envelop set (-1 means that radii will be computed from gap dimensions R3 = abs(H3/2))
        /// <summary>
        /// Same rule as R1, applied to H4.
        /// </summary>
        VW_COMPUTATION_STRATEGY__R4 = 12, // *[mm][-1] Radius of first circle of envelop set (-1 means that radii will be computed from gap dimensions R4 = abs(H4/2))
        /// <summary>
        /// Read only when R1 is left at -1. R1, R2, R3 and R4 pair with H1, H2, H3 and H4 by index.
        /// </summary>
        VW_COMPUTATION_STRATEGY__H1 = 13, // *[mm][-1] Width of first gap (used only if R1 not defined, then standard value = R1/2)
        /// <summary>
        /// Read only when R2 is left at -1.
        /// </summary>
        VW_COMPUTATION_STRATEGY__H2 = 14, // *[mm][-1] Widht of second gap (same criteria as H1, standard value = R2/2)
        /// <summary>
        /// Read only when R3 is left at -1.
        /// </summary>
        VW_COMPUTATION_STRATEGY__H3 = 15, // *[mm][-1] Width of third gap (same criteria as H1, standard value = R3/2)
        /// <summary>
        /// Read only when R4 is left at -1.
        /// </summary>
        VW_COMPUTATION_STRATEGY__H4 = 16, // *[mm][-1] Width of fourth gap (same criteria as H1, standard value = R4/2)
        VW_COMPUTATION_STRATEGY__FEATURE_ELEVATION = 17, // *[mm] Distance between the nominal feature and the drawn parallel line (used to define corresponding target translation)
        VW_COMPUTATION_STRATEGY__IS_A_FLIPPED_CONTOUR = 18, // *[][BOOL_YES] BOOL_YES = is a flipped contour, BOOL_NO = not a flipped contour
        VW_COMPUTATION_STRATEGY__MAX_NUMBER_OF_ITERATION = 19, // *[0][50]
        /// <summary>
        /// The stop threshold for the iterative process. Iteration ends when two consecutive
        /// iso-distance results differ by less than this, or when MAX_NUMBER_OF_ITERATION is
        /// reached.
        /// </summary>
        VW_COMPUTATION_STRATEGY__MAX_DEVIATION_BETWEEN_NOMINAL_AND_COMPUTED_FEATURES = 20, // *[mm][0.0000001] Distance between two consecutives iso distance computation in order to stop the iterative process|range=[0][+INF]
        /// <summary>
        /// A vector parameter, so it is set with the MGVectorT overload. The default is the zero
        /// translation.
        /// </summary>
        VW_COMPUTATION_STRATEGY__INITIAL_TARGET_TRANSLATION = 21, // *[] Target translation used as the first input of the algorithm|default={0.;0.;0.}
        VW_COMPUTATION_STRATEGY__OFFSET_PROBING_POINT = 22, // *[mm][0.25] The feature probe is performed on a slice of point cloud between zero and this value
        VW_COMPUTATION_STRATEGY__NOMINAL_PLANE_NORMAL = 23, // *[] AC plane normal vector in case of a minor diameter
        VW_COMPUTATION_STRATEGY__SAFETY_RATIO = 24, // *[][2] It is used for the envelope set definition
        VW_COMPUTATION_STRATEGY__MIN_SHAPE_COMPATIBILITY_RATIO = 25, // *[][0.8] Minimum shape compatibility between envelope sets
        VW_COMPUTATION_STRATEGY__CLEANING_DISTANCE = 26, // *[][3] Used to clean the inner data on cylinder
        /// <summary>
        /// A value of -1 disables it. Any other value applies only in the axis case.
        /// </summary>
        VW_COMPUTATION_STRATEGY__NOISY_DATA = 27, // *[-1][-1] Only used in case of axe (value != -1)
        VW_COMPUTATION_STRATEGY__IS_INNER_FEATURE = 28, // *[][BOOL_NO] TRUE if we want to compute an inner feature is a the point cloud contains points out of the material
        VW_COMPUTATION_STRATEGY__DO_NOT_FILTER_CLOUD = 29, // Specific parameter of MD because I implemented the processing inside mesure.
        VW_COMPUTATION_STRATEGY__NEED_TO_FORCE_BEST_FIT_NORMAL = 30, // *[][BOOL_NO] On some bad data choose the best normal tu compute envelop. Used on F2 profile check.
        VW_COMPUTATION_STRATEGY_FG_COMPUTE_ACTUAL_ON_MESH = 31, // Bool option to use triangle mesh to compute the actual location on the section of the cloud
        VW_COMPUTATION_STRATEGY_FG_TOTAL_THICKNESS_FOR_ACTUAL_SECTION = 32, // Option to compute a complete thickness and not a visible thickness. It allow to compute the ovalisation like.
        /// <summary>
        /// Holds an MFlushNaTypeId value as int, from 0 to 2.
        /// </summary>
        VW_COMPUTATION_STRATEGY_FG_NA_CASE = 33, // *[][0] NA Computation case. 0 : classic, 1 : b1 reverse curvature, 2 : min definition central point in MC
        VW_COMPUTATION_STRATEGY_FG_NA_OFFSET = 34, // *[][2] NA correlation radius for central point definition
        /// <summary>
        /// Holds an MGapMaTypeId value as int.
        /// </summary>
        VW_COMPUTATION_STRATEGY_FG_MA_CASE = 35, // *[][0] MA Computation case. 0 : classic, 2 : min definition central point in MC
        VW_COMPUTATION_STRATEGY_FG_MA_OFFSET = 36, // *[][2] MA correlation radius for central point definition
        /// <summary>
        /// Holds an MProcessingName value. SetProcessingName and GetProcessingName wrap this key.
        /// </summary>
        VW_GLOBAL_STRATEGY__PROCESSING_NAME = 37, // *[][UNDEFINIED] Validity strategy to use during algorithm
        VW_GLOBAL_STRATEGY__ALWAYS_DUMP_INITIAL_DATA = 38, // *[][BOOL_YES] Whether to dump or not the input data inside a file
        VW_GLOBAL_STRATEGY__ALWAYS_DUMP_INTERMEDIATE_DATA = 39, // *[][BOOL_YES] Whether to dump or not the intermediate created data or feature inside a file(if --always-dump-initial-data is specified in command line)
        VW_GLOBAL_STRATEGY__ALWAYS_DUMP_RESULTS = 40, // *[][BOOL_YES] Whether to dump or not the final results inside a file(if --always-dump-initial-data is specified in command line)
        VW_GLOBAL_STRATEGY__KEEP_DATA_IN_CASE_OF_ERROR = 41, // *[][BOOL_NO] Whether to create output files when all computation are properly done (if --keep-data-in-case-of-error is specified in command line)
        VW_GLOBAL_STRATEGY__KEEP_PROCESSED_INPUT = 42, // *[][BOOL_NO] Whether to keep the processed input (point cloud) or not
        VW_GLOBAL_STRATEGY__LOG_LEVEL = 43, // *[][ERROR] Allow to manage the verbose level
        VW_GLOBAL_STRATEGY__LOG_IN_FILE = 44, // *[][BOOL_YES] Force logs in a file
        VW_GLOBAL_STRATEGY__LOG_ON_CONSOLE = 45, // *[][BOOL_YES] Force logs in the console : Warning : deactivated on windows
        VW_GLOBAL_STRATEGY__DEBUG_MODE = 46, // *[][BOOL_NO] Experimental option
        /// <summary>
        /// A value of -1 is the default, and UpdateAndCreateOutputDirectory may replace it.
        /// </summary>
        VW_GLOBAL_STRATEGY__OUTPUT_DIRECTORY = 47, // *[][-1] Define the output directory where are written the log file and optionnal .b3d file
        /// <summary>
        /// Factorization of the command process a propal :
        /// At the beginning of every propal command SHELL or platform :
        /// - VW_GLOBAL_STRATEGY__ALWAYS_DUMP_INITIAL_DATA, SET to TRUE, Indicates directory for .b3d files (adbf equivalent)
        /// - VW_GLOBAL_STRATEGY__KEEP_PROCESSED_INPUT, SET to TRUE, indicates directory for c3d file (to be able to replay the propal)
        /// - VW_GLOBAL_STRATEGY__OUTPUT_DIRECTORY is ALWAYS updated. All associated files are created in a specific SUBFOLDER. Subfolder name corresponds to feature name to be processed (in propal, this can be a sub-compound).
        /// - It is not needed to specify inside every command line value VW_GLOBAL_STRATEGY__OUTPUT_DIRECTORY, since a default value is provided
        /// 
        /// By default (USER values for example ), VW_GLOBAL_STRATEGY__CREATE_SPECIFIC_SUBFOLDER is set to FALSE.
        /// 
        /// CORNER CASE with _NotProbedcase :
        /// - In this case, VW_GLOBAL_STRATEGY__OUTPUT_DIRECTORY is not updated. Correspondign .c3d file can overwritten.
        /// - To avoid this situation, platform or SHELL should update the directory before calling the propal.
        /// </summary>
        VW_GLOBAL_STRATEGY__CREATE_SPECIFIC_SUBFOLDER = 48, // *[][BOOL_NO] Whether to create a subfolder in the output directory to keep independents all creation and log file
        /// <summary>
        /// Kept so that B3D files containing this id still load.
        /// </summary>
        VW_GLOBAL_STRATEGY__FORCE_COMPUTATION = 49, //*[] Not used, only for B3D retrocompatibility
        VW_GLOBAL_STRATEGY__ACCURATE_CALCULATION = 50, //*[][BOOL_NO] Replace mean point tolerance calculation through the sharp calculation
        MIN_GAP = 51,
        MAX_GAP = 52,
        EXPECTING_DISPLAY_OUTLIERS = 53,
        EXPECTING_RECOMPUTE = 54,
        /// <summary>
        /// A flag value kept far outside the contiguous parameter range.
        /// </summary>
        VW_INTERNAL = 1000, // *[][BOOL_NO] FLAG : For internal use only
    }

}
