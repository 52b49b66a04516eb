/*
 * Configuration view model for the ASCII-ensemble decode strategy. It exposes the strategy with
 * change notification, always reports itself as valid, and leaves saving and reverting entirely to
 * the base view model.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Trdi.Models;

namespace ElleVo.IO.Trdi.ViewModels
{
    public class AsciiEnsembleDecodeStrategyViewModel : TRdiDecodeStrategyViewModel
    {
        AsciiEnsembleStrategy strategy;
        public AsciiEnsembleDecodeStrategyViewModel(AsciiEnsembleStrategy decodeStrategy)
            : base(decodeStrategy)
        {
            AsciiEnsembleDecodeStrategy = decodeStrategy;
        }

        public AsciiEnsembleStrategy AsciiEnsembleDecodeStrategy
        {
            get { return strategy; }
            // Raises PropertyChanged so bindings pick up a replaced strategy.
            protected set
            {
                strategy = value;
                RaisePropertyChanged("AsciiEnsembleDecodeStrategy");
            }
        }

        #region Overridden Members

        public override bool IsValid()
        {
            return true;
        }

        public override void Save()
        {
            base.Save();
        }

        public override void Revert()
        {
            base.Revert();
        }

        #endregion
    }
}
