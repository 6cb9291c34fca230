// Stand-in for the Prism library (not served by NuGet here): events between loosely coupled parts.
using System.Reflection;

namespace Prism.Events
{
    /// <summary>
    /// Prism also offers BackgroundThread; this stub has only these two options.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// One event object per event type; UIThread subscribers are posted to the context that was
    /// current when the aggregator was made.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();
        private readonly SynchronizationContext? _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _uiContext };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Subscribers are held weakly: a subscriber that is no longer used elsewhere is dropped.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new();

        public SynchronizationContext? SynchronizationContext { get; set; }

        protected void InternalSubscribe(Delegate action, ThreadOption threadOption)
        {
            lock (_subscriptions)
                _subscriptions.Add(new Subscription(action, threadOption));
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var found = _subscriptions.FindIndex(s => s.Method == action.Method && s.Target == action.Target);
                if (found >= 0)
                    _subscriptions.RemoveAt(found);
            }
        }

        protected void InternalPublish(params object?[] arguments)
        {
            List<(object? target, Subscription subscription)> alive = new();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.IsCollected);
                foreach (var subscription in _subscriptions)
                    alive.Add((subscription.Target, subscription));
            }

            foreach (var (target, subscription) in alive)
            {
                if (subscription.IsCollected)
                    continue;
                void Call() => subscription.Method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => Call(), null);
                        break;
                    default:
                        Call();
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            private readonly WeakReference? _target;

            public Subscription(Delegate action, ThreadOption threadOption)
            {
                Method = action.Method;
                ThreadOption = threadOption;
                if (action.Target != null)
                    _target = new WeakReference(action.Target);
            }

            public MethodInfo Method { get; }
            public ThreadOption ThreadOption { get; }
            public object? Target => _target?.Target;
            public bool IsCollected => _target != null && !_target.IsAlive;
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Unlike Prism, Subscribe returns no SubscriptionToken and has no filter or
        /// keepSubscriberReferenceAlive overloads, so a subscriber with a target is always held
        /// weakly.
        /// </summary>
        public void Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);
        public void Subscribe(Action action, ThreadOption threadOption) => InternalSubscribe(action, threadOption);
        public void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);
        public void Publish() => InternalPublish();
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption) => InternalSubscribe(action, threadOption);
        public void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);
        public void Publish(TPayload payload) => InternalPublish(payload);
    }
}
