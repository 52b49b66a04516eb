/*
 * Disposable handles that undo a subscription. UnSubscriber removes its observer from a shared
 * list, and DictionaryUnSubscriber removes its key from a shared dictionary. Each locks on the
 * collection instance itself, so code that adds to the same collection must lock that instance for
 * the two to be serialised. A null collection makes Dispose do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElleVo.Common
{
    public class UnSubscriber<T> : IDisposable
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
                return;

            lock (observers)
            {
                observers.Remove(observer);
            }
        }
    }

    public class DictionaryUnSubscriber<T> : IDisposable
    {
        private readonly int key;
        private readonly IDictionary observers;
        private readonly IObserver<T> observer;

        public DictionaryUnSubscriber(IDictionary observers, int key, IObserver<T> observer)
        {
            this.key = key;
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            if (observers == null)
                return;

            lock (observers)
            {
                // Removes by key alone, whichever observer is stored there.
                observers.Remove(key);
            }
        }
    }
}
