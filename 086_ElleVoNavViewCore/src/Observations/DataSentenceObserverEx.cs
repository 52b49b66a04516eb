/*
 * Observer base for a stream of one sentence type: Subscribe keeps the handle returned by a
 * non-null provider, OnCompleted disposes it through Unsubscribe, and OnNext and OnError do
 * nothing until a subclass overrides them.
 */
using System;

namespace ElleVo.NavViewCore.Observations
{
    public class DataSentenceObserverEx<T> : IObserver<T> where T : DataSentence
    {
        private IDisposable unsubscriber;

        public DataSentenceObserverEx()
            : base()
        {
        }

        public virtual void Subscribe(IObservable<T> provider)
        {
            if (provider != null)
                unsubscriber = provider.Subscribe(this);
        }

        public virtual void OnCompleted()
        {
            Unsubscribe();
        }

        public virtual void OnError(Exception e)
        {
        }

        public virtual void OnNext(T value)
        {
        }

        public virtual void Unsubscribe()
        {
            unsubscriber.Dispose();
        }
    }
}
