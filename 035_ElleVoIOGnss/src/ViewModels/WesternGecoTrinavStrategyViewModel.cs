/*
 * Editor for the Western Geco Trinav strategy, offering only the shared settings of the base view
 * model.
 */
using ElleVo.IO.Gnss.WesternGecoTrinav;

namespace ElleVo.IO.Gnss.ViewModels
{
    class WesternGecoTrinavStrategyViewModel : GnssStrategyViewModel
    {
        public WesternGecoTrinavStrategyViewModel(WesternGecoTrinavStrategy gnssStrat)
            : base(gnssStrat)
        {
        }
    }
}
