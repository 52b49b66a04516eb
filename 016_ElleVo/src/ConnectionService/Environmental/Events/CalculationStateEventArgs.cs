/*
 * Wraps a CalculationState as event data and rejects null. It converts implicitly from a state and
 * explicitly back, so a bare state can be passed wherever these event args are expected.
 */
using System;
using ElleVo.ConnectionService.Environmental.Models;

namespace ElleVo.ConnectionService.Environmental.Events
{
    internal class CalculationStateEventArgs : EventArgs
    {
        public CalculationStateEventArgs(CalculationState state)
        {
            if (state == null) throw new ArgumentNullException();
            CalculationState = state;
        }

        /// <summary>
        /// Environmental.NotifyStateChanged relies on this conversion to pass a state straight to
        /// StateChanged, so a null state still throws through the constructor.
        /// </summary>
        public static implicit operator CalculationStateEventArgs(CalculationState state)
        {
            return new CalculationStateEventArgs(state);
        }

        public static explicit operator CalculationState(CalculationStateEventArgs e)
        {
            return e.CalculationState;
        }

        public CalculationState CalculationState { get; }
    }
}
