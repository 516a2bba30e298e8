/*
 * Defines the packet types that instrument connectors hand to Backplane. Each packet carries its
 * Connector, and Backplane sends replies back through it. Payloads are public fields with no
 * checks.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;


namespace GARSALIA.Backplane
{
    /* ======================================================================*/
    public class InstPak
    {
        /// <summary>
        /// Most Backplane handlers dereference this without a null check.
        /// </summary>
        public InstrumentConnector Connector { get; set; }
    }

    public class InstPakStatusChanged : InstPak
    {
        public StatusChangedEventArgs args;
    }

    public class InstPakPowerSourceUpdate : InstPak
    {
        public PowerSource powerSourceInfo;
    }

    public class InstPakConnectionAttributesUpdate : InstPak
    {
        public ConnectionAttributes attributesUpdate;
    }

    public class InstPakPopUIwithOkButton : InstPak
    {
        public InstrumentAction contents;
        public string labelForOKButton;
    }

    public class InstPakNextFeature : InstPak
    {
    }

    public class InstPakWeatherReport : InstPak
    {
        public WeatherStationData weather;
    }

    public class InstPakProbeMeasurement : InstPak
    {
        /// <summary>
        /// When several of these arrive in one batch, Backplane merges their pointData into the
        /// first one.
        /// </summary>
        public Measurement data;
    }

    public class InstPakProbeMeasurementAsUpdateLatch : InstPak
    {
        // whatever measurement event comes after this one is directed in toward the position update...
    }

    public class InstPakProbeUpdate : InstPak
    {
        /// <summary>
        /// Backplane also sends empty instances of this type back to the connector, so data can be
        /// null.
        /// </summary>
        public Measurement data;
    }

    public class InstPakProbeUpdateLatch : InstPak
    {
        // only the next one of these...
    }

    public class InstPakLevelMeasurement : InstPak
    {
        public NTransform levelFrame;
    }

    public class InstPakPowerLockToggled : InstPak
    {
        // When the laser is turned on or off - all about power - not about the kind of scanning/probing happening -- that is a different message.
        public bool PowerLockEnabled;
    }

    public class InstPakDriveCompleted : InstPak
    {
        public bool DriveSuccessful;
    }

    public class InstPakSearchCompleted : InstPak
    {
        public bool SearchSuccessful;
    }

    public class InstPakProbeButton : InstPak
    {
        public ProgrammableButton button;
    }

    public class InstPakProbeTipChange : InstPak
    {
        public double radius;
        public string name;
        public bool userSelectable;
        public targetType tgtType;
    }

    public class InstPakMeasureProfileChange : InstPak
    {
        public string name;
    }

    public class InstPakScanMeasurement : InstPak
    {
        /// <summary>
        /// Backplane scales this cloud in place into building units after echoing the packet.
        /// </summary>
        public Measurement data;
    }

    public class InstPakScanUpdate : InstPak
    {
        /// <summary>
        /// Backplane also sends empty instances back out, so data can be null.
        /// </summary>
        public Measurement data;
    }

    public class InstPakMeshData : InstPak
    {
        /// <summary>
        /// Backplane reads this without a null check, so it must be set.
        /// </summary>
        public Measurement data;
    }
}
