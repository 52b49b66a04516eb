/*
 * Anchor states, with Unknown as the zero default value.
 */
namespace ElleVo.NavViewCore.Observations {
    public enum AnchorStatus {
        Unknown = 0,
        Racked,
        Running,
        OnBottom,
    }
}
