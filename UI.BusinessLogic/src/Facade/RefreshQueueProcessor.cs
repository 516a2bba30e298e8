/*
 * A background processor that refreshes queued IRefreshable items in batches and handles pause
 * markers at the end of each batch. The constructor starts its thread at below-normal priority
 * with a cycle sleep of 100.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Logging;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
  public class RefreshQueueProcessor : GarsaliaQueueProcessor
  {
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(RefreshQueueProcessor));

    public RefreshQueueProcessor(GarsaliaQueue queueToProcess) : base(queueToProcess)
    {
      StartProcessor(ThreadPriority.BelowNormal, true);
      SetCycleSleep(100);
    }

    public class PauseMarker : QueueMarker
    { }

    public override async Task OnProcessData(List<object> data)
    {
      // Duplicate requests in one batch are refreshed once. For example, the batch [A, B, A]
      // refreshes A and B and logs 1 ignored request.
      var items = data.Distinct().ToList();
      var numRedundantRequests = data.Count - items.Count();
      if (numRedundantRequests > 0)
        logger.Warn($"Ignored {numRedundantRequests} redundant refresh requests");

      var pauses = new List<PauseMarker>();

      foreach (var dat in items)
      {
        // Stops mid-batch on dispose or while the queue shield is active. The remaining items are
        // not refreshed, but the pause and queue markers below are still processed.
        if (_disposed || QueueShieldActive)
          break;

        if (dat is PauseMarker pauseMarker)
          pauses.Add(pauseMarker);
        else
        {
          // A failing refresh is logged, and the rest of the batch continues.
          try
          {
            if (dat is IRefreshable refreshable)
            {
              refreshable.ProcessorRefresh();
            }
          }
          catch (System.Exception e)
          {
            logger.Error($"Unable to refresh {dat}", e);
          }
        }
      }

      if (pauses.Any())
        PauseThread(false);
      
      foreach (var pauseMarker in pauses)
        pauseMarker.ProcessMarkerPacket();

      GarsaliaQueue.ProcessQueueMarkers(data);
    }

    public override void Dispose()
    {
      // When not paused, waits until a marker placed on the queue has been processed before
      // tearing down.
      if (!Paused)
      {
        queueToProcess.MarkQueueAndWaitForMarkerToBeProcessed();
      }
      base.Dispose();
    }
  }
}
