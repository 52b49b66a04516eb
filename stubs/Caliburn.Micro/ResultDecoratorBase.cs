// Stand-in for Caliburn.Micro 3.x: ResultDecoratorBase, an IResult that wraps another and acts on its completion.
using System;

namespace Caliburn.Micro
{
    /// <summary>Base class for all <see cref="IResult"/> decorators.</summary>
    public abstract class ResultDecoratorBase : IResult
    {
        private readonly IResult innerResult;
        private CoroutineExecutionContext context;

        /// <summary>Initializes a new instance of the <see cref="ResultDecoratorBase"/> class.</summary>
        /// <param name="result">The result to decorate.</param>
        protected ResultDecoratorBase(IResult result)
        {
            innerResult = result ?? throw new ArgumentNullException(nameof(result));
        }

        /// <summary>Occurs when execution has completed.</summary>
        public event EventHandler<ResultCompletionEventArgs> Completed = delegate { };

        /// <summary>Executes the result using the specified context.</summary>
        public void Execute(CoroutineExecutionContext context)
        {
            this.context = context;

            try
            {
                innerResult.Completed += InnerResultCompleted;
                IoC.BuildUp(innerResult);
                innerResult.Execute(this.context);
            }
            catch (Exception ex)
            {
                InnerResultCompleted(innerResult, new ResultCompletionEventArgs { Error = ex });
            }
        }

        private void InnerResultCompleted(object sender, ResultCompletionEventArgs args)
        {
            innerResult.Completed -= InnerResultCompleted;
            OnInnerResultCompleted(context, innerResult, args);
            context = null;
        }

        /// <summary>Called when the execution of the decorated result has completed.</summary>
        protected abstract void OnInnerResultCompleted(CoroutineExecutionContext context, IResult innerResult, ResultCompletionEventArgs args);

        /// <summary>Raises the <see cref="Completed" /> event.</summary>
        protected void OnCompleted(ResultCompletionEventArgs args)
        {
            Completed(this, args);
        }
    }
}
