/*
 * Implemented by types that expose a reference frame.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface IHaveReferenceFrame {
        ReferenceFrame ReferenceFrame { get; }
    }
}
