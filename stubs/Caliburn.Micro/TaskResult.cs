// Stand-in for Caliburn.Micro 3.x: TaskResult, a Task run as a coroutine step.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>
    /// Encapsulates a <see cref="Task"/> inside a <see cref="IResult"/>: the step completes when the
    /// task does; a faulted task reports its <see cref="Task.Exception"/> (an AggregateException).
    /// </summary>
    public class TaskResult : IResult
    {
        private readonly Task innerTask;

        /// <summary>Initializes a new instance of the <see cref="TaskResult"/> class.</summary>
        /// <param name="task">The task.</param>
        public TaskResult(Task task)
        {
            innerTask = task;
        }

        /// <summary>Occurs when execution has completed.</summary>
        public event EventHandler<ResultCompletionEventArgs> Completed = delegate { };

        /// <summary>Executes the result using the specified context.</summary>
        public void Execute(CoroutineExecutionContext context)
        {
            if (innerTask.IsCompleted)
            {
                OnCompleted(innerTask);
            }
            else
            {
                innerTask.ContinueWith(OnCompleted,
                    SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Current);
            }
        }

        /// <summary>Called when the asynchronous task has completed.</summary>
        protected virtual void OnCompleted(Task task)
        {
            Completed(this, new ResultCompletionEventArgs { WasCancelled = task.IsCanceled, Error = task.Exception });
        }
    }
}
