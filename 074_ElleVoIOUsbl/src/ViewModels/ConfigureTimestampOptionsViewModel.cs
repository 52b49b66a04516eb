/*
 * Backs a configuration page that edits a USBL strategy's latency and message-time option. Values
 * are copied from the strategy into local fields when it is assigned, edited there, and written
 * back only by SaveChanges; RevertChanges copies them from the strategy again.
 * MessageTimeDataOption and UseUsblSystemLatency share one backing field. RefreshUsblPages moves
 * the option between "use message time" and "not available" when the strategy's availability
 * changes.
 */
using System;
using System.Windows;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Usbl.Models;
using ElleVo.IODevice;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class ConfigureTimestampOptionsViewModel : ConfigurationPageViewModelBase
    {
        private UsblDecodeStrategy strategy;
        private TimeSpan configuredLatency;
        private UsblDecodeStrategy.MessageTimeDataOptions messageTimeDataOption;

        public ConfigureTimestampOptionsViewModel(UsblDecodeStrategy strategy, string displayName) : base(
            DialogButtons.OK | DialogButtons.Cancel)
        {
            DisplayName = displayName;
            Strategy = strategy;
        }

        private UsblDecodeStrategy Strategy
        {
            get => strategy;
            set
            {
                // Assigning the same strategy returns early without reloading the stored values, so
                // RevertChanges reloads them itself.
                if (value == strategy) return;
                strategy = value;
                ConfiguredLatency = strategy.ConfiguredLatency.ToAgeSecondsString();
                MessageTimeDataOption = strategy.MessageTimeDataOption;
            }
        }


        public UsblDecodeStrategy.MessageTimeDataOptions MessageTimeDataOption
        {
            get => messageTimeDataOption;
            set
            {
                if (value == messageTimeDataOption) return;
                messageTimeDataOption = value;
                // Routes through UseUsblSystemLatency so the checkbox and the manual-entry enable
                // state get change notifications.
                UseUsblSystemLatency =
                    messageTimeDataOption == UsblDecodeStrategy.MessageTimeDataOptions.UseMessageTimeData;
            }
        }

        public Visibility UseMessageDataCheckboxIsVisible =>
            strategy.IsMessageTimeDataAvailable ? Visibility.Visible : Visibility.Collapsed;

        public bool UseUsblSystemLatency
        {
            get => MessageTimeDataOption == UsblDecodeStrategy.MessageTimeDataOptions.UseMessageTimeData;
            set
            {
                // Writes the shared backing field directly, so unchecking always selects
                // UseConfiguredLatency, even when the previous option was
                // MessageTimeDataNotAvailable.
                if (value)
                    messageTimeDataOption = UsblDecodeStrategy.MessageTimeDataOptions.UseMessageTimeData;
                else
                    messageTimeDataOption = UsblDecodeStrategy.MessageTimeDataOptions.UseConfiguredLatency;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(EnableManualLatencyEntry));
            }
        }

        public bool EnableManualLatencyEntry => !UseUsblSystemLatency;

        public string MessageTimeLatencyString => strategy.MessageTimeLatencyString;

        public string ConfiguredLatency
        {
            get => configuredLatency.ToAgeSecondsString();
            set
            {
                // Unparsable text gives null and is ignored, keeping the previous value; this is
                // why IsValid can always return true.
                var parsedTimeSpan = value.ParseStringToTimeSpan();
                if (parsedTimeSpan == null || parsedTimeSpan == configuredLatency) return;
                // Out-of-range input is clamped rather than rejected: a value above
                // Device.MaximumLatency is stored as that maximum.
                configuredLatency =
                    parsedTimeSpan.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                NotifyOfPropertyChange();
            }
        }


        public override bool IsValid()
        {
            return true;
        }

        public void RefreshUsblPages()
        {
            // A saved "use message time" choice falls back to "not available" when the strategy no
            // longer has message time data; the reverse case restores configured latency once data
            // becomes available again.
            if (messageTimeDataOption == UsblDecodeStrategy.MessageTimeDataOptions.UseMessageTimeData &&
                !Strategy.IsMessageTimeDataAvailable)
                MessageTimeDataOption = UsblDecodeStrategy.MessageTimeDataOptions.MessageTimeDataNotAvailable;
            else if (messageTimeDataOption == UsblDecodeStrategy.MessageTimeDataOptions.MessageTimeDataNotAvailable &&
                     Strategy.IsMessageTimeDataAvailable)
                MessageTimeDataOption = UsblDecodeStrategy.MessageTimeDataOptions.UseConfiguredLatency;

            NotifyOfPropertyChange(nameof(UseMessageDataCheckboxIsVisible));
        }

        public override void SaveChanges()
        {
            // use the properties' backing members as the validity checks have already occurred
            Strategy.ConfiguredLatency = configuredLatency;
            Strategy.MessageTimeDataOption = messageTimeDataOption;
        }

        public override void RevertChanges()
        {
            Strategy = strategy;
            ConfiguredLatency = strategy.ConfiguredLatency.ToAgeSecondsString();
            MessageTimeDataOption = strategy.MessageTimeDataOption;
        }
    }
}
