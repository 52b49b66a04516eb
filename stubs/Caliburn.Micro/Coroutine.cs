// Stand-in for Caliburn.Micro 3.x: Coroutine, executes a sequence of IResult and reports the end.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>Manages coroutine execution.</summary>
    public static class Coroutine
    {
        /// <summary>Creates the parent enumerator.</summary>
        public static Func<IEnumerator<IResult>, IResult> CreateParentEnumerator = inner => new SequentialResult(inner);

        /// <summary>Executes a coroutine.</summary>
        /// <param name="coroutine">The coroutine to execute.</param>
        /// <param name="context">The context to execute the coroutine within.</param>
        /// <param name="callback">The completion callback for the coroutine.</param>
        public static void BeginExecute(IEnumerator<IResult> coroutine, CoroutineExecutionContext context = null, EventHandler<ResultCompletionEventArgs> callback = null)
        {
            var enumerator = CreateParentEnumerator(coroutine);
            IoC.BuildUp(enumerator);

            if (callback != null)
            {
                EventHandler<ResultCompletionEventArgs> onCompletion = null;
                onCompletion = (s, e) =>
                {
                    enumerator.Completed -= onCompletion;
                    callback(s, e);
                };
                enumerator.Completed += onCompletion;
            }

            enumerator.Completed += Completed;
            enumerator.Execute(context ?? new CoroutineExecutionContext());
        }

        /// <summary>Executes a coroutine asynchronous.</summary>
        /// <param name="coroutine">The coroutine to execute.</param>
        /// <param name="context">The context to execute the coroutine within.</param>
        /// <returns>A task that represents the asynchronous coroutine; cancelled when the coroutine is cancelled, faulted on error.</returns>
        public static Task ExecuteAsync(IEnumerator<IResult> coroutine, CoroutineExecutionContext context = null)
        {
            var taskSource = new TaskCompletionSource<object>();

            BeginExecute(coroutine, context, (s, e) =>
            {
                if (e.Error != null)
                {
                    taskSource.SetException(e.Error);
                }
                else if (e.WasCancelled)
                {
                    taskSource.SetCanceled();
                }
                else
                {
                    taskSource.SetResult(null);
                }
            });

            return taskSource.Task;
        }

        /// <summary>Called upon completion of a coroutine.</summary>
        public static event EventHandler<ResultCompletionEventArgs> Completed = (s, e) =>
        {
            if (e.Error != null)
            {
                // An error that nobody handled is not lost silently.
                System.Diagnostics.Trace.TraceError("Caliburn.Micro coroutine failed: " + e.Error);
            }
        };
    }
}
