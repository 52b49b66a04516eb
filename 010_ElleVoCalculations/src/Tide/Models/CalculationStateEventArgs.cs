/*
 * Event data carrying a tide CalculationState. The implicit conversion lets a state be passed
 * straight into a StateChanged invocation, and the explicit conversion gets it back.
 */
using System;

namespace ElleVo.Calculations.Tide.Models
{
    #region CalculationStateEventArgs

    internal class CalculationStateEventArgs : EventArgs
    {
        public static implicit operator CalculationStateEventArgs(CalculationState state) => new CalculationStateEventArgs(state);

        public static explicit operator CalculationState(CalculationStateEventArgs e) => e.CalculationState;

        public CalculationStateEventArgs(CalculationState state)
        {
            // A null state is rejected, so CalculationState is never null.
            if (state == null)
                throw new ArgumentNullException();

            CalculationState = state;
        }

        public CalculationState CalculationState { get; }
    }

    #endregion
}
