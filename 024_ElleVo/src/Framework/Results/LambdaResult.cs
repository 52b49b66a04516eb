/*
 * Wraps a delegate as a Caliburn.Micro coroutine result: Execute runs it synchronously, then
 * raises Completed with no error and no cancellation.
 */
using System;
using Caliburn.Micro;

namespace ElleVo.Framework.Results
{
    public class LambdaResult : IResult
    {
        private readonly Action<CoroutineExecutionContext> _lambda;

        public LambdaResult(Action<CoroutineExecutionContext> lambda)
        {
            _lambda = lambda;
        }

        public void Execute(CoroutineExecutionContext context)
        {
            // If the delegate throws, Completed is not raised and the exception leaves Execute.
            _lambda(context);
            Completed?.Invoke(this, new ResultCompletionEventArgs());
        }

        public event EventHandler<ResultCompletionEventArgs> Completed;
    }
}
