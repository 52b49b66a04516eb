/*
 * Abstract base for coroutine results that open something. It carries optional callbacks for when
 * the target instance is resolved and when it shuts down, and it lets subclasses raise Completed.
 */
using Caliburn.Micro;
using System;

namespace ElleVo.Framework.Results
{
    public abstract class OpenResultBase<TTarget> : IOpenResult<TTarget>
    {
        public event EventHandler<ResultCompletionEventArgs> Completed;

        public abstract void Execute(CoroutineExecutionContext context);

        public Action<TTarget> OnInstanceResolved { get; set; }

        public Action<TTarget> OnShutDown { get; set; }

        /// <summary>
        /// Pass null for success; a non-null exception is reported as the Error of the event args.
        /// </summary>
        protected virtual void OnCompleted(Exception exception)
        {
            Completed?.Invoke(this, new ResultCompletionEventArgs
            {
                Error = exception
            });
        }
    }
}
