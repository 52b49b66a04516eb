/*
 * Relays observations from a typed data source as untyped ObservationReceived events.
 * MakeForGeneric builds ObservationTrigger<T> for the source's observation type at run time. The
 * typed subclass subscribes in its constructor and skips default observations. Dispose detaches it
 * from the data source.
 */
using System;
using ElleVo.Common.Annotations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.NavViewCore.Observations
{
    public abstract class ObservationTrigger : IDisposable
    {
        [CanBeNull]
        public static ObservationTrigger MakeForGeneric([NotNull] DataSource dataSource)
        {
            var type = dataSource.ObservationType;
            return Activator.CreateInstance(typeof(ObservationTrigger<>).MakeGenericType(type), dataSource) as ObservationTrigger;
        }

        public event EventHandler<ObservationEventArgs<Observation>> ObservationReceived;

        protected virtual void OnObservationReceived(ObservationEventArgs<Observation> e)
        {
            ObservationReceived?.Invoke(this, e);
        }

        public virtual void Dispose()
        {
        }
    }

    public class ObservationTrigger<T> : ObservationTrigger where T : Observation
    {
        private readonly DataSource<T> dataSource;

        public ObservationTrigger(DataSource<T> dataSource)
        {
            this.dataSource = dataSource ?? throw new ArgumentOutOfRangeException();
            // The data source holds this handler, and so keeps the trigger reachable, until
            // Dispose removes it.
            this.dataSource.NewObservation += this.OnNewObservation;
        }

        private void OnNewObservation(object sender, ObservationEventArgs<T> e)
        {
            // Default observations are dropped without raising ObservationReceived.
            if (e.Observation == default(T))
                return;
            OnObservationReceived((ObservationEventArgs<Observation>)e.Observation);
        }

        public override void Dispose()
        {
            this.dataSource.NewObservation -= this.OnNewObservation;
        }
    }
}
