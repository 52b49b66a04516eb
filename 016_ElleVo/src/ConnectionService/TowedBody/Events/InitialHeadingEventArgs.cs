/*
 * Wraps a calculation state or a target heading position as event arguments. Implicit conversions
 * let a raw value be passed where the args are expected, as RemoteTowedBody does when raising
 * InitializeHeading, while explicit conversions unwrap them. Both constructors throw on null, and
 * the heading args also throw for a position that is not valid.
 */
using ElleVo.Common.Coordinates;
using System;

namespace ElleVo.ConnectionService.TowedBody.Events
{
    internal class CalculationStateEventArgs : EventArgs
    {
        /// <summary>
        /// The conversion goes through the constructor, so converting a null state throws here as
        /// well.
        /// </summary>
        public static implicit operator CalculationStateEventArgs(ElleVo.ConnectionService.TowedBody.Models.CalculationState state)
        {
            return new CalculationStateEventArgs(state);
        }

        public static explicit operator ElleVo.ConnectionService.TowedBody.Models.CalculationState(CalculationStateEventArgs e)
        {
            return e.CalculationState;
        }

        public CalculationStateEventArgs(ElleVo.ConnectionService.TowedBody.Models.CalculationState state)
        {
            if (state is null)
            {
                throw new ArgumentNullException();
            }

            CalculationState = state;
        }

        public ElleVo.ConnectionService.TowedBody.Models.CalculationState CalculationState { get; }
    }

    internal class InitialHeadingEventArgs : EventArgs
    {
        public static implicit operator InitialHeadingEventArgs(Geographic2D geographic2D)
        {
            return new InitialHeadingEventArgs(geographic2D);
        }

        public static explicit operator Geographic2D(InitialHeadingEventArgs e)
        {
            return e.TargetGeographic2D;
        }

        public InitialHeadingEventArgs(Geographic2D geographic2D)
        {
            // A non-null but invalid position is rejected with the same ArgumentNullException as
            // null.
            if (geographic2D is null || !geographic2D.IsValid)
            {
                throw new ArgumentNullException();
            }

            TargetGeographic2D = geographic2D;
        }

        public Geographic2D TargetGeographic2D { get; }
    }
}
