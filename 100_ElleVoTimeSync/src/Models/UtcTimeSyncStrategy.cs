/*
 * Base for the sync strategies. It holds the UtcTimeSync that receives samples and the method the
 * strategy represents. It provides empty virtual ILoadable and IDisposable members so each
 * subclass overrides only the steps it needs.
 */
using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.TimeSync.Models
{
    internal abstract class UtcTimeSyncStrategy : ILoadable, IDisposable
    {
        protected UtcTimeSyncStrategy(UtcTimeSync utcTimeSync)
        {
            UtcTimeSync = utcTimeSync;
        }

        protected UtcTimeSync UtcTimeSync { get; }

        public UtcSyncMethod UtcSyncMethod { get; set; }

        public virtual void Load()
        {
        }

        public virtual void OnLoaded()
        {
        }

        public virtual void Unload()
        {
        }

        public virtual void OnUnloaded()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
