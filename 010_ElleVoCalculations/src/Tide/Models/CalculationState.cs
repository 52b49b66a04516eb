/*
 * Immutable result of one tide calculation tick: the input COG elevation and draft, the derived
 * tide and COG height above the waterline, and flags recording which inputs were valid.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.Tide.Models
{
    internal class CalculationState
    {
        public CalculationState(Length cogElevation, Length draftElevation, Length calcTide, Length cogAboveWaterLine)
        {
            CogElevation = cogElevation;
            DraftElevation = draftElevation;
            CalculatedTide = calcTide;
            CogAboveWater = cogAboveWaterLine;

            // Starts at None. A valid COG elevation sets CogElevationValid and a valid draft adds
            // DraftValid, so when both are valid the flags hold both bits.
            CalculationStateFlags = CalculationStateFlags.None;
            if (cogElevation.IsValid)
                CalculationStateFlags = CalculationStateFlags.CogElevationValid;
            if (draftElevation.IsValid)
                CalculationStateFlags |= CalculationStateFlags.DraftValid;
        }

        /// <summary>
        /// Shared snapshot with every value Invalid, used before the first tick.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState(Length.Invalid, Length.Invalid, Length.Invalid, Length.Invalid);

        public CalculationStateFlags CalculationStateFlags { get; }

        /// <summary>
        /// True only when the flags equal AllInputsGood exactly.
        /// </summary>
        public bool IsValid => CalculationStateFlags == CalculationStateFlags.AllInputsGood;

        public Length CogElevation { get; }

        public Length DraftElevation { get; }

        public Length CalculatedTide { get; }

        public Length CogAboveWater { get; }
    }
}
