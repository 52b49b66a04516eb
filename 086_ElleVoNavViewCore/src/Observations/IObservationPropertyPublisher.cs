/*
 * Publisher over a single property provider, with an Update that takes a new one.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations {
    public interface IObservationPropertyPublisher : IPublisher {
        IPropertyProvider PropertySource { get; }
        void Update(IPropertyProvider valueToUnit);
    }
}
