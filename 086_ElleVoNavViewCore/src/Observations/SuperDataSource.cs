/*
 * Fans one composite observation out to several typed data sources. SuperDataSource publishes by
 * handing the observation's Value to each registered virtual source. Each virtual source converts
 * it with its own function and publishes the result on its own DataSource<TObs>, dropping null
 * results. The virtual sources also appear as children ahead of the base children, which ties the
 * publishing graph into the data source tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations
{
    public class SuperObservation<T> : Observation where T : class
    {

        /// <summary>
        /// The system time is computed from the value once, at construction; the function itself is
        /// not kept.
        /// </summary>
        public SuperObservation(T value, Func<T,TimeSpan> systemTimeFunc) : base(systemTimeFunc.Invoke(value))
        {
            this.Value = value;
        }

        public T Value { get; }
    }

    public class SuperDataSource<T> : DataSource<SuperObservation<T>> where T : class 
    {
        /// <summary>
        /// Registration order is both the publish order and the order of the virtual sources in
        /// Children.
        /// </summary>
        private readonly List<VirtualDataSource<T>> virtualDataSources;
        public SuperDataSource(IUniqueName source,  IXSerializable configSerializer = null) : base(source, configSerializer)
        {
            virtualDataSources = new List<VirtualDataSource<T>>();
        }

        public override IEnumerable<DataSource> Children
        {
            get
            {
                foreach (var source in virtualDataSources)
                {
                    yield return source.Source;
                }

                foreach (var child in base.Children)
                {
                    yield return child;
                }
            }
        }


        /// <summary>
        /// Null is ignored. Duplicates are not checked, so adding the same virtual source twice
        /// makes it publish twice.
        /// </summary>
        public void AddVirtualChild(VirtualDataSource<T> value)
        {
            if (value == null)
            {
                return;
            }
            this.virtualDataSources.Add(value);
        }
        /// <summary>
        /// Matches on the Id of each virtual source's DataSource and removes only the first match.
        /// </summary>
        public void RemoveVirtualChild(IUniqueName source)
        {
            if (source == null)
            {
                return;
            }
            var remove = this.virtualDataSources.FirstOrDefault(i => i.Source.Id == source.Id);
            if (remove != null)
            {
                virtualDataSources.Remove(remove);
            }
        }

        /// <summary>
        /// With UseWorkerThread set, Task.Run returns at once, so successive observations may reach
        /// the virtual sources out of order.
        /// </summary>
        public override void Publish(SuperObservation<T> observation)
        {
            if (IsPublishingDisabled || observation == null)
            {
                return;
            }

            if (!this.UseWorkerThread)
            {
                DoPublish(observation);
            }
            else
            {
                Task.Run(() => DoPublish(observation));
            }
        }

        /// <summary>
        /// Only Value is forwarded, so each converter gives the derived observation its own system
        /// time.
        /// </summary>
        private void DoPublish(SuperObservation<T> observation)
        {

            foreach (var virtualSource in virtualDataSources)
            {
                virtualSource.PublishVirtualObs(observation.Value);
            }
        }
    }

    public abstract class VirtualDataSource<T> where T : class
    {
        public abstract DataSource Source { get;  }
        internal abstract void PublishVirtualObs(T superObservation);
    }

    public class VirtualDataSource<T, TObs> : VirtualDataSource<T> 
        where TObs : Observation 
        where T : class
    {
        private readonly Func<T, TObs> toObsFunc;

        public VirtualDataSource(IUniqueName source, Func<T, TObs> toObsFunc)
        {
            this.toObsFunc = toObsFunc;
            this.DataSource = new DataSource<TObs>(source);
        }

        public override DataSource Source => DataSource;

        public DataSource<TObs> DataSource { get; }

        /// <summary>
        /// A null conversion result is skipped, which lets one composite value feed only some of
        /// the virtual sources.
        /// </summary>
        internal override void PublishVirtualObs(T superObservation)
        {
            var obs = toObsFunc(superObservation);
            if(obs != null)
            {
                DataSource.Publish(obs);
            }
        }
    }
}
