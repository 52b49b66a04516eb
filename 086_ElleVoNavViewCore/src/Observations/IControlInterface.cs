/*
 * Gives a control interface object of a covariant type.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface IControlInterface<out T>
    {
        T ControlInterface { get; }
    }
}
