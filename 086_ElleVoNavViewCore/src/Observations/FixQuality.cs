/*
 * GPS fix quality codes: a three-level RTK flag and fix quality values from 0 to 9.
 */
namespace ElleVo.NavViewCore.Observations {
    public enum GpsQualityFlag {
        NoPosition = 0,
        NonRtkFixedInteger = 1,
        RtkFixedInteger = 2
    }

    // Taken from NMEA 0183 specification
    public enum FixQuality {
        Invalid = 0,
        SPS = 1,
        DGPS = 2,
        PPS = 3,
        RTK = 4,
        FloatRTK = 5,
        Estimated = 6,
        ManualInput = 7,
        Simulation = 8,
        Special = 9,
        /// <summary>
        /// MaxStates comes right after Special, so it equals 10.
        /// </summary>
        MaxStates
    };
}
