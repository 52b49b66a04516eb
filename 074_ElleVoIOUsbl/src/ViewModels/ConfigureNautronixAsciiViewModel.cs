/*
 * Edits the USBL accuracy length of a Nautronix ASCII decode strategy through a page-local value
 * that SaveChanges writes back and RevertChanges reloads.
 */
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Usbl.Models;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class ConfigureNautronixAsciiViewModel : ConfigurationPageViewModelBase
    {
        private readonly NautronixAsciiDecodeStrategy strategy;

        private Length usblAccuracy;

        public ConfigureNautronixAsciiViewModel(NautronixAsciiDecodeStrategy strategy, string displayName)
        {
            DisplayName = displayName;
            this.strategy = strategy;
            // Loading through RevertChanges fills UsblAccuracy from the strategy and raises its
            // change notification.
            RevertChanges();
        }

        public Length UsblAccuracy
        {
            get
            {
                return usblAccuracy;
            }
            set
            {
                usblAccuracy = value;
                // Notifies on every assignment, even when the value is unchanged.
                NotifyOfPropertyChange(nameof(UsblAccuracy));
            }
        }

        public override void SaveChanges()
        {
            strategy.UsblAccuracy = UsblAccuracy;
        }

        public override void RevertChanges()
        {
            UsblAccuracy = strategy.UsblAccuracy;
        }
    }
}
