/*
 * Turns delegates into Job instances. JobEx and JobEx<T> run a synchronous action, and the <T>
 * form binds a stored argument to it. JobExAsync and JobExAsync<T> await a function that returns a
 * task. The synchronous kinds rely on Job.DoWork calling OnDoWork, while JobExAsync replaces
 * DoWork with its own async version and leaves OnDoWork empty. Every constructor rejects a null
 * delegate with ArgumentNullException, but only after the base constructor has already rejected
 * null callbacks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public class JobEx : Job
    {
        readonly Action<CancellationToken> job;

        public JobEx(Action<CancellationToken> job, Action onCompleted, Action<Exception> onError)
            : base(onCompleted, onError)
        {
            if (job == null)
            {
                throw new ArgumentNullException();
            }
            this.job = job;
        }

        protected override void OnDoWork(CancellationToken cancellationToken)
        {
            job(cancellationToken);
        }
    }

    public class JobExAsync : Job
    {

        readonly Func<CancellationToken, Task> job;

        public JobExAsync(Func<CancellationToken, Task> job, Action onCompleted, Action<Exception> onError)
            : base(onCompleted, onError)
        {
            if (job == null)
            {
                throw new ArgumentNullException();
            }
            this.job = job;
        }

        /// <summary>
        /// Because this method is async void, it returns to the caller at the first incomplete
        /// await, so the job runner regains control before the task ends. A delegate that throws
        /// before returning its task still lands in the catch, because the call is inside the try.
        /// </summary>
        public async override void DoWork(CancellationToken cancellationToken)
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                await job(cancellationToken);
            }
            catch (Exception ex)
            {
                try
                {
                    OnError(ex);
                }
                catch
                {
                } // ignore

                return;
            }

            OnCompleted();
        }

        /// <summary>
        /// The DoWork override above does not call this method, so it stays empty.
        /// </summary>
        protected override void OnDoWork(CancellationToken cancellationToken)
        {
        }
    }

    /// <summary>
    /// Runs through JobExAsync's DoWork, so the callbacks run once the task has finished, maybe on
    /// another thread.
    /// </summary>
    public class JobExAsync<T> : JobExAsync
    {
        /// <summary>
        /// A null job is passed on as null so that the base constructor throws; otherwise the
        /// lambda captures args and supplies them on each run.
        /// </summary>
        public JobExAsync(Func<T, CancellationToken, Task> job, T args, Action onCompleted, Action<Exception> onError)
            : base(job == null ? null : cancellationToken => job(args, cancellationToken), onCompleted, onError)
        {
        }
    }

    public class JobEx<T> : Job
    {
        readonly Action<T, CancellationToken> job;
        readonly T args;

        public JobEx(Action<T, CancellationToken> job, T args, Action onCompleted, Action<Exception> onError)
           : base(onCompleted, onError)
        {
            if (job == null)
            {
                throw new ArgumentNullException();
            }
            this.job = job;
            // args is stored as given, null included, and handed to the job on every call to
            // DoWork.
            this.args = args;
        }

        protected override void OnDoWork(CancellationToken cancellationToken)
        {
            job(args, cancellationToken);
        }
    }
}
