using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;

namespace GARSALIA.Backplane;

/// <summary>
/// Drains this connector's incoming queue on its own thread and passes each batch to the backplane.
/// </summary>
public class InstrumentDataReceiver : GarsaliaQueueProcessor
{
    private static readonly Logging.ILogIt logger = Logging.LogItFactory.Instance.GetLogger("InstrumentDataReceiver");

    /// <summary>
    /// the object from which to get units, instruments, etc. Change this to use with a differnt Backplane.
    /// This must be the Backplane running in the same process where this is instantiated.
    /// </summary>
    private readonly Backplane backplane;
    private readonly InstrumentConnector connector;
    public InstrumentDataReceiver(GarsaliaQueue queue, Backplane backplane, InstrumentConnector connector) : base(queue)
    {
        this.backplane = backplane;
        this.connector = connector;
        StartProcessor(ThreadPriority.Normal, true);
    }

    public override async Task OnProcessData(List<object> data)
    {
        // A null or empty batch is ignored, and no batch-finished event fires.
        if ((data?.Count ?? 0) < 1)
        {
            return;
        }

        // Passes the shield as a lambda so the backplane can see a shutdown mid-batch.
        backplane.OnInstrumentPacketsReceived(data, () => QueueShieldActive);
        // Batch completion is skipped once shielded, so nothing goes to a connector shutting down.
        if (!QueueShieldActive)
        {
            backplane.OnInstrumentPacketBatchFinished(connector);
        }

        // Markers are handled last, so anyone waiting on one knows the batch before it was
        // processed.
        GarsaliaQueue.ProcessQueueMarkers(data);
    }
}
