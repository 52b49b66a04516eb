/*
 * Named source that lists the data sources it takes as input.
 */
using System.Collections.Generic;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations {
    public interface IRawObservationDataSource : IUniqueName {
        IEnumerable<DataSource> GetInputDataSources();
    }
}
