/*
 * Named source that lists the data sources it produces as output.
 */
using System.Collections.Generic;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations {
    public interface IResultantObservationDataSource : IUniqueName {
        IEnumerable<DataSource> GetOutputDataSources();
    }
}
