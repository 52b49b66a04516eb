/*
 * Single method that takes a data source, a callback and an optional system time, and returns T.
 */
using System;

using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public interface IPublishExecute<T> where T : Observation
    {
        T PublishIfNew(DataSource<T> dataSourceToPublish, Action<T> action, TimeSpan? systemTime);
    }
}
