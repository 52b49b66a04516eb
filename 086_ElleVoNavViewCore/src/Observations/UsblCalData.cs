/*
 * Groups the position, elevation, Usbl, heading and pitch/roll observations of one record behind
 * IUsblCalData. They are plain settable references; nothing checks them or aligns their times.
 */
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using MathNet.Numerics.LinearAlgebra;
using D = ElleVo.Common.Units.Length;

namespace ElleVo.NavViewCore.Observations
{
    #region USBL CAL observations...helper classes

    public class UsblCalData : IUsblCalData
    {
        public Geographic2DObservation PositionObservation { get; set; }
        public ElevationObservation ElevationObservation { get; set; }
        public UsblObservation UsblObservation { get; set; }
        public HeadingObservation HeadingObservation { get; set; }
        public PitchRollObservation PitchRollObservation { get; set; }

    }
    #endregion
}
