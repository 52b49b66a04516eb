/*
 * Observation data source that provides a property described by reflection.
 */
using System.Reflection;

namespace ElleVo.NavViewCore.Observations {
    public interface IObservationPropertySource : IObservationDataSource, IPropertyProvider {
        PropertyInfo PropertyInfo { get; }
    }
}
