/*
 * Shows a continuous profile's processing interval and averaging sample count, and for real-time
 * profiles lets the user edit settings in a dialog or reset the profile. Both actions are enabled
 * only when the profile is a RealTimeContinuousProfile. After a settings change the profile is
 * marked updated, listeners are told through ConfigChanged, and the profile is reset.
 */
using ElleVo.AdcpProfiler.Models;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ContinuousProfileViewModel : AdcpProfileViewModel
    {
        ContinuousProfile continuousProfile
        {
            // The base stores the profile as IAdcpProfile; the constructor accepts only
            // ContinuousProfile, so this cast recovers that type.
            get { return profile as ContinuousProfile; }
        }

        public ContinuousProfileViewModel(ContinuousProfile continuousProfile)
            :base(continuousProfile)
        {
            DisplayName = "Continuous Profile Management";
        }

        public override String Type
        {
            get { return "Continous"; }
        }

        public TimeSpan ProcessInterval
        {
            get { return continuousProfile.Settings.ProcessInterval; }
        }

        public Int32 AveragingSamples
        {
            get { return continuousProfile.Settings.AveragingSamples; }
        }

        protected override void EditSettings()
        {
            var settingsViewModel = new ContinuousSettingsViewModel(continuousProfile.Settings);
            var o = new Dictionary<string, object> {{ "SizeToContent", SizeToContent.WidthAndHeight }};
            // Copy taken before the dialog opens, so the comparison below can see changes even
            // when the dialog returns false.
            var before = new ProfilerSettings(continuousProfile.Settings);
            // A null dialog result, such as closing the window, counts as cancel; settings saved
            // with Apply before a cancel are still taken up.
            if ((DialogHelper.ShowDialog(settingsViewModel, settings: o)).GetValueOrDefault() || !before.Equals(continuousProfile.Settings))
            {
                continuousProfile.IsUpdated = true;
                continuousProfile.NotifyConfigChanged();
                (continuousProfile as RealTimeContinuousProfile).Reset();
            }
            // Runs whether or not settings changed, so the displayed interval and sample count are
            // reread either way.
            Refresh();    // update UI
        }

        public override Boolean CanEditSettings()
        {
            return continuousProfile is RealTimeContinuousProfile;
        }

        protected override void Reset()
        {
            (continuousProfile as RealTimeContinuousProfile)?.Reset();
            Refresh(); // update UI
        }

        public override Boolean CanReset()
        {
            return continuousProfile is RealTimeContinuousProfile;
        }
    }
}
