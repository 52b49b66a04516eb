using ElleVo.Common.Coordinates;

namespace ElleVo.NavViewCore.Observations {
    public interface ISensorOffset {
        /// <summary>
        /// The spatial offset from the attachment point of this sensor to the measurement point of this sensor.
        /// </summary>
        Engineering3D SensorOffset { get; set; }
        /// <summary>
        /// Sigma gives the uncertainty of SensorOffset.
        /// </summary>
        Engineering3D SensorOffsetSigma { get; set; }
    }
}
