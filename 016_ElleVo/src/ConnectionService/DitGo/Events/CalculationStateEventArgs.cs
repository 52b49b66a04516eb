/*
 * Wraps a non-null CalculationState as event arguments, with an implicit conversion from the state
 * and an explicit one back, so StateChanged can be raised by passing the state directly.
 */
using System;

using ElleVo.ConnectionService.DitGo.Models;

namespace ElleVo.ConnectionService.DitGo.Events
{
    internal class CalculationStateEventArgs : EventArgs
    {
        public static implicit operator CalculationStateEventArgs(CalculationState state) =>
            new CalculationStateEventArgs(state);

        public static explicit operator CalculationState(CalculationStateEventArgs e) =>
            e.CalculationState;


        public CalculationStateEventArgs(CalculationState state)
        {
            if (state == null) { throw new ArgumentNullException(); }
            CalculationState = state;
        }

        public CalculationState CalculationState { get; }

    }
}
