/*
 * Gives the WRN6 strategy a view model by passing it to GnssStrategyViewModel and keeping its own
 * typed reference.
 */
using Caliburn.Micro;
using ElleVo.IO.Gnss.ViewModels;

namespace ElleVo.IO.Gnss.Wrn6.ViewModels
{
    internal class Wrn6ViewModel : GnssStrategyViewModel

    {
        private readonly Wrn6DataSentenceStrategy strategy;


        public Wrn6ViewModel(Wrn6DataSentenceStrategy strategy)
            : base(strategy)
        {
            this.strategy = strategy;


        }
    }
}
