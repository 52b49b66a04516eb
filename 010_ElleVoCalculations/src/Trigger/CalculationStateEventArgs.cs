/*
 * Wraps a CalculationState as event arguments; the conversions let a state be raised directly and
 * read back with a cast.
 */
using System;

namespace ElleVo.Calculations.Trigger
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
            // Rejecting null here also makes the implicit conversion from a null state throw.
            if (state == null)
            {
                throw new System.ArgumentNullException();
            }

            CalculationState = state;
        }

        public CalculationState CalculationState { get; }
    }
}
