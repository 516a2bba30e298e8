/*
 * Exposes one container-shared notifier whose register and fire methods both delegate to the same
 * lazily created AsyncEventManager, so handlers registered for a project event receive payloads
 * fired for it.
 */
using GARSALIA.Core;
using System;
using System.Composition;
using System.Threading.Tasks;
using UI.Interfaces;

namespace UI.BusinessLogic
{
    [Shared]
    [Export(typeof(IAppProjectNotify))]
    public class AppProjectNotifier : IAppProjectNotify
    {
        private AsyncEventManager<AppProjectEvent> _eventManager;
        /// <summary>
        /// Built on first access from either method, so registrations and fires always reach this
        /// single instance.
        /// </summary>
        public AsyncEventManager<AppProjectEvent> EventManager => _eventManager ?? (_eventManager = new AsyncEventManager<AppProjectEvent>(AppProjectEvent.ProjectSavedToFile));

        public IDisposable RegisterAppEvent(AppProjectEvent evt, Func<object, Task> action)
        {
            return EventManager.Register(evt, action);
        }

        public Task FireAppEvent(AppProjectEvent evt, object payload)
        {
           return EventManager.Fire(evt, payload);
        }
    }
}
