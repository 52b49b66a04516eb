/*
 * Edits the MHI strategy's checksum setting on top of the shared GNSS settings view model, keeping
 * a local copy until it is saved.
 */
using Caliburn.Micro;
using ElleVo.IO.Gnss.ViewModels;

namespace ElleVo.IO.Gnss.MHI.ViewModels
{
    internal class MhiViewModel : GnssStrategyViewModel
    {
        public MhiViewModel(MhiNavGpsDataSentenceStrategy gnssStrat)
            : base(gnssStrat)
        {
            UseChecksum = strategy.UseChecksum;
        }

        /// <summary>
        /// Casts the base class's strat to the MHI type; the constructor's parameter type makes
        /// this cast hold for instances built here.
        /// </summary>
        private MhiNavGpsDataSentenceStrategy strategy
        {
            get { return (MhiNavGpsDataSentenceStrategy)(object)strat; }
        }

        private bool _useChecksum;
        public bool UseChecksum
        {
            get { return _useChecksum; }
            set
            {
                // Returning early on an equal value avoids a change notification when nothing
                // changed, e.g. during RevertChanges.
                if (value == _useChecksum)
                    return;
                _useChecksum = value;
                NotifyOfPropertyChange(() => UseChecksum);
            }
        }

        public override bool HasChanges()
        {
            return (base.HasChanges()
                || !(UseChecksum == strategy.UseChecksum)
            );
        }

        public override void SaveChanges()
        {
            strategy.UseChecksum = UseChecksum;
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            UseChecksum = strategy.UseChecksum;
            base.RevertChanges();
        }
    }
}
