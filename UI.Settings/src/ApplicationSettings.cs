/*
 * Holds application-wide preferences for tolerances, display sizes, geometry extraction, autosave,
 * RMS sampling and units, and carries them across sessions through custom ISerializable
 * serialization. A new instance and a deserialized one both start by running LoadDefaults.
 * LoadDefaults sets each value through its property setter and then calls ApplyUnitBasedDefaults
 * to derive length tolerances from the chosen length unit. Deserialization reads the stored
 * FileSchema first and uses it to translate older layouts; OnDeserialized then fixes up schema 0
 * data and stamps the current schema. Many setters publish aggregator events or push settings to
 * all facades, and these can fire while an instance is still being built.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Settings;
using UI.Localization;
using UI.Settings.Base;

namespace UI.Settings
{
    /// <summary>
    /// Settings profile of the application type, persisted through GetObjectData and the protected
    /// deserializing constructor, so adding a field means adding a matching key in both places.
    /// </summary>
    [SettingAttribute(SettingType.Application)]
    [Serializable]
    public class ApplicationSettings : OverwriteSettingsProfile<ApplicationSettings>, IManuallySave, ISerializable, IDisplayFormatter
    {

        #region Default Constant Values

        /// <summary>
        /// Default sewing tolerance, applied by LoadDefaults and also forced back in by
        /// OnDeserialized when the loaded data has FileSchema 0.
        /// </summary>
        private const double _defaultSewingToleranceInches_2017_11_20 = 0.00393701;
        /// <summary>
        /// Evaluates to 0.000025; LoadDefaults assigns it to GeomExtractMaxTol, and
        /// ApplyUnitBasedDefaults does not change it.
        /// </summary>
        private const double _defaultGeomExtractMaxTol = 0.0025 / 100;

        #endregion Default Constant Values

        #region Private Members

        /// <summary>
        /// Starts true for every instance, is written under the key "firstTimeLoad" and read back
        /// on load; LoadDefaults never assigns it, so resetting to defaults leaves it as it was.
        /// </summary>
        bool firstTimeLoad = true;
        
        private bool _voxelizeNewClouds;
        private CadExtractionMode _cadExtractionMode; // (enum) From geomtool extraction mode. Called "CloudConstructDetectionChoice" in .json in VM1
        private string _extractFromCloudMode;         // (string) Used in From Cloud extraction. Called "ExtractFromCloudMethod" in .json in VM1
        private string _offsetPointCreationMode;      // (string) Called "OffsetPointCreationViewMode" in .json in VM1
        private double _offsetPointDistance;          // (double) Called "OffsetPointDistance" in .json in VM1
        private string _offsetPointDirectionMode;     // (string) Called "OffsetPointDirectionMode" in .json in VM1
        private double _featureFitTolerance;
        private double _cloudFeatureExtractionTolerance;
        private double _alignmentTolerance;
        private double _criteriaToleranceLength;
        private double _criteriaToleranceAngle;
        private double _driftCheckTolerance;
        private double _autoMeasureTolerance;
        private bool _trackChanges;
        /// <summary>
        /// The three toast flags start true here, and LoadDefaults sets them to true again through
        /// their setters.
        /// </summary>
        private bool enableToastWarning = true;
        private bool enableToastStatus = true;
        private bool enableToastNotification = true;
        /// <summary>
        /// LoadDefaults sets this to int.MaxValue, the largest value an int can hold.
        /// </summary>
        private int _licenseWarningThreshold;

        /// <summary>
        /// LoadDefaults sets this to 100; a change publishes ApplicationOptionChanged through the
        /// MaxRowsPerTable setter.
        /// </summary>
        private int _maxRowsPerTable;
        private ReportFormats _reportFormat;
        /// <summary>
        /// Starts as the enum's default value; the constructor's LoadDefaults then assigns
        /// ColorTheme.System through the setter, which publishes ColorThemeSet if SetProperty
        /// reports a change.
        /// </summary>
        private ColorTheme _colorTheme = default(ColorTheme);
        /// <summary>
        /// Null until the first LoadDefaults call creates it; after that LoadDefaults resets the
        /// same object instead of replacing it.
        /// </summary>
        private DefaultColors _defaultColors;
        private MeasurementCountLimits _measurementCountLimits;
        private bool _graphicsEffects;

        private double _cloudPointSizeMultiplier;
        private double _calloutTextSize;
        private double _dimensionLabelTextSize;
        private double _planeDisplayScale;
        private double _frameDisplaySize;
        private double _vectorLabelTextSize;
        private double _pointLabelTextSize;
        private bool _showPmi;
        private bool _enableSewing;
        private double _sewingTolerance;
        private double _geomExtractMaxTol;
        private bool _enablePointExtract;
        private bool _enableImportConstructionAndReferences;
        private bool _enableAutoSave;
        private int _autoSaveMinutes;
        /// <summary>
        /// Persisted under the key "RibbonMode"; changing it through CurRibbonMode publishes
        /// SetAppStateMode.
        /// </summary>
        private RibbonModes curRibbonMode;
        private double _autoFeatureJumpTolerance;
        private bool _playInstrumentSounds;
        #region SampleRMS

        /// <summary>
        /// RMS sampling group; LoadDefaults turns display and both rejection flags off, and
        /// ApplyUnitBasedDefaults derives the two tolerances from the quantization step.
        /// </summary>
        private bool _showRMS;
        private double _measurementRmsWarningTolerance;
        private double _measurementRmsRejectionTolerance;
        private SamplingRMSMode _currentSampleRMSMode;
        private bool _rejectMeasurementIfOutsideRmsTolerance;
        private bool _rejectMeasurementWhenFeatureIsInvalid;
        #endregion

        private double _voxelSize;
        private bool _voxelizeScanPasses;
        private double _scanPassVoxelSize;
        #region UnitProfile

        /// <summary>
        /// The five unit types are combined into a new UnitsProfile each time the UnitsProfile
        /// property is read.
        /// </summary>
        private UnitOfTemperature.UnitType _temperatureUnits;
        private UnitOfTime.UnitType _timeUnits;
        private UnitOfLength.UnitType _lengthUnits;
        private UnitOfAngle.UnitType _angleUnits;

        private UnitOfPressure.UnitType _pressureUnits;
        private int _timeDecimalsDisplayed;
        private int _scaleDecimalsDisplayed;
        private int _lengthDecimalsDisplayed;
        private int _angleDecimalsDisplayed;
        private int _unitlessDecimalsDisplayed;
        private int _tempDecimalsDisplayed;
        private int _pressureDecimalsDisplayed;

        /// <summary>
        /// LoadDefaults sets MidpointRounding.AwayFromZero, so with that mode a midpoint such as
        /// 2.5 rounds to 3 rather than 2.
        /// </summary>
        private MidpointRounding _roundingMode;
        /// <summary>
        /// Quantization step chosen by ApplyUnitBasedDefaults; most length tolerances there are
        /// fixed multiples of the same step.
        /// </summary>
        private double _quantizeToNearest;

        #endregion

        private bool _autoExtractNominalGeometryForMeasuredFeatures;
        private bool _advancedPromptingEnabled;

        #endregion Private Members

        #region Constants

        /// <summary>
        /// Current layout version of the stored data; OnDeserialized copies it into FileSchema
        /// after a load.
        /// </summary>
        private const int _codeSchema = 4;

        /// <summary>
        /// Layout version of the data this instance came from: 4 for a new instance, otherwise the
        /// stored value until OnDeserialized replaces it with the code schema.
        /// </summary>
        private ulong _fileSchema = 4;

        #endregion Constants


        #region Constructor
        /// <summary>
        /// Sets every value through LoadDefaults, so a new instance can already raise aggregator
        /// events and facade pushes from its setters.
        /// </summary>
        public ApplicationSettings()
        {
            LoadDefaults();
        }
        #endregion Constructor

        #region ISerializable

        /// <summary>
        /// Writes each persisted field under a fixed key; the deserializing constructor must read
        /// the same keys, and most keys match field names, with a few exceptions.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            #region Administrival - FileSchema, FirstTimeLoad

            // FileSchema goes first because the reading side needs it before it reaches the fields
            // whose layout depends on the schema.
            info.AddValue("FileSchema", _fileSchema);
            info.AddValue("firstTimeLoad", firstTimeLoad);
            #endregion
            
            // Keys such as "RibbonMode", "UnitOfLength" and "UnitOfTemp" differ from field names;
            // renaming a field is harmless, but renaming a key would break reading data written
            // earlier.
            info.AddValue("RibbonMode", this.curRibbonMode);
            info.AddValue("UnitOfLength", _lengthUnits);
            info.AddValue("UnitOfAngle", _angleUnits);
            info.AddValue("UnitOfTemp", _temperatureUnits);
            info.AddValue("UnitOfPressure", _pressureUnits);
            info.AddValue("TrackChanges", _trackChanges);
            info.AddValue("_colorTheme", _colorTheme);
            // DefaultColors and MeasurementCountLimits are stored as whole objects, so their own
            // types must be serializable by the formatter in use.
            info.AddValue("_defaultColors", _defaultColors);
            info.AddValue("_measurementCountLimits", _measurementCountLimits);
            info.AddValue("_cloudPointSizeMultiplier", _cloudPointSizeMultiplier);
            info.AddValue("_calloutTextSize", _calloutTextSize);
            info.AddValue("_enableSewing", _enableSewing);
            info.AddValue("_sewingTolerance", _sewingTolerance);
            info.AddValue("_geomExtractMaxTol", _geomExtractMaxTol);
            info.AddValue("_enablePointExtract", _enablePointExtract);
            info.AddValue("_enableImportConstructionAndReferences", _enableImportConstructionAndReferences);

            info.AddValue("_voxelizeNewClouds", _voxelizeNewClouds);

            info.AddValue("_graphicsEffects", _graphicsEffects);
            info.AddValue("_pointLabelTextSize", _pointLabelTextSize);
            info.AddValue("_vectorLabelTextSize", _vectorLabelTextSize);
            info.AddValue("_dimensionLabelTextSize", _dimensionLabelTextSize);
            info.AddValue("_planeDisplayScale", _planeDisplayScale);
            info.AddValue("_frameDisplaySize", _frameDisplaySize);
            info.AddValue("_autoFeatureJumpTolerance", _autoFeatureJumpTolerance);
            info.AddValue("_playInstrumentSounds", _playInstrumentSounds);

            // MidpointRounding
            info.AddValue("_scaleDecimalsDisplayed", _scaleDecimalsDisplayed);
            info.AddValue("_lengthDecimalsDisplayed", _lengthDecimalsDisplayed);
            info.AddValue("_angleDecimalsDisplayed", _angleDecimalsDisplayed);
            info.AddValue("_unitlessDecimalsDisplayed", _unitlessDecimalsDisplayed);
            info.AddValue("_tempDecimalsDisplayed", _tempDecimalsDisplayed);
            info.AddValue("_pressureDecimalsDisplayed", _pressureDecimalsDisplayed);
            info.AddValue("_roundingMode", _roundingMode);
            info.AddValue("_quantizeToNearest", _quantizeToNearest);

            info.AddValue("_licenseWarningThreshold", _licenseWarningThreshold);

            info.AddValue("_autoExtractNominalGeometryForMeasuredFeatures", _autoExtractNominalGeometryForMeasuredFeatures);

            info.AddValue("_featureFitTolerance",              _featureFitTolerance);
            // The key "_featureExtractionTolerance" holds _cloudFeatureExtractionTolerance; the
            // reading constructor uses the same key for that field.
            info.AddValue("_featureExtractionTolerance",       _cloudFeatureExtractionTolerance);
            info.AddValue("_alignmentTolerance",               _alignmentTolerance);
            // "_criteriaTolerance" stores only the length criteria tolerance.
            info.AddValue("_criteriaTolerance",                _criteriaToleranceLength);
            info.AddValue("_driftCheckTolerance",              _driftCheckTolerance);
            info.AddValue("_autoMeasureTolerance", _autoMeasureTolerance);

            info.AddValue("_voxelSize", _voxelSize);
            info.AddValue("_voxelizeScanPasses", _voxelizeScanPasses);
            info.AddValue("_scanPassVoxelSize", _scanPassVoxelSize);

            info.AddValue("_enableAutoSave", _enableAutoSave);
            info.AddValue("_autoSaveMinutes", _autoSaveMinutes);

            // The enum _cadExtractionMode is written from schema 4 on; data with an older
            // FileSchema stores a bool instead, which the reading constructor converts.
            info.AddValue("_cadExtractionMode", _cadExtractionMode);
            info.AddValue("_extractFromCloudMode", _extractFromCloudMode);

            info.AddValue("_advancedPromptingEnabled", _advancedPromptingEnabled);
            info.AddValue("_showPmi", _showPmi);

            info.AddValue("_maxRowsPerTable", _maxRowsPerTable);

            #region SampleRMS
            info.AddValue("_measurementRmsWarningTolerance", _measurementRmsWarningTolerance);
            info.AddValue("_measurementRmsRejectionTolerance", _measurementRmsRejectionTolerance);
            info.AddValue("_currentSampleRMSMode", _currentSampleRMSMode);
            info.AddValue("_showRMS", _showRMS);
            info.AddValue("_rejectMeasurementIfOutsideRmsTolerance", _rejectMeasurementIfOutsideRmsTolerance);
            // This key ends with a space, and the reading constructor uses the identical string;
            // changing one side alone would make stored values stop loading.
            info.AddValue("_rejectMeasurementWhenFeatureIsInvalid ", _rejectMeasurementWhenFeatureIsInvalid);
            #endregion
            info.AddValue("enableToastWarning", enableToastWarning);
            info.AddValue("enableToastStatus", enableToastStatus);
            info.AddValue("enableToastNotification", enableToastNotification);

            // ReportFormat is the last key written; its default depends on the operating system
            // version, through LoadDefaults.
            info.AddValue("ReportFormat", _reportFormat);
        }

        /// <summary>
        /// Rebuilds an instance from stored values, reading them in step with GetObjectData and
        /// converting older schemas on the way.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected ApplicationSettings(SerializationInfo info, StreamingContext context)
        {
            // Runs LoadDefaults before any read, so every field already has a default value before
            // the stored values are read in.
            LoadDefaults();

            #region Administrival - FileSchema, FirstTimeLoad
            // Reads the stored schema into _fileSchema first, because the branches further down
            // compare against it.
            info.GetValue("FileSchema", ref _fileSchema);
            info.GetValue("firstTimeLoad", ref firstTimeLoad);
            #endregion

            info.GetValue("RibbonMode", ref curRibbonMode);
            info.GetValue("UnitOfLength", ref _lengthUnits);
            info.GetValue("UnitOfAngle", ref _angleUnits);
            info.GetValue("UnitOfTemp", ref _temperatureUnits);
            info.GetValue("UnitOfPressure", ref _pressureUnits);
            info.GetValue("TrackChanges", ref _trackChanges);
            info.GetValue("_colorTheme", ref _colorTheme);
            info.GetValue("_defaultColors", ref _defaultColors);
            info.GetValue("_measurementCountLimits", ref _measurementCountLimits);
            info.GetValue("_voxelizeNewClouds", ref _voxelizeNewClouds);
            info.GetValue("_graphicsEffects", ref _graphicsEffects);
            info.GetValue("_cloudPointSizeMultiplier", ref _cloudPointSizeMultiplier);
            info.GetValue("_calloutTextSize", ref _calloutTextSize);
            info.GetValue("_enableSewing", ref _enableSewing);
            // The sewing tolerance read here can be replaced later by OnDeserialized when
            // FileSchema is 0.
            info.GetValue("_sewingTolerance", ref _sewingTolerance);

            // geomExtractMaxTol was only set if user scrolled Geom Settings tab in schema 0
            info.GetValue("_geomExtractMaxTol", ref _geomExtractMaxTol);

            info.GetValue("_enablePointExtract", ref _enablePointExtract);
            info.GetValue("_enableImportConstructionAndReferences", ref _enableImportConstructionAndReferences);

            // A schema below 3 stored one shared label text size; for example, schema 2 with
            // _labelTextSize 0.2 sets both vector and dimension label sizes to 0.2, while
            // PointLabelTextSize keeps its default of 12.0.
            if (_fileSchema < 3)
            {
                // In schema 3, the settings m_singleTextSize became two distinct properties for vectors and dimensions (_vectorLabelTextSize and _dimensionLabelTextSize)
                // Here, we ensure that if the loaded settings are from before schema 3, the initial values that were set in m_singleTextSize, are set in both new properties

                double oldTextSize = 0;
                // The local starts at 0 and is passed by ref, so oldTextSize and both label sizes
                // end up 0 if the read does not assign it.
                info.GetValue("_labelTextSize", ref oldTextSize);
                _vectorLabelTextSize = oldTextSize;
                _dimensionLabelTextSize = oldTextSize;
            }
            else
            {
                // "PointLabelTextSize" was not in schema < 3. Just get the value
                info.GetValue("_pointLabelTextSize", ref _pointLabelTextSize);

                // Schema 3 and above store the vector and dimension label sizes separately, so
                // each is read under its own key.
                info.GetValue("_vectorLabelTextSize", ref _vectorLabelTextSize);
                info.GetValue("_dimensionLabelTextSize", ref _dimensionLabelTextSize);
            }

            // Plane, frame, jump tolerance and sound settings are read the same way for every
            // schema.
            info.GetValue("_planeDisplayScale", ref _planeDisplayScale);
            info.GetValue("_frameDisplaySize", ref _frameDisplaySize);
            info.GetValue("_autoFeatureJumpTolerance", ref _autoFeatureJumpTolerance);
            info.GetValue("_playInstrumentSounds", ref _playInstrumentSounds);

            // MidpointRounding
            info.GetValue("_scaleDecimalsDisplayed", ref _scaleDecimalsDisplayed);
            info.GetValue("_lengthDecimalsDisplayed", ref _lengthDecimalsDisplayed);
            info.GetValue("_angleDecimalsDisplayed", ref _angleDecimalsDisplayed);
            info.GetValue("_unitlessDecimalsDisplayed", ref _unitlessDecimalsDisplayed);
            info.GetValue("_tempDecimalsDisplayed", ref _tempDecimalsDisplayed);
            info.GetValue("_pressureDecimalsDisplayed", ref _pressureDecimalsDisplayed);
            info.GetValue("_roundingMode", ref _roundingMode);
            info.GetValue("_quantizeToNearest", ref _quantizeToNearest);

            info.GetValue("_licenseWarningThreshold", ref _licenseWarningThreshold);

            info.GetValue("_autoExtractNominalGeometryForMeasuredFeatures", ref _autoExtractNominalGeometryForMeasuredFeatures);

            // The keys read here mirror the renamed keys in GetObjectData, such as
            // "_featureExtractionTolerance" filling _cloudFeatureExtractionTolerance.
            info.GetValue("_featureFitTolerance", ref _featureFitTolerance);
            info.GetValue("_featureExtractionTolerance", ref _cloudFeatureExtractionTolerance);
            info.GetValue("_alignmentTolerance", ref _alignmentTolerance);
            info.GetValue("_criteriaTolerance", ref _criteriaToleranceLength);
            info.GetValue("_driftCheckTolerance", ref _driftCheckTolerance);
            info.GetValue("_autoMeasureTolerance", ref _autoMeasureTolerance);

            info.GetValue("_voxelSize", ref _voxelSize);
            info.GetValue("_voxelizeScanPasses", ref _voxelizeScanPasses);
            info.GetValue("_scanPassVoxelSize", ref _scanPassVoxelSize);

            info.GetValue("_enableAutoSave", ref _enableAutoSave);
            info.GetValue("_autoSaveMinutes", ref _autoSaveMinutes);

            if (_fileSchema < 4)
            {
                // In schema version 3 (or less) we hade a bool called "_extractSurfacePointsFromCad" as a class property (called the same). This was switched 
                // to a new enum _cadExtractionMode in schema 4.

                bool extractSurfacePointsFromCad = false;
                info.GetValue("_extractSurfacePointsFromCad", ref extractSurfacePointsFromCad);
                // The old bool maps onto the enum: true becomes CadSurfacePoints, and false
                // becomes Disabled, which matches the LoadDefaults default.
                _cadExtractionMode = extractSurfacePointsFromCad ? CadExtractionMode.CadSurfacePoints : CadExtractionMode.Disabled;
            }
            else
            {

                // If the schema version is 4 or higher, read the _cadExtractionMode property as it was intended
                info.GetValue("_cadExtractionMode", ref _cadExtractionMode);
            }

            // The string mode is read for every schema, with the default "Cylinder" set by
            // LoadDefaults.
            info.GetValue("_extractFromCloudMode", ref _extractFromCloudMode);
            info.GetValue("_advancedPromptingEnabled", ref _advancedPromptingEnabled);
            info.GetValue("_showPmi", ref _showPmi);

            info.GetValue("_maxRowsPerTable", ref _maxRowsPerTable);

            #region SampleRMS

            info.GetValue("_measurementRmsWarningTolerance", ref _measurementRmsWarningTolerance);
            info.GetValue("_measurementRmsRejectionTolerance", ref _measurementRmsRejectionTolerance);
            info.GetValue("_currentSampleRMSMode", ref _currentSampleRMSMode);
            info.GetValue("_showRMS", ref _showRMS);
            info.GetValue("_rejectMeasurementIfOutsideRmsTolerance", ref _rejectMeasurementIfOutsideRmsTolerance);
            info.GetValue("_rejectMeasurementWhenFeatureIsInvalid ", ref _rejectMeasurementWhenFeatureIsInvalid);
            #endregion
                        info.GetValue("enableToastWarning", ref enableToastWarning);
            info.GetValue("enableToastStatus", ref enableToastStatus);
            info.GetValue("enableToastNotification", ref enableToastNotification);

            // ReportFormat is read last, matching its position in GetObjectData.
            info.GetValue("ReportFormat", ref _reportFormat);
        }

        #endregion ISerializable

        #region Schema Numbering

        /// <summary>
        /// Public read of the schema the data came from; only this class and its subclasses may set
        /// it.
        /// </summary>
        public override ulong FileSchema {
            get { return _fileSchema; }
            protected set { _fileSchema = value; }
        }

        /// <summary>
        /// Reports the schema this code writes, for comparison with FileSchema.
        /// </summary>
        protected override ulong CodeSchema {
            get {
                return _codeSchema;
            }
        }

        /// <summary>
        /// Runs after the deserializing constructor has finished, so it sees the stored FileSchema
        /// and all the converted field values.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            switch (FileSchema)
            {
                // Data from schema 0 gets the default sewing tolerance through the setter,
                // overwriting whatever value was read in.
                case 0:
                    SewingTolerance = _defaultSewingToleranceInches_2017_11_20;
    			break;
            }

            // Stamps the current schema so the next GetObjectData writes 4 and a reload skips the
            // conversion branches.
            FileSchema = _codeSchema;
        }

        #endregion Schema Numbering

        /// <summary>
        /// Resets preferences to their defaults through the public setters, so a change raises the
        /// same events and facade pushes that a user edit would. Called by both constructors and
        /// callable later to reset.
        /// </summary>
        public void LoadDefaults()
        {
            // Unit types, OS-dependent report format and length tolerances are set further down;
            // the unit choices must come before ApplyUnitBasedDefaults.
            TrackChanges = true;
            ColorTheme = ColorTheme.System;
            AngleUnits = global::GARSALIA.Core.UnitOfAngle.UnitType.Degree;
            TimeUnits = global::GARSALIA.Core.UnitOfTime.UnitType.Seconds;

            EnableAutoSave = false;        // default is to NOT save automatically
            AutoSaveMinutes = 5;           // ..but if you turn it on, autosave every 5 minutes to start

            // Chained assignment: all three toast flags end up true.
            EnableToastStatus = EnableToastNotification = EnableToastWarning = true;
            EnableSewing = true;
            // The sewing and geometry extraction setters publish ApplicationOptionChanged on a
            // change, and GeomExtractMaxTol also triggers a facade push.
            SewingTolerance = _defaultSewingToleranceInches_2017_11_20;
            GeomExtractMaxTol = _defaultGeomExtractMaxTol;

            EnablePointExtract = true;
            EnableImportConstructionAndReferences = false;
            ShowPmi = true;
            VoxelizeScanPasses = false;
            VoxelizeNewClouds = true;

            // A plain value with no unit scaling; ApplyUnitBasedDefaults does not change it.
            AutoFeatureJumpTolerance = 0.25;
            PlayInstrumentSounds = true;

            AdvancedPromptingEnabled = false;

            // Display decimals per quantity: 3 for length and angle, 5 for scale and unitless
            // values, and 1 for temperature, pressure and time.
            LengthDecimalsDisplayed = 3;
            ScaleDecimalsDisplayed = 5;
            UnitlessDecimalsDisplayed = 5;
            AngleDecimalsDisplayed = 3;
            TemperatureDecimalsDisplayed = 1;
            PressureDecimalsDisplayed = 1;
            TimeDecimalsDisplayed = 1;
            RoundingMode = MidpointRounding.AwayFromZero;
            GraphicsEffects = true;
            PointLabelTextSize = 12.0;
            CloudPointSizeMultiplier = 3.0;
            OffsetPointDistance = 1;
            CalloutTextSize = 12.0;
            // int.MaxValue as the default threshold.
            LicenseWarningThreshold = int.MaxValue;
            MaxRowsPerTable = 100;
            AutoExtractNominalGeometryForMeasuredFeatures = true;

            // Reuses the existing object by calling SetDefaults, so anything holding a reference
            // to DefaultColors keeps the same instance across a reset; only the first call creates
            // one.
            if(DefaultColors != null)
            {
                DefaultColors.SetDefaults();
            } else
            {
                DefaultColors = new DefaultColors();
            }

            // Same reuse rule for MeasurementCountLimits: reset in place when it exists, create it
            // when null.
            if(MeasurementCountLimits != null)
            {
                MeasurementCountLimits.SetDefaults();
            } else
            {
                MeasurementCountLimits = new MeasurementCountLimits();
            }

            // Picks ExceedsTolerance from the three modes of the nested SamplingRMSMode enum.
            CurrentSamplingRMSMode = SamplingRMSMode.ExceedsTolerance;
            ShowRMS = false;
            RejectMeasurementIfOutsideRmsTolerance = false;
            RejectMeasurementWhenFeatureIsInvalid = false;

            CadExtractionMode = CadExtractionMode.Disabled;
            // These three modes are plain strings, so no compile-time check ties them to the
            // values their consumers expect.
            ExtractFromCloudMode = "Cylinder";
            OffsetPointCreationMode = "Points";
            OffsetPointDirectionMode = "FromSelection";

            // The reporting features are far better on Windows 10+ - the report window switches from a file viewer 
            // to a much better and more intuitive navigable editor. To prevent situations like the user running
            // a tonne of data on Windows 7, bloating the report file above normal file-viewer limitations, then
            // switching to a Windows 10+ computer and not being able to view the report, we default to the 
            // file-viewer method on Windows 7, and the navigable editor method on Windows 10+.

            ReportFormat = Environment.OSVersion.Version.Major < 10 ? ReportFormats.File : ReportFormats.Smart;

            #region Unit Profile

            // Metric regions get millimetres, Celsius and bar; other regions get inches,
            // Fahrenheit and PSI, based on RegionInfo.CurrentRegion.IsMetric.
            LengthUnits = ( RegionInfo.CurrentRegion.IsMetric ? UnitOfLength.UnitType.Millimeter : UnitOfLength.UnitType.Inch );
            TemperatureUnits = ( RegionInfo.CurrentRegion.IsMetric ? UnitOfTemperature.UnitType.Celsius : UnitOfTemperature.UnitType.Fahrenheit );
            PressureUnits = ( RegionInfo.CurrentRegion.IsMetric ? UnitOfPressure.UnitType.Bar : UnitOfPressure.UnitType.PSI );

            #endregion

            // Must run after LengthUnits is chosen, because the quantization step it derives
            // depends on that unit.
            ApplyUnitBasedDefaults();

            // Note that we don't apply sensor or facade settings at this point because we don't want to or know how
            // to push those settings down to the sensors, facades, databases, or drivers. Those are applied when the 
            // sensor is set as master, or the main database is closed/opened/created.
            //
            // We also don't reset the database-specific display settings. We could remove and reconstruct all currently
            // active databases and apply them, but we don't know where any query grids etc might be bound to them.
            // It's only for databases that are created after this settings000.json is loaded or reset that they will
            // use those settings.
            //
            // Facade settings and database settings have been split off from ApplicationSettings specifically for these
            // reasons.
        }

        /// <summary>
        /// Derives one quantization step from the length unit and sets each length tolerance, voxel
        /// size and label size to a fixed multiple of it; plane, frame and angle values are
        /// constants. Public, so it can be rerun after the length unit changes.
        /// </summary>
        public void ApplyUnitBasedDefaults()
        {
            // Apply unit-based defaults

            double quantization = 0.001;
            // Tests the enum order: only units whose value lies above Inch and up to and including
            // Millimeter switch away from the 0.001 step.
            if ( LengthUnits > UnitOfLength.UnitType.Inch && LengthUnits <= UnitOfLength.UnitType.Millimeter )
            {
                // The step becomes the result of UnitOfLength.Convert applied to 0.02 with the
                // Millimeter and Inch unit types.
                quantization = UnitOfLength.Convert( 0.02, UnitOfLength.UnitType.Millimeter, UnitOfLength.UnitType.Inch );
            }

            // With the 0.001 step, the multiples below give alignment, fit, criteria, drift,
            // auto-measure and RMS warning tolerances of 0.005 each.
            QuantizeToNearest = quantization;

            AlignmentTolerance = 5 * quantization;

            FeatureFitTolerance = 5 * quantization;
            CriteriaToleranceLength = 5 * quantization;
            DriftCheckTolerance = 5 * quantization;
            AutoMeasureTolerance = 5 * quantization;

            // Ten times the step, so 0.01 when the step is 0.001.
            CloudFeatureExtractionTolerance = 10 * quantization;
            MeasurementRmsWarningTolerance = 5 * quantization;
            // Twice the step, so 0.002 when the step is 0.001, which is less than the warning
            // tolerance of 0.005.
            MeasurementRmsRejectionTolerance = 2 * quantization;

            // Voxel size 20 times the step and scan pass voxel size 10 times, so 0.02 and 0.01
            // with the 0.001 step; the scan pass setter pushes to all facades.
            VoxelSize = 20 * quantization;
            ScanPassVoxelSize = 10 * quantization;
            // Dimension and vector label sizes are 150 times the step, so 0.15 with the 0.001
            // step, unlike PointLabelTextSize, which LoadDefaults sets to 12.0.
            DimensionLabelTextSize = 150 * quantization;
            // Plane size 1 and frame size 3 do not depend on the step; each setter publishes
            // ApplicationOptionChanged on a change.
            PlaneDisplaySize = 1;
            FrameDisplaySize = 3;
            VectorLabelTextSize = 150 * quantization;

            // The angle criteria tolerance is 1 in every unit case.
            CriteriaToleranceAngle = 1;
        }

        /// <summary>
        /// Plain stored flag; SetProperty handles the update and publishes nothing else.
        /// </summary>
        public bool VoxelizeNewClouds {
            get { return _voxelizeNewClouds; }
            set { this.SetProperty(ref _voxelizeNewClouds, value); }
        }

        #region GeomExtract Properties  
        /// <summary>
        /// Persisted as an enum from schema 4 on; older data converts a bool into it during load.
        /// </summary>
        public CadExtractionMode CadExtractionMode {
            get { return _cadExtractionMode; }
            set { this.SetProperty(ref _cadExtractionMode, value); }
        }
        public string ExtractFromCloudMode {
            get { return _extractFromCloudMode; }
            set { this.SetProperty(ref _extractFromCloudMode, value); }
        }
        public string OffsetPointCreationMode {
            get { return _offsetPointCreationMode; }
            set { this.SetProperty(ref _offsetPointCreationMode, value); }
        }
        public double OffsetPointDistance {
            get { return _offsetPointDistance; }
            set { this.SetProperty(ref _offsetPointDistance, value); }
        }
        public string OffsetPointDirectionMode {
            get { return _offsetPointDirectionMode; }
            set { this.SetProperty(ref _offsetPointDirectionMode, value); }
        }
        #endregion GeomExtract Properties

        #region Tolerance Values

        public double FeatureFitTolerance {
            get { return _featureFitTolerance; }
            set { this.SetProperty(ref _featureFitTolerance, value); }
        }

        public double CloudFeatureExtractionTolerance {
            get { return _cloudFeatureExtractionTolerance; }
            set { this.SetProperty(ref _cloudFeatureExtractionTolerance, value); }
        }

        public double AlignmentTolerance
        {
            get { return _alignmentTolerance; }
            set { this.SetProperty(ref _alignmentTolerance, value); }
        }
        public double CriteriaToleranceLength
        {
            get { return _criteriaToleranceLength; }
            set { this.SetProperty(ref _criteriaToleranceLength, value); }
        }
        public double CriteriaToleranceAngle
        {
            get { return _criteriaToleranceAngle; }
            set { this.SetProperty(ref _criteriaToleranceAngle, value); }
        }
        public double DriftCheckTolerance
        {
            get { return _driftCheckTolerance; }
            set { this.SetProperty(ref _driftCheckTolerance, value); }
        }
        public double AutoMeasureTolerance
        {
            get { return _autoMeasureTolerance; }
            set { this.SetProperty(ref _autoMeasureTolerance, value); }
        }

        #endregion

        /// <summary>
        /// LoadDefaults sets this to true.
        /// </summary>
        public bool TrackChanges
        {
            get { return _trackChanges; }
            set { this.SetProperty(ref _trackChanges, value); }
        }

        /// <summary>
        /// Backs the firstTimeLoad field, which persists across saves and is not reset by
        /// LoadDefaults.
        /// </summary>
        public bool FirstTimeLoad { get { return firstTimeLoad; }
            set { this.SetProperty(ref firstTimeLoad, value); }
        }

        public int LicenseWarningThreshold
        {
            get { return _licenseWarningThreshold; }
            set { this.SetProperty(ref _licenseWarningThreshold, value); }
        }

        public int MaxRowsPerTable
        {
            get { return _maxRowsPerTable; }
            set
            {
                if( this.SetProperty( ref _maxRowsPerTable, value ) )
                {
                    // Publishes ApplicationOptionChanged with a null payload, and only when
                    // SetProperty reports the value changed.
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public ReportFormats ReportFormat
        {
            get { return _reportFormat; }
            set { this.SetProperty(ref _reportFormat, value); }
        }

        public bool EnableToastWarning
        {
            get { return enableToastWarning; }
            set { this.SetProperty(ref enableToastWarning, value);  }
        }

        public bool EnableToastStatus
        {
            get { return enableToastStatus; }
            set {  this.SetProperty(ref enableToastStatus, value);  }
        }

        public bool EnableToastNotification
        {
            get { return enableToastNotification; }
            set {  this.SetProperty(ref enableToastNotification, value);  }
        }

        /// <summary>
        /// Publishes ColorThemeSet with the new theme when SetProperty reports a change, so
        /// listeners get the value itself rather than a null.
        /// </summary>
        public ColorTheme ColorTheme
        {
            get { return _colorTheme; }
            set
            {
                if(this.SetProperty( ref _colorTheme, value ))
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ColorThemeSet>().Publish( value );
                }
            }
        }

        #region Defaults

        /// <summary>
        /// Setting a new object replaces the reference, while LoadDefaults resets an existing one
        /// in place with SetDefaults.
        /// </summary>
        public DefaultColors DefaultColors
        {
            get { return _defaultColors; }
            set { this.SetProperty( ref _defaultColors, value ); }
        }

        #endregion Defaults

        #region Tolerance Screen

        public MeasurementCountLimits MeasurementCountLimits
        {
            get { return _measurementCountLimits; }
            set { this.SetProperty( ref _measurementCountLimits, value ); }
        }

        #endregion Tolerance Screen

        #region Display Screen

        public bool GraphicsEffects //used to be last bool in the list
        {
            get { return _graphicsEffects; }
            set { this.SetProperty( ref _graphicsEffects, value ); }
        }

        /// <summary>
        /// Each display setter from here down publishes ApplicationOptionChanged with a null
        /// payload when SetProperty reports a change; GraphicsEffects above publishes nothing.
        /// </summary>
        public double CloudPointSizeMultiplier
        {
            get { return _cloudPointSizeMultiplier; }
            set
            {
                if ( this.SetProperty( ref _cloudPointSizeMultiplier, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public double CalloutTextSize
        {
            get { return _calloutTextSize; }
            set
            {
                if ( this.SetProperty( ref _calloutTextSize, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public double DimensionLabelTextSize
        {
            get { return _dimensionLabelTextSize; }
            set
            {
                if ( this.SetProperty( ref _dimensionLabelTextSize, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public double PlaneDisplaySize
        {
            // PlaneDisplaySize is backed by _planeDisplayScale and persisted under
            // "_planeDisplayScale".
            get { return _planeDisplayScale; }
            set
            {
                if ( this.SetProperty( ref _planeDisplayScale, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public double FrameDisplaySize
        {
            get { return _frameDisplaySize; }
            set
            {
                if ( this.SetProperty( ref _frameDisplaySize, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public double VectorLabelTextSize
        {
            get { return _vectorLabelTextSize; }
            set
            {
                if ( this.SetProperty( ref _vectorLabelTextSize, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public double PointLabelTextSize
        {
            get { return _pointLabelTextSize; }
            set
            {
                if ( this.SetProperty( ref _pointLabelTextSize, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public bool ShowPmi
        {
            get { return _showPmi; }
            set
            {
                if ( this.SetProperty( ref _showPmi, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        #endregion Display Screen

        #region Geometry Screen

        public bool EnableSewing
        {
            get { return _enableSewing; }
            set
            {
                if ( this.SetProperty( ref _enableSewing, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        public double SewingTolerance
        {
            get { return _sewingTolerance; }
            set
            {
                if ( this.SetProperty( ref _sewingTolerance, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        /// <summary>
        /// Publishes ApplicationOptionChanged only on a change, but the facade push below it runs
        /// on every assignment.
        /// </summary>
        public double GeomExtractMaxTol
        {
            get { return _geomExtractMaxTol; }
            set
            {
                if ( this.SetProperty( ref _geomExtractMaxTol, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }

                // The null-conditional operators skip the push when IoC.Current is null or the
                // instance lookup yields null.
                IoC.Current?.Container.GetInstance<IFacadeManager>()?.ApplyApplicationSettingsToBuildingForAllFacades();
            }
        }

        // These are now features that can be enabled. 
        // Created bool Get Set to do so.
        public bool EnablePointExtract
        {
            get { return _enablePointExtract; }
            set
            {
                if ( this.SetProperty( ref _enablePointExtract, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }
        public bool EnableImportConstructionAndReferences
        {
            get { return _enableImportConstructionAndReferences; }
            set
            {
                if ( this.SetProperty( ref _enableImportConstructionAndReferences, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish( null );
                }
            }
        }

        #endregion Geometry Screen

        #region Autosave

        /// <summary>
        /// Both autosave setters publish AutosaveOptionChanged with a null payload, and only when
        /// SetProperty reports a change.
        /// </summary>
        public bool EnableAutoSave
        {
            get { return _enableAutoSave; }
            set
            {
                if ( this.SetProperty( ref _enableAutoSave, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<AutosaveOptionChanged>().Publish( null );
                }
            }
        }
        public int AutoSaveMinutes
        {
            get { return _autoSaveMinutes; }
            set
            {
                if ( this.SetProperty( ref _autoSaveMinutes, value ) )
                {
                    SettingsViewModelBase.Aggregator.GetEvent<AutosaveOptionChanged>().Publish( null );
                }
            }
        }

        #endregion Autosave

        /// <summary>
        /// Publishes SetAppStateMode with the new mode on a change; deserialization writes the
        /// field directly, so loading data does not publish.
        /// </summary>
        public RibbonModes CurRibbonMode
        {
            get { return curRibbonMode; }
            set
            { 
                if(this.SetProperty(ref curRibbonMode, value)){
                    SettingsViewModelBase.Aggregator.GetEvent<SetAppStateMode>().Publish(value);
                }
            }
        }   

        #region Auto Feature Jump

        public double AutoFeatureJumpTolerance
        {
            get { return _autoFeatureJumpTolerance; }
            set { this.SetProperty(ref _autoFeatureJumpTolerance, value); }
        }

        #endregion

        #region Instrument Sounds

        public bool PlayInstrumentSounds
        {
            get { return _playInstrumentSounds; }
            set { this.SetProperty(ref _playInstrumentSounds, value); }
        }
        #endregion
        
        #region SampleRMS

        public bool ShowRMS
        {
            get { return _showRMS; }
            set { this.SetProperty( ref _showRMS, value ); }
        }
        public double MeasurementRmsWarningTolerance
        {
            get { return _measurementRmsWarningTolerance; }
            set { this.SetProperty( ref _measurementRmsWarningTolerance, value ); }
        }

        public double MeasurementRmsRejectionTolerance
        {
            get { return _measurementRmsRejectionTolerance; }
            set { this.SetProperty( ref _measurementRmsRejectionTolerance, value ); }
        }
        public SamplingRMSMode CurrentSamplingRMSMode
        {
            get { return _currentSampleRMSMode; }
            set { this.SetProperty( ref _currentSampleRMSMode, value ); }
        }

        public bool RejectMeasurementIfOutsideRmsTolerance
        {
            get { return _rejectMeasurementIfOutsideRmsTolerance; }
            set { this.SetProperty( ref _rejectMeasurementIfOutsideRmsTolerance, value ); }
        }

        public bool RejectMeasurementWhenFeatureIsInvalid
        {
            get { return _rejectMeasurementWhenFeatureIsInvalid; }
            set { this.SetProperty( ref _rejectMeasurementWhenFeatureIsInvalid, value ); }
        }

        /// <summary>
        /// Three modes; LoadDefaults selects ExceedsTolerance, and the value is persisted under
        /// "_currentSampleRMSMode".
        /// </summary>
        public enum SamplingRMSMode
        {
            Always,
            ExceedsWarning,
            ExceedsTolerance
        }

        #endregion

        #region Cloud Voxels

        /// <summary>
        /// Stores the size without publishing or pushing, unlike ScanPassVoxelSize.
        /// </summary>
        public double VoxelSize {
            get { return _voxelSize; }
            set {
                this.SetProperty(ref _voxelSize, value);
            }
        }

        /// <summary>
        /// Pushes to all facades on every assignment, whether or not SetProperty reports a change.
        /// </summary>
        public bool VoxelizeScanPasses {
            get { return _voxelizeScanPasses; }
            set {
                this.SetProperty(ref _voxelizeScanPasses, value);
                IoC.Current?.Container.GetInstance<IFacadeManager>()?.ApplyApplicationSettingsToBuildingForAllFacades();
            }
        }

        /// <summary>
        /// Same push behaviour as VoxelizeScanPasses; ApplyUnitBasedDefaults sets this to ten times
        /// the quantization step.
        /// </summary>
        public double ScanPassVoxelSize {
            get { return _scanPassVoxelSize; }
            set {
                this.SetProperty(ref _scanPassVoxelSize, value);
                IoC.Current?.Container.GetInstance<IFacadeManager>()?.ApplyApplicationSettingsToBuildingForAllFacades();
            }
        }

        #endregion

        /// <summary>
        /// Builds a new UnitsProfile on each read from the current length, angle, pressure,
        /// temperature and time units, so a copy taken earlier does not follow later unit changes.
        /// </summary>
        public UnitsProfile UnitsProfile {
            get { return new UnitsProfile(LengthUnits, AngleUnits, PressureUnits, TemperatureUnits, TimeUnits); }
        }

        #region Unit Profile Stuff

        public GARSALIA.Core.UnitOfTemperature.UnitType TemperatureUnits
        {
            get { return _temperatureUnits; }
            set { this.SetProperty( ref _temperatureUnits, value ); }
        }
        public GARSALIA.Core.UnitOfTime.UnitType TimeUnits
        {
            get { return _timeUnits; }
            set { this.SetProperty( ref _timeUnits, value ); }
        }
        
        public GARSALIA.Core.UnitOfLength.UnitType LengthUnits
        {
            get { return _lengthUnits; }
            set { this.SetProperty( ref _lengthUnits, value ); }
        }

        public GARSALIA.Core.UnitOfAngle.UnitType AngleUnits
        {
            get { return _angleUnits; }
            set { this.SetProperty( ref _angleUnits, value ); }
        }

        public GARSALIA.Core.UnitOfPressure.UnitType PressureUnits
        {
            get { return _pressureUnits; }
            set { this.SetProperty( ref _pressureUnits, value ); }
        }

        /// <summary>
        /// LoadDefaults sets 1 decimal for time values.
        /// </summary>
        public int TimeDecimalsDisplayed
        {
            get { return _timeDecimalsDisplayed; }
            set { this.SetProperty( ref _timeDecimalsDisplayed, value ); }
        }

        public int ScaleDecimalsDisplayed
        {
            get { return _scaleDecimalsDisplayed; }
            set { this.SetProperty( ref _scaleDecimalsDisplayed, value ); }
        }


        public int LengthDecimalsDisplayed
        {
            get { return _lengthDecimalsDisplayed; }
            set { this.SetProperty( ref _lengthDecimalsDisplayed, value ); }
        }

        public int AngleDecimalsDisplayed
        {
            get { return _angleDecimalsDisplayed; }
            set { this.SetProperty( ref _angleDecimalsDisplayed, value ); }
        }

        public int UnitlessDecimalsDisplayed
        {
            get { return _unitlessDecimalsDisplayed; }
            set { this.SetProperty( ref _unitlessDecimalsDisplayed, value ); }
        }

        public int TemperatureDecimalsDisplayed
        {
            get { return _tempDecimalsDisplayed; }
            set { this.SetProperty( ref _tempDecimalsDisplayed, value ); }
        }

        public int PressureDecimalsDisplayed
        {
            get { return _pressureDecimalsDisplayed; }
            set { this.SetProperty( ref _pressureDecimalsDisplayed, value ); }
        }

        public MidpointRounding RoundingMode
        {
            get { return _roundingMode; }
            set { this.SetProperty( ref _roundingMode, value ); }
        }

        /// <summary>
        /// Set by ApplyUnitBasedDefaults to the quantization step, 0.001 unless the length unit
        /// falls in the range tested there.
        /// </summary>
        public double QuantizeToNearest
        {
            get { return _quantizeToNearest; }
            set { this.SetProperty( ref _quantizeToNearest, value ); }
        }

        #endregion

        /// <summary>
        /// Pushes to all facades only when SetProperty reports a change; LoadDefaults sets it to
        /// true.
        /// </summary>
        public bool AutoExtractNominalGeometryForMeasuredFeatures 
        {
            get { return _autoExtractNominalGeometryForMeasuredFeatures; }
            set
            {
                if( this.SetProperty( ref _autoExtractNominalGeometryForMeasuredFeatures, value ) )
                {
                    IoC.Current?.Container.GetInstance<IFacadeManager>()?.ApplyApplicationSettingsToBuildingForAllFacades();
                }
            }
        }

        /// <summary>
        /// Plain stored flag, false after LoadDefaults and persisted under
        /// "_advancedPromptingEnabled".
        /// </summary>
        public bool AdvancedPromptingEnabled
        {
            get { return _advancedPromptingEnabled; }
            set { this.SetProperty( ref _advancedPromptingEnabled, value ); }
        }

    }
}
