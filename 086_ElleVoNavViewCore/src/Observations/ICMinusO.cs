/*
 * A settable CMinusO value of type T together with its sigma.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface ICMinusO<T> {
        T CMinusO { get; set; }
        T CMinusOSigma { get; set; }
    }
}
