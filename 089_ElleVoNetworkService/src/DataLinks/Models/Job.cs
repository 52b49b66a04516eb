/*
 * Runs one unit of work under a cancellation token and reports the outcome through at most one of
 * two callbacks, both fixed at construction. Subclasses supply the work in OnDoWork. DoWork wraps
 * that work, sending any exception to OnError and a normal return to OnCompleted.
 */
using System;
using System.Threading;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public abstract class Job
    {
        protected Job(Action onCompleted, Action<Exception> onError)
        {
            if (onCompleted == null)
            {
                throw new ArgumentNullException();
            }
            if (onError == null)
            {
                throw new ArgumentNullException();
            }

            this.onCompleted = onCompleted;
            this.onError = onError;
        }

        public Action OnCompleted
        {
            get { return onCompleted; }
        }
        readonly Action onCompleted;

        public Action<Exception> OnError
        {
            get { return onError; }
        }
        readonly Action<Exception> onError;

        public virtual void DoWork(CancellationToken cancellationToken)
        {
            try
            {
                // A token that is already cancelled skips the work and both callbacks, so the
                // caller gets no report at all.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                OnDoWork(cancellationToken);
            }
            catch (Exception ex)
            {
                // An exception thrown by the error callback itself is swallowed, so it cannot
                // escape DoWork.
                try
                {
                    OnError(ex);
                }
                catch 
                {
                } // ignore

                return;
            }

            // This call sits outside the try, so an exception from the completion callback reaches
            // whoever called DoWork instead of going to OnError.
            OnCompleted();
        }

        protected abstract void OnDoWork(CancellationToken cancellationToken);
    }
}
