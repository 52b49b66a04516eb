/*
 * Builds the filter calculation for three-axis magnetic field observations by passing FilterCalc3
 * the two config objects and one argument group per axis, in X, Y, Z order.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.FilterCalc
{
    internal partial class MagneticFieldCalculationFactory
    {
        /// <summary>
        /// Each axis is filtered in tesla and converted back; the final lambda rebuilds the
        /// observation from the three filtered axes.
        /// </summary>
        private static FilterCalc3<MagneticFieldObservation, MagneticField, MagneticField, MagneticField> Create(FilterCalcConfig config, ObservationDataProviderEx3Config<MagneticFieldObservation, MagneticField, MagneticField, MagneticField> dataProviderExConfig)
        {
            // Each axis group gets its own MagneticFieldStringConverter, its axis selector and
            // MagneticField.Invalid. The closing lambda ignores its fifth argument o, so nothing
            // from that value reaches the rebuilt observation.
            return new FilterCalc3<MagneticFieldObservation, MagneticField, MagneticField, MagneticField>(config, dataProviderExConfig,
                new MagneticFieldStringConverter(),
                t => t.X, MagneticField.Invalid, t => t.Tesla, t => new MagneticField(t), new MagneticFieldStringConverter(),
                t => t.Y, MagneticField.Invalid, t => t.Tesla, t => new MagneticField(t), new MagneticFieldStringConverter(),
                t => t.Z, MagneticField.Invalid, t => t.Tesla, t => new MagneticField(t),
                (t, x, y, z, o) => new MagneticFieldObservation(t, x, y, z));
        }
    }
}
