/*
 * Carries a required CalculationState as event arguments, with an implicit conversion from a state
 * and an explicit one back to it.
 */
using System;
using ElleVo.Calculations.SeabedElevation.Models;

namespace ElleVo.Calculations.SeabedElevation.Events;

internal class CalculationStateEventArgs : EventArgs
{
    public CalculationStateEventArgs(CalculationState state)
    {
        // A null state throws here, so implicitly converting a null state also throws.
        if (state == null)
            throw new ArgumentNullException();

        CalculationState = state;
    }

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
