/*
 * Three-state acceptance flag whose sign gives rejected, disabled or accepted.
 */
namespace ElleVo.NavViewCore.Observations {
    public enum DataAcceptanceStatus {
        Rejected = -1,
        Disabled = 0,
        Accepted = 1
    }
}
