using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Forssea.Models
{
    /// <summary>
    /// Base for Forssea decoders. Owns the stale-data timer that derived strategies start and
    /// reset.
    /// </summary>
    public abstract class ForrseaStrategyBase : DataSentenceStrategy, IAsciiSplitDecodeDataSentence
    {
        protected ForrseaStrategyBase(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            StaleDataMonitor = new StaleMonitor();
        }

        /// <summary>
        /// All Forssea device share this trait where device will stop sending updates if
        /// the device or sensor is not operating as expected.  This is detected by
        /// timing out if data does not update
        /// </summary>
        public StaleMonitor StaleDataMonitor { get; }

        /// <summary>
        /// Flag to tell if device is stale or not.  returns false if stale data monitor is
        /// not installed.
        /// </summary>
        public bool IsStale => StaleDataMonitor?.IsStale ?? false;

        /// <summary>
        /// Releases the stale timer only; derived classes rely on this for cleanup.
        /// </summary>
        public override void Dispose()
        {
            StaleDataMonitor?.Dispose();
        }

        /// <summary>
        /// Receives the sentence already split into fields, together with the raw bytes kept on the
        /// message.
        /// </summary>
        public abstract bool Decode(TimeSpan systemTime, string[] split, byte[] data);
    }
}
