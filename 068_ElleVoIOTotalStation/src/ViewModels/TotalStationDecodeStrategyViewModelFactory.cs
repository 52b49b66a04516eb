/*
 * Chooses the configuration screen for a decode strategy. The three instrument strategies share
 * ConfigureS6ViewModel, and LeverArmDecodeStrategy gets ConfigureLeverArmViewModel. The inner
 * braces scope a separate strategy variable for each type check.
 */
using ElleVo.Framework;


namespace ElleVo.IO.TotalStation.ViewModels
{
    internal static class TotalStationDecodeStrategyViewModelFactory
    {
        public static SaveableScreen Create(TotalStationDecodeStrategy totalStationDecodeStrategy)
        {
            {
                var strategy = totalStationDecodeStrategy as TrimbleS6DecodeStrategy;
                if (strategy != null)
                {
                    return new ConfigureS6ViewModel(strategy);
                }
            }
            {
                var strategy = totalStationDecodeStrategy as TopconGt505DecodeStrategy;
                if (strategy != null)
                {
                    return new ConfigureS6ViewModel(strategy);
                }
            }
            {
                var strategy = totalStationDecodeStrategy as TopconES105DecodeStrategy;
                if (strategy != null)
                {
                    return new ConfigureS6ViewModel(strategy);
                }
            }
            {
                var strategy = totalStationDecodeStrategy as LeverArmDecodeStrategy;
                if (strategy != null)
                {
                    return new ConfigureLeverArmViewModel(strategy);
                }
            }

            // Returned for null or any other strategy type, so callers must handle a missing
            // screen.
            return null;
        }
    }
}
