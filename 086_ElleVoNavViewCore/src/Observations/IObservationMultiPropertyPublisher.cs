/*
 * Publisher over a list of property providers, with an Update that takes a new list.
 */
using ElleVo.Common.Units;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations {
    public interface IObservationMultiPropertyPublisher  : IPublisher {
        List<IPropertyProvider> PropertySource { get; }
        void Update(List<IPropertyProvider> valueToUnits);
    }
}
