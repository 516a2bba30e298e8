using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using UI.BusinessLogic;
using UI.Injection;
using UI.Interfaces.UI;

namespace UI.Graphics3D.Models
{
    /// <summary>
    /// The keys held while the mouse works the graphics, as the windows report them through the
    /// PreviewKeyDown/PreviewKeyUp events. ResetKeyState forgets them, so a key released while
    /// another window had focus does not stay held.
    /// </summary>
    public static class GraphicsKeyStateManager
    {
        private static readonly HashSet<Key> _pressed = new HashSet<Key>();
        private static bool _subscribed;

        public static IReadOnlyCollection<Key> GetKeyState()
        {
            Subscribe();
            lock (_pressed)
            {
                return _pressed.ToList();
            }
        }

        public static void ResetKeyState()
        {
            Subscribe();
            lock (_pressed)
            {
                _pressed.Clear();
            }
        }

        /// <summary>
        /// Exclusive: no other key may be held. Key.None asks whether no key is held at all.
        /// </summary>
        public static bool IsKeyPressed(Key key, bool exclusive)
        {
            var state = GetKeyState();
            if (key == Key.None)
            {
                return state.Count == 0;
            }
            return state.Contains(key) && (!exclusive || state.Count == 1);
        }

        private static void Subscribe()
        {
            if (_subscribed)
            {
                return;
            }
            var aggregator = IoC.GetInstance<IEventAggregator>();
            if (aggregator == null)
            {
                return;
            }
            _subscribed = true;
            aggregator.GetEvent<PreviewKeyDown>().Subscribe(k => { lock (_pressed) { _pressed.Add(k); } }, true);
            aggregator.GetEvent<PreviewKeyUp>().Subscribe(k => { lock (_pressed) { _pressed.Remove(k); } }, true);
        }
    }
}
