/*
 * Event arguments carrying a non-null geoid CalculationState, with conversions between the two
 * types so either can be passed where the other is expected.
 */
using System;
using ElleVo.Calculations.Geoid.Models;

namespace ElleVo.Calculations.Geoid.Events
{
    internal class CalculationStateEventArgs : EventArgs
    {
        public CalculationStateEventArgs(CalculationState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException();
            }
            CalculationState = state;
        }

        public CalculationState CalculationState { get; }

        /// <summary>
        /// Goes through the constructor, so converting a null state throws ArgumentNullException.
        /// </summary>
        public static implicit operator CalculationStateEventArgs(CalculationState state)
        {
            return new CalculationStateEventArgs(state);
        }

        /// <summary>
        /// Casting null args throws NullReferenceException.
        /// </summary>
        public static explicit operator CalculationState(CalculationStateEventArgs e)
        {
            return e.CalculationState;
        }
    }
}
