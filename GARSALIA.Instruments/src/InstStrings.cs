/*
 * Supplies named string constants for instrument commands, measurement profile parameters, scanner
 * and tracker options, power and data output settings, and connection fields. Every member is
 * const, so its value is copied into each assembly that reads it at build time, and changing a
 * value means rebuilding those assemblies. Values are case-sensitive text, often with spaces, and
 * several differ from their identifiers, so code must match on the value.
 */
namespace GARSALIA.Instruments
{   
    public static class InstStrings
    {
        /// <summary>
        /// MeasureStop and NextConfirm each hold two words joined by a slash, and DeleteLastPt
        /// keeps the short Pt form in its value as well.
        /// </summary>
        public const string MeasureStop = "Measure/Stop";
        public const string NextConfirm = "Next/Confirm";
        public const string DeleteLastPt = "Delete Last Pt";
        public const string DeleteLastFeature = "Delete Last Feature";
        public const string IterateMeasProfile = "Iterate Meas Profile";
        public const string SendUpdate = "Send Update";
        /// <summary>
        /// These three button set labels differ only in their first word.
        /// </summary>
        public const string TProbeButtons = "TProbe Buttons";
        public const string ArmButtons = "Arm Buttons";
        public const string FakeButtons = "Fake Buttons";

        // tracker meas profile parameters
        public const string SinglePoint = "Single Point";
        /// <summary>
        /// Spacing in these values is mixed: Stable Start has a space, but SpatialTracking and
        /// AutoScan further down have none.
        /// </summary>
        public const string Stationary = "Stationary";
        public const string SampleTime = "Sample Time";
        /// <summary>
        /// The value is MeasTime Sec, with the space before Sec and none between Meas and Time.
        /// </summary>
        public const string MeasTimeSec = "MeasTime Sec";
        public const string Accuracy = "Accuracy";
        public const string Sigma = "Sigma";
        public const string Outdoor = "Outdoor";
        public const string TwoFace = "Two Face";
        public const string StablePoints = "Stable Points";
        public const string StableSpace = "Stable Space";
        public const string StableTime = "Stable Time";
        public const string ContinuousDistance = "Continuous Distance";
        public const string Increment = "Increment";
        public const string SpatialScan = "Spatial Scan";
        public const string Separation = "Separation";
        public const string StableStart = "Stable Start";
        public const string StableStartForSMR = "Stable Start for SMR";
        public const string ContinuousTime = "Continuous Time";
        public const string TimeSeparation = "Time Separation";
        /// <summary>
        /// Frequency and Freq, declared a few lines apart, are separate values, so code reading one
        /// will not find an entry stored under the other.
        /// </summary>
        public const string Frequency = "Frequency";
        public const string ExternalTrigger = "External Trigger";
        public const string CustomTrigger = "Custom Trigger";
        public const string TouchTrigger = "Touch Trigger";
        public const string Freq = "Freq";
        public const string SpatialTracking = "SpatialTracking";
        public const string AutoScan = "AutoScan";
        public const string Fast = "Fast";                                // 0 values/s @ 15 s ... deprecated
        public const string Standard = "Standard";                        // 50 values/s @ 15 s ... deprecated
        public const string Precise = "Precise";                          // 100 values/s @ 15 s ... deprecated
        public const string ATR = "ATR";
        public const string Tracking = "Tracking";
        public const string TrackOnly = "TrackOnly"; // meaning singe value measurement, no tracking
        /// <summary>
        /// SendUpdates has no space, unlike the Send Update value of SendUpdate above, so the two
        /// never compare equal.
        /// </summary>
        public const string SendUpdates = "SendUpdates";
        /// <summary>
        /// Measure is a separate value from the Measure/Stop label held by MeasureStop.
        /// </summary>
        public const string Measure = "Measure";

        // iprobe items
        public const string VProbeOffsets = "V-Probe Offsets";

        // laser tracker specific items
        public const string FindTarget = "Find Target";
        public const string WaitForTarget =  "Wait for Target";
        public const string TargetSearch = "Target Search";
        /// <summary>
        /// ApproximateDistance, SearchRadius and TimeOut hold short camel case values (approxDist,
        /// searchRad, timeOut) that do not match their identifiers.
        /// </summary>
        public const string ApproximateDistance = "approxDist";
        public const string SearchRadius = "searchRad";
        public const string TimeOut = "timeOut";
        /// <summary>
        /// The identifier has an underscore where the value has a space.
        /// </summary>
        public const string Change_Face = "Change Face";
        public const string Sleep = "Sleep";
        public const string ShutDown = "Shut Down";
        /// <summary>
        /// One label covers both directions; the value names the toggle, not a state.
        /// </summary>
        public const string ToggleLaserOnOff = "Toggle Laser On/Off";

        // Button configurations
        public const string TPWizardCommands = "- TP Wizard Commands -";
        /// <summary>
        /// The Fcns abbreviation in the identifier is spelled out as Functions in the value.
        /// </summary>
        public const string ShowButtonFcns = "Show Button Functions";

        // Manual scans and ATI scans for Alrinor Trackers
        public const string DwellTime = "DwellTime";
        /// <summary>
        /// Parameter keys for manual and ATI scans on Alrinor trackers.
        /// </summary>
        public const string Samples = "Samples";
        /// <summary>
        /// The value is IntervalMS with both final letters upper case, so a case-sensitive
        /// comparison against the text IntervalMs fails.
        /// </summary>
        public const string IntervalMs = "IntervalMS";
        public const string ThresholdDeg = "ThresholdDeg";

