/*
 * Wraps a CalculationState as event arguments; the implicit conversion lets a state be passed
 * directly as these arguments, and the explicit one unwraps it.
 */
namespace ElleVo.Calculations.PredictedPosition.Events
{
    using System;

    using PredictedPosition.Models;

    internal class CalculationStateEventArgs : EventArgs
    {
        public static implicit operator CalculationStateEventArgs(CalculationState state) => new(state);

        public static explicit operator CalculationState(CalculationStateEventArgs e) => e.CalculationState;

        public CalculationStateEventArgs(CalculationState state)
        {
            // Rejecting null here keeps CalculationState non-null for every handler.
            if (state == null) throw new ArgumentNullException();
            CalculationState = state;
        }
        public CalculationState CalculationState { get; }
    }
}
