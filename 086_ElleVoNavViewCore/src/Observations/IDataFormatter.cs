/*
 * Gives a format string for data output.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface IDataFormatter {
        string Format { get; }
    }
}
