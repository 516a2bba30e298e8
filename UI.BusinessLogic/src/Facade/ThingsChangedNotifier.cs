/*
 * Forwards building change notifications to subscribers of ThingsChangedEvent through a queue that
 * a background processor drains, so NotifyOfThingsChanged returns after enqueuing. The constructor
 * creates the queue's processor and starts it at once; Pause and Resume hold and restart it, and
 * Dispose disposes it. Each processed batch is filtered to BuildingChangeNotification objects and
 * published through the Prism event aggregator taken from the current IoC container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using Prism.Events;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade;

public class ThingsChangedNotifier : IDisposable
{
    private readonly IFacade _facade;
    internal class NotifierProcesser : GarsaliaQueueProcessor
    {
        public NotifierProcesser(GarsaliaQueue queueToProcess) : base(queueToProcess)
        {
            SetCycleSleep(100);
            StartProcessor(ThreadPriority.Normal, true);
        }

        public override async Task OnProcessData(List<object> data)
        {
            // Lists are queued item by item, so every BuildingChangeNotification arrives on its
            // own and OfType keeps them all; if there is no container, the batch is dropped.
            var onlyToys = data.OfType<BuildingChangeNotification>();
            // OfType is deferred, so the filter runs when the payload enumerates it; a batch with
            // no notifications still publishes an event with an empty sequence.
            IoC.Current.Container?.GetInstance<IEventAggregator>()?.GetEvent<ThingsChangedEvent>().Publish(new ThingsChangedPayload(onlyToys));
        }
    }
    private NotifierProcesser _notifyProcessor;
    private GarsaliaQueueEx _queue = new("ThingChangeNotifier");

    public ThingsChangedNotifier(IFacade facade)
    {
        _facade = facade;
        _notifyProcessor = new NotifierProcesser(_queue);
    }

    public void Pause()
    {
        _notifyProcessor.PauseThread(false);
    }

    public void Resume()
    {
        _notifyProcessor.ResumeThread(false);
    }

    public void NotifyOfThingsChanged(List<BuildingChangeNotification> changes)
    {
        _queue.Enqueue(changes);
    }

    public void Dispose()
    {
        _notifyProcessor?.Dispose();
    }
}
