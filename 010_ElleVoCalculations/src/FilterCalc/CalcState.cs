/*
 * Immutable snapshot of one calculation step: a system-time stamp plus an input and an output
 * string, each with its own validity flag.
 */
using System;

namespace ElleVo.Calculations.FilterCalc
{
    internal class CalcState
    {
        /// <summary>
        /// Each status argument becomes the matching Valid flag, and nothing is checked or
        /// converted.
        /// </summary>
        public CalcState(TimeSpan systemTimeUpdate, bool inputStatus, string inputValud, bool outputStatus, string outputValue)
        {
            SystemTimeUpdate = systemTimeUpdate;
            InputValid = inputStatus;
            InputValue = inputValud;
            OutputValid = outputStatus;
            OutputValue = outputValue;
        }

        #region Properties

        public TimeSpan SystemTimeUpdate { get; }

        public bool InputValid { get; }

        public string InputValue { get; }

        public bool OutputValid { get; }

        public string OutputValue { get; }

        #endregion
    }
}
