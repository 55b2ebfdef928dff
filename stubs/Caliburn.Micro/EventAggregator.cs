// Stand-in for Caliburn.Micro, written for this project: the event aggregator and its handler
// interfaces. No WPF types here, so it loads under Mono in tests. Subscribers are held weakly, so a
// subscriber nobody else references stops receiving messages once collected.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Caliburn.Micro
{
    /// <summary>
    /// Marker for message handlers.
    /// </summary>
    public interface IHandle
    {
    }

    /// <summary>
    /// Handles messages of type <typeparamref name="TMessage"/> (and of types derived from it).
    /// </summary>
    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    /// <summary>
    /// Publishes messages to subscribers.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// Subscribes every IHandle&lt;T&gt; the instance implements. Subscribing twice has no effect.
        /// </summary>
        void Subscribe(object subscriber);

        /// <summary>
        /// Delivers the message to every subscriber handling its type; <paramref name="marshal"/>
        /// runs the delivery (e.g. inline, or on the UI thread).
        /// </summary>
        void Publish(object message, Action<Action> marshal);
    }

    /// <summary>
    /// Publishing shortcuts.
    /// </summary>
    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// Delivers the message on the calling thread before returning.
        /// </summary>
        public static void PublishOnCurrentThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => action());
        }

        /// <summary>
        /// Delivers the message on the UI thread (Execute.OnUIThread) and waits for it.
        /// </summary>
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }
    }

    /// <summary>
    /// Default event aggregator.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }

            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                if (_subscriptions.Any(s => s.Matches(subscriber)))
                {
                    return;
                }

                _subscriptions.Add(new Subscription(subscriber));
            }
        }

        public virtual void Publish(object message, Action<Action> marshal)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (marshal == null)
            {
                throw new ArgumentNullException(nameof(marshal));
            }

            Subscription[] targets;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                targets = _subscriptions.ToArray();
            }

            Type messageType = message.GetType();
            marshal(() =>
            {
                foreach (var subscription in targets)
                {
                    subscription.Deliver(message, messageType);
                }
            });
        }

        private sealed class Subscription
        {
            private readonly WeakReference _reference;
            private readonly KeyValuePair<Type, MethodInfo>[] _handlers;

            public Subscription(object subscriber)
            {
                _reference = new WeakReference(subscriber);
                _handlers = subscriber.GetType().GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>))
                    .Select(i => new KeyValuePair<Type, MethodInfo>(i.GetGenericArguments()[0], i.GetMethod("Handle")))
                    .ToArray();
            }

            public bool IsAlive
            {
                get { return _reference.IsAlive; }
            }

            public bool Matches(object subscriber)
            {
                return ReferenceEquals(_reference.Target, subscriber);
            }

            public void Deliver(object message, Type messageType)
            {
                object target = _reference.Target;
                if (target == null)
                {
                    return;
                }

                foreach (var handler in _handlers)
                {
                    if (!handler.Key.IsAssignableFrom(messageType))
                    {
                        continue;
                    }

                    try
                    {
                        handler.Value.Invoke(target, new[] { message });
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
            }
        }
    }
}
