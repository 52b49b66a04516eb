using ElleVo.Common.Units;

namespace ElleVo.Common
{
    /// <summary>
    /// One satellite in view, as a GSV sentence reports it, and whether the receiver uses it in its
    /// solution. The polar and bar satellite charts show these.
    /// </summary>
    public class SatelliteInfo
    {
        /// <summary>
        /// Satellite number (PRN) as given in the sentence.
        /// </summary>
        public string Prn { get; set; }

        public Angle Elevation { get; set; }

        public Angle Azimuth { get; set; }

        /// <summary>
        /// Signal to noise ratio in dB; -1 when the sentence gives none.
        /// </summary>
        public double Snr { get; set; }

        /// <summary>
        /// Range residual of the satellite in the solution, when a GRS sentence gives one; invalid until then.
        /// </summary>
        public Length Residual { get; set; } = Length.Invalid;

        /// <summary>
        /// True when the satellite is used in the position solution.
        /// </summary>
        public bool Tracked { get; set; }
    }
}
