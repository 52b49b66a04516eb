using System;
using ElleVo.Common.Events;

namespace ElleVo.NavViewCore.Observations {
    /// <summary>
    /// Interface with a data source. 
    /// <para>Probably should have an unreferenced observation.</para>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal interface IObservationSource<T> 
        where T : Observation {
        /// <summary>
        /// Gives the typed source together with its new-observation event.
        /// </summary>
        DataSource<T> DataSourceT { get; }
        event EventHandler<EventArgs<T>> NewObservation;
    }
}
