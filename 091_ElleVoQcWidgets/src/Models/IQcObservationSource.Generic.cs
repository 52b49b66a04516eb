/*
 * Typed variant that exposes the data source for one observation type.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.QcWidgets.Models
{
    interface IQcObservationSource<T> where T : Observation
    {
        DataSource<T> DataSourceT { get; }
    }
}
