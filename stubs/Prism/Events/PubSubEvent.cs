// Stand-in for Prism's Prism.Events.PubSubEvent<TPayload> (Prism is not served).
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
            => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var subscription = new Subscription(action, keepSubscriberReferenceAlive, threadOption, SynchronizationContext);
            subscription.Token = new SubscriptionToken(Unsubscribe);
            return Add(subscription);
        }

        public virtual void Publish(TPayload payload) => InternalPublish(payload);

        public void Unsubscribe(Action<TPayload> subscriber)
            => Remove(s => s is Subscription sub && sub.Matches(subscriber));

        private sealed class Subscription : ISubscription
        {
            private readonly Action<TPayload> _strong;
            private readonly WeakReference _weakTarget;
            private readonly MethodInfo _method;
            private readonly ThreadOption _threadOption;
            private readonly SynchronizationContext _context;

            public Subscription(Action<TPayload> action, bool keepAlive, ThreadOption threadOption, SynchronizationContext context)
            {
                // A weakly held subscriber does not keep its target alive; a static method has no
                // target and is always held.
                if (keepAlive || action.Target == null)
                    _strong = action;
                else
                {
                    _weakTarget = new WeakReference(action.Target);
                    _method = action.Method;
                }
                _threadOption = threadOption;
                _context = context;
            }

            public SubscriptionToken Token { get; set; }

            private Action<TPayload> GetAction()
            {
                if (_strong != null) return _strong;
                var target = _weakTarget.Target;
                return target == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, _method);
            }

            public bool Matches(Action<TPayload> action)
            {
                var mine = GetAction();
                return mine != null && mine.Target == action.Target && mine.Method == action.Method;
            }

            public Action<object[]> GetExecutionStrategy()
            {
                var action = GetAction();
                if (action == null) return null;
                return args =>
                {
                    var payload = args != null && args.Length > 0 && args[0] != null ? (TPayload)args[0] : default;
                    switch (_threadOption)
                    {
                        case ThreadOption.BackgroundThread:
                            Task.Run(() => action(payload));
                            break;
                        // Here a null context, or a call already on that context, runs the handler
                        // at once. Prism instead throws InvalidOperationException at Subscribe
                        // when UIThread is asked for without a context, and always posts.
                        case ThreadOption.UIThread when _context != null && _context != SynchronizationContext.Current:
                            _context.Post(_ => action(payload), null);
                            break;
                        default:
                            action(payload);
                            break;
                    }
                };
            }
        }
    }
}
