using GARSALIA.Core;
using System;
using System.Collections.Generic;
using GARSALIA.Data.Framework;

namespace GARSALIA.Instruments.Interface
{

    /// <summary>
    /// This class is designed around being a watered down version of a "WinnowingQueue"...that doesn't kow or care about network ID stuff
    /// (i.e. it's designed for a single stream of data)
    /// </summary>
    public class InstrumentInterfaceConnector
    {

        /// <summary>
        /// Outgoing queue. For probe measurements and queue markers, only the latest item of each
        /// type is kept, so a slow consumer skips stale ones instead of falling behind.
        /// </summary>
        public GarsaliaQueueEx InstrumentInterfaceChangeQueueOut { get; } = new GARSALIA.Core.GarsaliaQueueEx("Inst Interface OUT") { LatestOnlyTypes = new List<Type> { typeof(InstInterfacePakProbeMeasurement), typeof(QueueMarker) } };

        // host to instrument
        public void AddToOutgoingQueue(object pak)
        {
            // Non-InstInterfacePak objects are still queued, just without a back-reference to the
            // connector.
            InstInterfacePak interfacePak = pak as InstInterfacePak;    
            if(interfacePak != null)
            {
                // The back-reference lets a consumer of the packet reach the connector it came
                // from.
                interfacePak.Connector = this;
            }
            this.InstrumentInterfaceChangeQueueOut.Enqueue(pak);
        }
    }

    // I scoped these here instead of InstrumentConduit.cs because of the heavy interdependence between these bastages and the Connector...even if it is only a single concrete reference.
    public class InstInterfacePak { public InstrumentInterfaceConnector Connector { get; set; } }
    public class InstInterfacePakProbeTipChange : InstInterfacePak { }
    public class InstInterfacePakProbeStatusUpdate : InstInterfacePak { public StatusChangedEventArgs args; }    
    public class InstInterfacePakProbeButton : InstInterfacePak { }
    public class InstInterfacePakCurrentProfileChange : InstInterfacePak { }
    public class InstInterfacePakAddInSettingsChange : InstInterfacePak { }
    public class InstInterfacePakScanSignal : InstInterfacePak { }
    public class InstInterfacePakPointScanSignal : InstInterfacePak { }
    public class InstInterfacePakScanMeasurement : InstInterfacePak { }
    public class InstInterfacePakModelUpdate : InstInterfacePak { }
    public class InstInterfacePakWeatherUpdate : InstInterfacePak { }
    public class InstInterfacePakScanBufferUpdate : InstInterfacePak { }
    public class InstInterfacePakScanBufferAction : InstInterfacePak { }
    public class InstInterfacePakProbeMeasurement : InstInterfacePak { }
    /// <summary>
    /// Carries the exit code and process id of an add-in process that has ended.
    /// </summary>
    public class InstInterfacePakAddInProcessTermination : InstInterfacePak
    {
        public int ExitCode;
        public int ProcessId;
    }
    public class InstInterfacePakPowerLockUpdate : InstInterfacePak
    {
    }
    public class InstInterfacePakSearchCompleted : InstInterfacePak
    {
    }
    public class InstInterfacePakProbeUpdate : InstInterfacePak
    {
        public Measurement data;
    }
    public class InstInterfacePakScanUpdate : InstInterfacePak
    {
        public Measurement data;
    }
    public class InstInterfacePakMadeNewMeshDestination : InstInterfacePak
    {
        public Cubby newDestination;
    }

}
