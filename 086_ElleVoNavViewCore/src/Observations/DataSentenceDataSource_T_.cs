/*
 * Publishes data sentences of one type to two kinds of listeners: handlers of the
 * DataSentenceReceived event and IObserver<T> subscribers. PublishDataSentence drops null
 * sentences and raises the event either on a task or on the calling thread, depending on
 * UseWorkerThread. It then calls OnNext on each subscriber synchronously. Subscribe returns an
 * Unsubscriber that removes the observer from the shared list. Dispose completes the remaining
 * subscribers and then disposes the node's children through the base class.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.Events;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.Observations
{
    public class DataSentenceDataSource<T> : DataSource, IObservable<T>
        where T : DataSentence
    {
        public static DataSentenceDataSource<T> None = new DataSentenceDataSource<T>(new UniqueName("None", Guid.Empty));

        public static DataSentenceDataSource<T> Create(IUniqueName source, IXSerializable configSerializer = null)
        {
            return new DataSentenceDataSource<T>(source, configSerializer);
        }

        private readonly List<IObserver<T>> observers;

        public DataSentenceDataSource(IUniqueName source, IXSerializable configSerializer = null)
            : base(source, configSerializer)
        {
            observers = new List<IObserver<T>>();
        }

        public event EventHandler<DataSentenceEventArgs<T>> DataSentenceReceived;

        /// <summary>
        /// The delegate is copied to a local so an unsubscribe between the null check and the call
        /// cannot null it. Each handler runs in its own try block, so a throwing handler is traced
        /// and the rest still run.
        /// </summary>
        protected void NotifyNewDataSentence(T dataSentence)
        {
            EventHandler<DataSentenceEventArgs<T>> newData = DataSentenceReceived;
            if (newData != null)
            {
                DataSentenceEventArgs<T> args = new DataSentenceEventArgs<T>(dataSentence);

                foreach (EventHandler<DataSentenceEventArgs<T>> h in newData.GetInvocationList())
                {
                    try
                    {
                        h(this, args);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(e.ToString());
                    }
                }
            }
        }

        public void PublishDataSentence(T dataSentence)
        {
            if (dataSentence == null)
            {
                return;
            }

            if (UseWorkerThread)
            {
                Task.Factory.StartNew(() =>
                {
                    NotifyNewDataSentence(dataSentence);
                });
            }
            else
            {
                NotifyNewDataSentence(dataSentence);
            }

            // Subscribers are called here even when the event above was queued on a task, so they
            // may see a sentence before the event handlers do.
            foreach (var observer in observers)
            {
                observer.OnNext(dataSentence);
            }
        }

        public override void Dispose()
        {
            this.DataSentenceReceived = null;
            // Iterates a copy and rechecks membership because an observer's OnCompleted may
            // dispose an Unsubscriber and take observers out of the list while the loop runs.
            foreach (var observer in this.observers.ToArray())
            {
                if (this.observers.Contains(observer))
                {
                    observer.OnCompleted();
                }
            }

            this.observers.Clear();
            base.Dispose();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // A duplicate observer is not added a second time, but a fresh Unsubscriber is still
            // returned; disposing any of them removes the single entry.
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }

            return new Unsubscriber<T>(observers, observer);
        }
    }

    // ReSharper disable once TypeParameterCanBeVariant
    internal class Unsubscriber<T> : IDisposable
    {
        private readonly List<IObserver<T>> observers;
        private readonly IObserver<T> observer;

        public Unsubscriber(List<IObserver<T>> observers, IObserver<T> observer)
        {
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            // Disposing more than once does nothing further, because List.Remove returns false
            // once the observer is gone.
            if (observer != null)
            {
                observers.Remove(observer);
            }
        }
    }
}
