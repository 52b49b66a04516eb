using System;
using Caliburn.Micro;

namespace ElleVo.Framework.Results
{
    /// <summary>
    /// A result whose work is already done when it is made: executing it only reports the
    /// outcome through Completed.
    /// </summary>
    public class SimpleResult : IResult
    {
        private SimpleResult()
        {
        }

        /// <summary>
        /// A result that completes at once, neither cancelled nor failed.
        /// </summary>
        public static SimpleResult Succeeded()
        {
            return new SimpleResult();
        }

        public void Execute(CoroutineExecutionContext context)
        {
            Completed?.Invoke(this, new ResultCompletionEventArgs());
        }

        public event EventHandler<ResultCompletionEventArgs> Completed;
    }
}
