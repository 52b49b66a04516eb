/*
 * Wraps a CalculationState as event data, so StateChanged can be raised with a state directly
 * through the implicit conversion and handlers can cast it back explicitly.
 */
using System;
using ElleVo.Calculations.DtmElevationCalculation.Models;

namespace ElleVo.Calculations.DtmElevationCalculation.Events
{
    internal class CalculationStateEventArgs : EventArgs
    {
        public static implicit operator CalculationStateEventArgs(CalculationState state) =>
            new CalculationStateEventArgs(state);

        public static explicit operator CalculationState(CalculationStateEventArgs e) => e.CalculationState;

        public CalculationStateEventArgs(CalculationState state)
        {
            // A null state throws, so the implicit conversion of a null state throws too.
            if (state == null)
                throw new ArgumentNullException();

            CalculationState = state;
        }

        public CalculationState CalculationState { get; }

    }
}
