/*
 * Wraps a CalculationState as event data for a calculation's StateChanged event. The implicit
 * conversion from a state lets a state be passed straight to an event invoke, and the explicit
 * conversion reads it back.
 */
using ElleVo.Calculations.RelativeLeverArm.Models;
using System;

namespace ElleVo.Calculations.RelativeLeverArm.Events
{
    internal class CalculationStateEventArgs : EventArgs
    {
        public static implicit operator CalculationStateEventArgs(CalculationState state)
        {
            return new CalculationStateEventArgs(state);
        }

        public static explicit operator CalculationState(CalculationStateEventArgs e)
        {
            return e.CalculationState;
        }

        public CalculationStateEventArgs(CalculationState state)
        {
            // Null is rejected, so handlers can read CalculationState without a null check;
            // converting a null state implicitly throws here as well.
            if (state == null)
            {
                throw new ArgumentNullException();
            }

            CalculationState = state;
        }

        public CalculationState CalculationState { get; }
    }
}
