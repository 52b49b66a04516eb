/*
 * Joins the lists of input and output data sources with config data and type name strings.
 */
using ElleVo.Common;

namespace ElleVo.NavViewCore.Observations {
    public interface IFullContextDataSource : IResultantObservationDataSource, IRawObservationDataSource {
        string GetConfigData();
        string GetTypeName();
    }
}
