// Stand-in for Caliburn.Micro 3.x: RescueResultDecorator<TException>, runs a rescue coroutine when the wrapped result fails with TException.
using System;

namespace Caliburn.Micro
{
    /// <summary>A result decorator which rescues errors from the decorated result by executing a rescue coroutine.</summary>
    /// <typeparam name="TException">The type of the exception we want to perform the rescue on</typeparam>
    public class RescueResultDecorator<TException> : ResultDecoratorBase where TException : Exception
    {
        private readonly bool cancelResult;
        private readonly Func<TException, IResult> coroutine;

        /// <summary>Initializes a new instance of the <see cref="RescueResultDecorator&lt;TException&gt;"/> class.</summary>
        /// <param name="result">The result to decorate.</param>
        /// <param name="coroutine">The rescue coroutine.</param>
        /// <param name="cancelResult">Set to true to cancel the result after executing rescue.</param>
        public RescueResultDecorator(IResult result, Func<TException, IResult> coroutine, bool cancelResult = true)
            : base(result)
        {
            this.coroutine = coroutine ?? throw new ArgumentNullException(nameof(coroutine));
            this.cancelResult = cancelResult;
        }

        /// <summary>Called when the execution of the decorated result has completed.</summary>
        protected override void OnInnerResultCompleted(CoroutineExecutionContext context, IResult innerResult, ResultCompletionEventArgs args)
        {
            if (args.Error is TException error)
            {
                Rescue(context, error);
            }
            else
            {
                OnCompleted(args);
            }
        }

        private void Rescue(CoroutineExecutionContext context, TException exception)
        {
            IResult rescueResult;
            try
            {
                rescueResult = coroutine(exception);
            }
            catch (Exception ex)
            {
                OnCompleted(new ResultCompletionEventArgs { Error = ex });
                return;
            }

            try
            {
                rescueResult.Completed += RescueCompleted;
                IoC.BuildUp(rescueResult);
                rescueResult.Execute(context);
            }
            catch (Exception ex)
            {
                RescueCompleted(rescueResult, new ResultCompletionEventArgs { Error = ex });
            }
        }

        private void RescueCompleted(object sender, ResultCompletionEventArgs args)
        {
            ((IResult)sender).Completed -= RescueCompleted;
            OnCompleted(new ResultCompletionEventArgs
            {
                Error = args.Error,
                WasCancelled = args.Error == null && (args.WasCancelled || cancelResult),
            });
        }
    }
}
