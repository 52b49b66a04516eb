/*
 * Property provider that also returns its current value, typed covariantly.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface IPropertyProvider<out TU> : IPropertyProvider {
        TU CurrentProperty { get; }
    }
}
