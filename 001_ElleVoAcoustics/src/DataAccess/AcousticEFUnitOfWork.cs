/*
 * Wraps one BeaconContext so that repositories built from it share that context; Commit saves all
 * their pending changes in a single SaveChanges call, and Dispose releases the context.
 */
using System;

namespace ElleVo.Acoustics.DataAccess
{
    public class AcousticEFUnitOfWork : IUnitOfWork, IDisposable
    {
        private BeaconContext context;

        public AcousticEFUnitOfWork(BeaconContext context)
        {
            if (context == null)
                throw new ArgumentNullException();

            this.context = context;
        }

        /// <summary>
        /// Internal so that BeaconRepository can reach the shared context while outside callers see
        /// only Commit and Dispose.
        /// </summary>
        internal BeaconContext Context
        {
            get { return this.context; }
        }

        public void Commit()
        {
            this.context.SaveChanges();
        }

        public void Dispose()
        {
            this.context.Dispose();
        }
    }
}
