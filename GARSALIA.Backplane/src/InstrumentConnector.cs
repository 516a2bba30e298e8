/*
 * Links one instrument to the backplane through an incoming data queue and an outgoing change
 * queue. Each packet is stamped with this connector before it is queued. The constructor starts an
 * InstrumentDataReceiver on the incoming queue, and it passes each batch to the backplane.
 * ShutDown shields both queues and then disposes the receiver.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Logging;

namespace GARSALIA.Backplane;

/// <summary>
/// The pair of queues that link input from an instrument to the backplane.
/// The Backplane exists everywhere in a process. The InstrumentConnector is an off-branch to the Backplane.
/// In any single process, there can be many InstrumentConnectors.
/// </summary>
public class InstrumentConnector
{
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentConnector");
    /// <summary>
    /// Backing field for LastUpdatesMeasurement, written with Interlocked.Exchange so a reference
    /// set from another thread is replaced atomically.
    /// </summary>
    private Measurement lastUpdatesMeasurement;

    /// <summary>
    /// The receiver checks the shield on the incoming queue and skips
    /// OnInstrumentPacketBatchFinished while it is active.
    /// </summary>
    public void ShieldQueues()
    {
        InstDataQueueIn.ActivateShield();
        InstrumentChangeQueueOut.ActivateShield();
    }

    /// <summary>
    /// Defaults to a test double until a real placement is assigned.
    /// </summary>
    public IMeasurementPlacement MeasurementPlacement { get; set; } = new MeasurementPlacementTestDouble();

    private InstrumentDataReceiver Receiver { get; }
    public GarsaliaQueueEx InstDataQueueIn { get; } = new("Inst Data IN")
    {
        LatestOnlyTypes = new List<Type>
        {
            typeof(InstPakProbeUpdate),
            typeof(InstPakScanUpdate),
            typeof(InstPakModelUpdate),
            typeof(InstPakMeasurementTargetChanged),
            typeof(InstPakPointCountChanged),
            typeof(QueueMarker)
        }
    };

    public GarsaliaQueueEx InstrumentChangeQueueOut { get; } = new("Inst Change OUT")
    {
        LatestOnlyTypes = new List<Type>
        {
            typeof(InstPakScanBufferUpdate),
            typeof(InstPakProbeUpdate),
            typeof(InstPakScanUpdate),
            typeof(InstPakModelUpdate),
            typeof(QueueMarker)
        }
    };

    /// <summary>
    /// The instrument's own length units, the source side of InstrumentToBuildingLengthUnits.
    /// </summary>
    public UnitsProfile Units = new();
    /// <summary>
    /// One-shot gate: SendLastUpdateAsMeasurement clears it, so it must be set true again before a
    /// second send.
    /// </summary>
    public bool AllowLastUpdateAsMeasurement { get; set; } = true;
    public bool AllowUpdatesLatch { get; set; } = true;

    /// <summary>
    /// BackPlane is assigned first because the receiver takes it and starts processing inside its
    /// own constructor.
    /// </summary>
    public InstrumentConnector(Backplane backplane)
    {
        BackPlane = backplane;

        Receiver = new InstrumentDataReceiver(InstDataQueueIn, BackPlane, this);
    }

    public bool ScanningInProcess { get; set; }

    /// <summary>
    /// Reads the building's current units on every access, so the factor follows later changes to
    /// building units.
    /// </summary>
    public double InstrumentToBuildingLengthUnits => UnitOfLength.GetConversionFactor(Units, BackPlane.bld.Converter.BuildingUnits);

    public Instrument BuildingInstrument { get; set; }

    public Backplane BackPlane { get; }

    public ScanBuffer IncomingScanBuffer { get; private set; }

    /// <summary>
    /// Lazily creates the buffer for whatever BuildingInstrument is at the first call; later
    /// instrument changes do not rebuild it.
    /// </summary>
    internal void EnsureValidScanBuffer()
    {
        if (IncomingScanBuffer == null)
        {
            IncomingScanBuffer = new ScanBuffer(BuildingInstrument);
        }
    }

    internal bool MeasurementDestinationChangedInProcessor { get; set; }

    public Measurement LastUpdatesMeasurement
    {
        get => lastUpdatesMeasurement;
        set => Interlocked.Exchange(ref lastUpdatesMeasurement, value);
    }
    
    /// <summary>
    /// Returns false when the gate is closed or no measurement is stored. Otherwise it closes the
    /// gate and queues the measurement and then its latch, in that order.
    /// </summary>
    public bool SendLastUpdateAsMeasurement()
    {
        if (!AllowLastUpdateAsMeasurement)
        {
            return false;
        }

        if (LastUpdatesMeasurement == null)
        {
            return false;
        }

        AllowLastUpdateAsMeasurement = false;

        AddToIncomingQueue(new InstPakProbeMeasurement { data = LastUpdatesMeasurement });
        AddToIncomingQueue(new InstPakProbeMeasurementAsUpdateLatch());
        return true;
    }

    /// <summary>
    /// Queues a latch packet after an update has been handled; it always returns true.
    /// </summary>
    public bool OnProbeUpdateProcessingCompleted()
    {
        AddToIncomingQueue(new InstPakProbeUpdateLatch());
        return true;
    }

    public void AddToIncomingQueue(InstPak pak)
    {
        pak.Connector = this;
        InstDataQueueIn.Enqueue(pak);
    }
    /// <summary>
    /// Objects that are not InstPak are queued without a connector stamp.
    /// </summary>
    public void AddToOutgoingQueue(object pak)
    {
        if (pak is InstPak instPak)
        {
            instPak.Connector = this;
        }

        InstrumentChangeQueueOut.Enqueue(pak);
    }

    /// <summary>
    /// Shielding comes first so a batch still in flight skips the batch-finished call before the
    /// receiver is disposed.
    /// </summary>
    public void ShutDown()
    {
        ShieldQueues();
        Receiver.Dispose();
    }
}
