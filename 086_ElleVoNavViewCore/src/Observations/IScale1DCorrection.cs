using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations {
    /// <summary>
    /// A single scale factor correction.
    /// </summary>
    public interface IScale1DCorrection {
        /// <summary>
        /// This value needs to be multiplied with the reported heading to get the correct one.
        /// </summary>
        double ScaleCorrection { get; }
    }
}
