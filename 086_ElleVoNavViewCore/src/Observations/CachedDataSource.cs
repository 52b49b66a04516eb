/*
 * Remembers the argument of each Publish call in LastObservation before forwarding it to the base
 * class, so the value changes even when publishing is disabled or the observation is null.
 */
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations
{
    public class CachedDataSource<T> : DataSource<T>, ICachedObservation<T>
        where T : Observation
    {
        public CachedDataSource(IUniqueName source, IXSerializable configSerializer = null)
            : base(source, configSerializer)
        {
        }

        public T LastObservation { get; private set; }

        public override void Publish(T observation)
        {
            LastObservation = observation;

            base.Publish(observation);
        }
    }
}
