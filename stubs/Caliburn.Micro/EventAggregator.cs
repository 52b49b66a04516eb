// Stand-in for Caliburn.Micro 3.x: EventAggregator, delivers each published message to the subscribers that handle its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>
    /// Enables loosely-coupled publication of and subscription to events. Subscribers are held by
    /// weak references; a subscriber that has been collected is dropped at the next publication.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        /// <summary>
        /// Subscribe registers each subscriber once, held by a weak reference, and indexes its
        /// IHandle&lt;T&gt; Handle methods by T. Publish copies the handler list under the lock.
        /// Inside the marshal action it calls each Handle method whose type is assignable from the
        /// message's runtime type, then removes handlers whose target has been collected. Non-null
        /// return values go to HandlerResultProcessing, which starts IEnumerable&lt;IResult&gt;
        /// results as coroutines.
        /// </summary>
        private readonly List<Handler> handlers = new List<Handler>();

        /// <summary>Processing of handler results on publication thread (an IEnumerable&lt;IResult&gt; runs as a coroutine).</summary>
        public static Action<object, object> HandlerResultProcessing = (target, result) =>
        {
            if (result is IEnumerable<IResult> coroutine)
            {
                var viewAware = target as IViewAware;
                var view = viewAware?.GetView();
                var context = new CoroutineExecutionContext { Target = target, View = view };

                Coroutine.BeginExecute(coroutine.GetEnumerator(), context);
            }
        };

        /// <inheritdoc />
        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }

            lock (handlers)
            {
                if (handlers.Any(x => x.Matches(subscriber)))
                {
                    return;
                }

                handlers.Add(new Handler(subscriber));
            }
        }

        /// <inheritdoc />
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

            Handler[] toNotify;
            lock (handlers)
            {
                toNotify = handlers.ToArray();
            }

            marshal(() =>
            {
                var messageType = message.GetType();

                var dead = toNotify
                    .Where(handler => !handler.Handle(messageType, message))
                    .ToList();

                if (dead.Any())
                {
                    lock (handlers)
                    {
                        dead.Apply(x => handlers.Remove(x));
                    }
                }
            });
        }

        private class Handler
        {
            private readonly WeakReference reference;
            private readonly Dictionary<Type, MethodInfo> supportedHandlers = new Dictionary<Type, MethodInfo>();

            public Handler(object handler)
            {
                reference = new WeakReference(handler);

                var interfaces = handler.GetType().GetInterfaces()
                    .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IHandle<>));

                foreach (var handleInterface in interfaces)
                {
                    var type = handleInterface.GetGenericArguments()[0];
                    var method = handleInterface.GetMethod("Handle", new[] { type });

                    if (method != null)
                    {
                        supportedHandlers[type] = method;
                    }
                }
            }

            public bool Matches(object instance)
            {
                return reference.Target == instance;
            }

            /// <summary>Delivers the message; false when the subscriber is gone.</summary>
            public bool Handle(Type messageType, object message)
            {
                var target = reference.Target;
                if (target == null)
                {
                    return false;
                }

                foreach (var pair in supportedHandlers)
                {
                    if (pair.Key.IsAssignableFrom(messageType))
                    {
                        var result = pair.Value.Invoke(target, new[] { message });

                        if (result != null)
                        {
                            HandlerResultProcessing(target, result);
                        }
                    }
                }

                return true;
            }
        }
    }
}
