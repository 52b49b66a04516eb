// Stand-in for Caliburn.Micro 3.x: ResultExtensions, decorations of an IResult (rescue from errors).
using System;

namespace Caliburn.Micro
{
    /// <summary>Extension methods for <see cref="IResult"/> instances.</summary>
    public static class ResultExtensions
    {
        /// <summary>Rescues any exception of type <typeparamref name="TException"/> by executing a rescue coroutine.</summary>
        /// <param name="result">The result to decorate.</param>
        /// <param name="rescue">The rescue coroutine.</param>
        /// <param name="cancelResult">Set to true to cancel the result after executing rescue.</param>
        public static IResult Rescue<TException>(this IResult result, Func<TException, IResult> rescue, bool cancelResult = true)
            where TException : Exception
        {
            return new RescueResultDecorator<TException>(result, rescue, cancelResult);
        }

        /// <summary>Rescues any exception by executing a rescue coroutine.</summary>
        public static IResult Rescue(this IResult result, Func<Exception, IResult> rescue, bool cancelResult = true)
        {
            return Rescue<Exception>(result, rescue, cancelResult);
        }
    }
}
