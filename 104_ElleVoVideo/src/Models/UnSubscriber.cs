/*
 * Disposable handles returned by subscription calls. Disposing one removes its observer, either
 * directly from a list or dictionary under that collection's own lock, or through the host's
 * Remove so the host can react. A handle built with a null collection or host does nothing when
 * disposed.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Video.Models
{
    internal class UnSubscriber<T> : IDisposable
    {
        private readonly List<IObserver<T>> observers;
        private readonly IObserver<T> observer;

        public UnSubscriber(List<IObserver<T>> observers, IObserver<T> observer)
        {
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            if (observers == null)
            {
                return;
            }

            // Locks the list itself, which is the same object the players lock when adding and
            // taking snapshots. Removing an observer that is already gone does nothing.
            lock (observers)
            {
                observers.Remove(observer);
            }
        }
    }
    internal class PlayerObserverUnSubscriber<T> : IDisposable
    {
        private readonly IHaveObservers<T> observerHost;
        private readonly IObserver<T> observer;

        public PlayerObserverUnSubscriber(IHaveObservers<T> observerHost, IObserver<T> observer)
        {
            this.observerHost = observerHost;
            this.observer = observer;
        }

        /// <summary>
        /// Goes through the host, so Player can stop its source once no frame or ref observers
        /// remain.
        /// </summary>
        public void Dispose()
        {
            if (observerHost == null)
            {
                return;
            }

            observerHost.Remove(observer);
        }
    }

    internal class PlayerRefObserverUnSubscriber<T> : IDisposable
    {
        private readonly IHaveRefObservers<T> observerHost;
        private readonly IRefObserver<T> observer;

        public PlayerRefObserverUnSubscriber(IHaveRefObservers<T> observerHost, IRefObserver<T> observer)
        {
            this.observerHost = observerHost;
            this.observer = observer;
        }

        public void Dispose()
        {
            if (observerHost == null)
            {
                return;
            }

            observerHost.Remove(observer);
        }
    }

    /// <summary>
    /// Removal is by key alone; the stored observer is not consulted.
    /// </summary>
    internal class DictionaryUnSubscriber<T> : IDisposable
    {
        private readonly System.Collections.IDictionary observers;
        private readonly IObserver<T> observer;
        private readonly int key;

        public DictionaryUnSubscriber(System.Collections.IDictionary observers, int key, IObserver<T> observer)
        {
            this.key = key;
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            if (observers == null)
            {
                return;
            }

            lock (observers)
            {
                observers.Remove(key);
            }
        }
    }

    internal class UnSubscriberRef<T> : IDisposable
    {
        private readonly List<IRefObserver<T>> observers;
        private readonly IRefObserver<T> observer;

        public UnSubscriberRef(List<IRefObserver<T>> observers, IRefObserver<T> observer)
        {
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            if (observers == null)
            {
                return;
            }

            lock (observers)
            {
                observers.Remove(observer );
            }
        }
    }
}
