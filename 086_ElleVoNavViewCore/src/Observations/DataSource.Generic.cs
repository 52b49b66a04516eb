/*
 * Typed node of the data source tree that raises NewObservation for observations of one type.
 * Publish skips null observations and does nothing while IsPublishingDisabled is set. Otherwise
 * handlers run on a thread-pool task when UseWorkerThread is set, or on the caller's thread. The
 * deprecated PublishObservation path, reached through a parent's routing, also requires the
 * runtime type to equal T exactly. ObservationType reports T, which the parent uses to pick this
 * child.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.Events;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations
{
    public class DataSource<T> : DataSource, IObservationPublisher<T>
        where T : Observation
    {
        public static DataSource<T> None = new DataSource<T>(new UniqueName("None", Guid.Empty));

        public static DataSource<T> Create(IUniqueName source, IXSerializable configSerializer = null)
        {
            return new DataSource<T>(source, configSerializer);
        }

        public DataSource(IUniqueName source, IXSerializable configSerializer = null) : base(source, configSerializer)
        {
            // Set after the base constructor, which resets isSelectable to false, so typed sources
            // are selectable while plain grouping nodes are not.
            this.isSelectable = true;
        }

        public override Type ObservationType { get { return typeof(T); } }

        public Type GetObservationType()
        {
            return typeof(T);
        }

        public event EventHandler<ObservationEventArgs<T>> NewObservation;

        protected void NotifyNewObservation(T observation)
        {
            EventHandler<ObservationEventArgs<T>> newData = NewObservation;
            if (newData != null)
            {
                var args = new ObservationEventArgs<T>(observation);

                // Each handler is invoked separately, so an exception is written to the trace and
                // later handlers still receive the observation.
                foreach (EventHandler<ObservationEventArgs<T>> h in newData.GetInvocationList())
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

        [Obsolete("PublishObservation is deprecated, please use Publish(T observation) instead.")]
        public override void PublishObservation(Observation observation)
        {
            // The GetType() equality test means an observation whose type derives from T is
            // ignored here.
            if (!IsPublishingDisabled && observation != null && observation.GetType() == typeof(T))
            {
                if (UseWorkerThread)
                {
                    Task.Run(() =>
                    {
                        NotifyNewObservation((T) observation);
                    });
                }
                else
                {
                    NotifyNewObservation((T) observation);
                }
            }
        }

        public virtual void Publish(T observation)
        {
            if (!IsPublishingDisabled && observation != null)
            {
                // With the worker thread each observation gets its own Task.Run, so handlers may
                // receive successive observations concurrently or out of order.
                if (UseWorkerThread)
                {
                    Task.Run(() =>
                    {
                        NotifyNewObservation(observation);
                    });
                }
                else
                {
                    NotifyNewObservation(observation);
                }
            }
        }

        public override void Dispose()
        {
            // Clearing the event first stops further notifications before the children are
            // disposed by the base class.
            NewObservation = null;
            base.Dispose();
        }
    }
}
