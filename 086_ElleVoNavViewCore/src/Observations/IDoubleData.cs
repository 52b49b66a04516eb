/*
 * Gives a current value as a double.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface IDoubleData {
        double CurrentValue { get; }
    }
}
