using System;
using System.Collections.Generic;
using GARSALIA.Logging;

namespace GARSALIA.Core
{
    /// <summary>
    /// Stages of a culture change. Set is what the culture settings fire; the others are what
    /// listeners register for, notified in this order: CultureChanged, IncludingVmRedraw,
    /// AfterCultureChanged.
    /// </summary>
    public enum CultureEvents
    {
        Set,
        CultureChanged,
        IncludingVmRedraw,
        AfterCultureChanged
    }

    /// <summary>
    /// The culture-change event. Firing Set (with the new CultureInfo as payload) notifies the
    /// listeners of every stage in order; firing a single stage notifies only its listeners.
    /// </summary>
    public class CultureChangedEvent
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(CultureChangedEvent));
        private readonly EventManager<CultureEvents> _events = new EventManager<CultureEvents>(CultureEvents.AfterCultureChanged);

        public IDisposable Register(CultureEvents evt, Action<object> observer) => _events.Register(evt, observer);

        /// <summary>Listens to the plain CultureChanged stage.</summary>
        public IDisposable Register(Action<object> observer) => _events.Register(CultureEvents.CultureChanged, observer);

        public void Fire(CultureEvents evt, object payload)
        {
            if (evt != CultureEvents.Set)
            {
                _events.Fire(evt, payload);
                return;
            }
            logger.Info($"Culture set to {payload}");
            foreach (var stage in new List<CultureEvents> { CultureEvents.CultureChanged, CultureEvents.IncludingVmRedraw, CultureEvents.AfterCultureChanged })
            {
                _events.Fire(stage, payload);
            }
        }
    }
}
