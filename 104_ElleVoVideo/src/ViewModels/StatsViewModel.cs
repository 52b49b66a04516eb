/*
 * Holds the latest statistics as a string-to-string dictionary for display, and Update swaps in a
 * new one. Equals on a Dictionary compares references, so passing the same instance again raises
 * no change notification.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.VideoCommon;

namespace ElleVo.Video.ViewModels
{
    class StatsViewModel : Screen
    {
        public StatsViewModel()
        {
            DisplayName = "Stats";
        }

        public void Update(Dictionary<string, string> stats)
        {
            Stats = stats;
        }

        private Dictionary<string, string> stats;

        public Dictionary<string, string> Stats
        {
            get => stats;
            set
            {
                if (Equals(value, stats))
                {
                    return;
                }

                stats = value;
                NotifyOfPropertyChange(() => Stats);
            }
        }
    }
}