        // Alrinor BLK360
        public const string VirtualLevel = "Virtual Level";
        /// <summary>
        /// Parameter keys for the Alrinor BLK360.
        /// </summary>
        public const string ThinningFactor = "ThinningFactor";

        // Alrinor AT9xx Trackers
        public const string PointToPoint = "Point to Point";
        public const string LineToLine = "Line to Line";

        // Alrinor TScan laser line scanner custom parameters
        public const string MaxAngle = "Max Angle";
        public const string CloseGapSize = "Close Gap Size";
        public const string ExposureTime = "Exposure Time";
        public const string LineWidth = "Line Width";
        public const string ReflectionFilter = "Reflection Filter";
        /// <summary>
        /// Full, Middle, Low and Adaptive follow ReflectionFilter; Middle here and Medium in the
        /// data output group are different strings.
        /// </summary>
        public const string Full = "Full";
        public const string Middle = "Middle";
        public const string Low = "Low";
        public const string Adaptive = "Adaptive";

        // Alrinor TScan focus scan
        public const string HzResolution = "HzResolution";
        public const string VResolution = "VResolution";
        public const string MinDistance = "MinDistance";
        public const string MaxDistance = "MaxDistance";
        public const string DefineScanRegion = "DefineScanRegion";
        public const string ReadAndSetLeft = "ReadAndSetLeft";
        public const string ReadAndSetRight = "ReadAndSetRight";
        public const string HzLeft = "HzLeft";
        public const string HzRight = "HzRight";
        public const string Hz = "Hz";
        public const string VUpper = "VUpper";
        public const string VLower = "VLower";
        public const string V = "V";
        public const string ReadDistance = "ReadDistance";
        public const string Distance = "Distance";

        // Alrinor TScan laser scanner power management custom parameters
        public const string SensorPower = "Sensor";
        /// <summary>
        /// These three values drop the Power suffix of their identifiers, so GeneralPower is just
        /// Power.
        /// </summary>
        public const string ControllerPower = "Controller";
        public const string GeneralPower = "Power";

        // Alrinor TScan laser scanner data output custom parameters
        public const string MemoryType = "MemoryType";
        /// <summary>
        /// The value is SDCard, with an upper case D.
        /// </summary>
        public const string SdCard = "SDCard";
        public const string Internal = "Internal";
        public const string UseCamera = "UseCamera";
        public const string Medium = "Medium";
        public const string High = "High";

        // AlrinorUniversalToolingScannerParameters
        public const string Yes = "Yes";
        public const string No = "No";
        public const string LaserPlumbed = "LaserPlumbed";
        public const string AutoCollimationLamp = "AutoCollimationLamp";
        public const string Enable = "Enable";

        /// <summary>
        /// This group has no heading comment; ViewTemperatureStability and ViewArmDiagnostics drop
        /// the View prefix in their values.
        /// </summary>
        public const string RDSControlPanel = "RDS Control Panel";
        public const string RunAlignment = "Run Alignment";
        public const string RunProbeCheck = "Run Probe Check";
        public const string ToggleArmSounds = "Toggle Arm Sounds";
        public const string EditArmSettings = "Edit Arm Settings";
        public const string ViewTemperatureStability = "Temperature Stability";
        public const string ViewArmDiagnostics = "Diagnostics";

        // Instrument options:  Device class
        public const string Probe = "Probe";
        /// <summary>
        /// The value is iProbe, with a lower case i.
        /// </summary>
        public const string IProbe = "iProbe";
        public const string Scanner = "Scanner";
        public const string DeviceClass = "DeviceClass";
        public const string DeviceConfigDetails = "DeviceConfigDetails";
        public const string Motorized = "Motorized";

        // Alrinor Trackers
        public const string LaserPointer = "LaserPointer";         // simple on/off element
        public const string PowerSearch = "Power Search";          // simple on/off element
        /// <summary>
        /// The value is the upper case EGL while the identifier is Egl.
        /// </summary>
        public const string Egl = "EGL";                           // selection ... gray/red/high

        // Alrinor AT9xx Trackers
        public const string LaserPointerOn = "Laser Pointer ON";   // request change
        public const string LaserPointerOff = "Laser Pointer OFF"; // request change
        public const string TiltCompensatorOn = "Tilt Compensator ON";   // request change
        public const string TiltCompensatorOff = "Tilt Compensator OFF"; // request change
        /// <summary>
        /// The value is Power Instrument Off, a different string from the Shut Down value of
        /// ShutDown above.
        /// </summary>
        public const string PowerOff = "Power Instrument Off";        // execute command
        public const string ShowVideoCamera = "Show Camera Video";// execute command
        public const string ShowRelativeMotion = "Show Relative Motion";      // execute command
        public const string SingleShotAutoFocus = "Single Shot Autofocus";    // execute command
        public const string Acquire = "Acquire";// execute command

        // transmission options
        public const string DataTransferOptions = "Data Transfer Settings";
        public const string ComPort = "COM Port";
        public const string IP = "IP";
        /// <summary>
        /// The value is Serial #, with a space and a hash sign.
        /// </summary>
        public const string SerialNum = "Serial #";
    }
    /// <summary>
    /// A second static class with a single constant, kept apart from InstStrings; its value
    /// contains spaces, so it too must be matched exactly.
    /// </summary>
    public static class InstStringsNonTranslatable
    {
        // items not currently translated to other languages
        public const string AlrinorTScanScannerParameters = "Alrinor TScan Scanner Parameters";
    }
}
