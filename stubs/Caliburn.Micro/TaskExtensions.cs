// Stand-in for Caliburn.Micro 3.x: TaskExtensions, bridges between Task and IResult.
using System;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>Extension methods to bring <see cref="Task"/> and <see cref="IResult"/> together.</summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Executes an <see cref="IResult"/> asynchronous: the task ends when the result completes,
        /// is cancelled when the result is cancelled and faults with the result's error.
        /// </summary>
        public static Task ExecuteAsync(this IResult result, CoroutineExecutionContext context = null)
        {
            var taskSource = new TaskCompletionSource<object>();

            EventHandler<ResultCompletionEventArgs> completed = null;
            completed = (s, e) =>
            {
                result.Completed -= completed;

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
            };

            try
            {
                IoC.BuildUp(result);
                result.Completed += completed;
                result.Execute(context ?? new CoroutineExecutionContext());
            }
            catch (Exception ex)
            {
                result.Completed -= completed;
                taskSource.SetException(ex);
            }

            return taskSource.Task;
        }

        /// <summary>Encapsulates a task inside a couroutine.</summary>
        public static IResult AsResult(this Task task)
        {
            return new TaskResult(task);
        }
    }
}
