/*
 * Routes PropertyChanged notifications of one source to handlers kept per property name.
 * RegisterHandler takes the name from a lambda, stores the handler under it and subscribes through
 * PropertyChangedEventManager for that name; UnregisterHandler removes both. The source is held
 * only in a WeakReference, so once it has been collected neither call stores or subscribes
 * anything. ReceiveWeakEvent dispatches each notification by name, and a null or empty name runs
 * every handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;

namespace ElleVo.Common.ViewModel
{
    /// <summary>
    /// Calls a handler when the source raises PropertyChanged for a registered property.
    /// The source is held weakly through the event manager, so the observer does not keep it alive.
    /// </summary>
    public class PropertyObserver<TSource> : IWeakEventListener where TSource : INotifyPropertyChanged
    {
        /// <summary>
        /// One handler per property name; registering the same name again replaces the stored
        /// handler.
        /// </summary>
        private readonly Dictionary<string, Action<TSource>> handlers = new Dictionary<string, Action<TSource>>();
        private readonly WeakReference sourceReference;

        public PropertyObserver(TSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            sourceReference = new WeakReference(source);
        }

        /// <summary>
        /// Returns this so registrations can be chained, e.g. RegisterHandler(x =&gt; x.A,
        /// h1).RegisterHandler(x =&gt; x.B, h2).
        /// </summary>
        public PropertyObserver<TSource> RegisterHandler(Expression<Func<TSource, object>> expression, Action<TSource> handler)
        {
            var propertyName = GetPropertyName(expression);
            var source = GetSource();
            if (source != null)
            {
                handlers[propertyName] = handler;
                PropertyChangedEventManager.AddListener(source, this, propertyName);
            }
            return this;
        }

        public PropertyObserver<TSource> UnregisterHandler(Expression<Func<TSource, object>> expression)
        {
            var propertyName = GetPropertyName(expression);
            var source = GetSource();
            // The listener is removed only when a handler was stored under the name, so an
            // unregistered name leaves the event manager untouched.
            if (source != null && handlers.Remove(propertyName))
            {
                PropertyChangedEventManager.RemoveListener(source, this, propertyName);
            }
            return this;
        }

        private TSource GetSource()
        {
            return (TSource)sourceReference.Target;
        }

        private static string GetPropertyName(Expression<Func<TSource, object>> expression)
        {
            // A value-type property arrives boxed, so x => x.Count has a conversion to object as
            // its body, and the conversion's operand holds the member.
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }
            throw new ArgumentException("The expression names no property.", nameof(expression));
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType != typeof(PropertyChangedEventManager))
            {
                return false;
            }
            var propertyName = ((PropertyChangedEventArgs)e).PropertyName;
            var source = (TSource)sender;
            if (string.IsNullOrEmpty(propertyName))
            {
                // The handlers are copied first, so a handler that registers or unregisters during
                // the loop does not change the dictionary being enumerated.
                foreach (var handler in new List<Action<TSource>>(handlers.Values))
                {
                    handler(source);
                }
            }
            else if (handlers.TryGetValue(propertyName, out var handler))
            {
                handler(source);
            }
            return true;
        }
    }
}
