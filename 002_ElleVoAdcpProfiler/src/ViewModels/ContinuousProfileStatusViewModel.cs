/*
 * Shows the latest status of one continuous profile. It subscribes to StatusUpdated when built,
 * moves each status onto the UI thread and mirrors its bins into Records, while raw samples are
 * appended to a list capped at MaxRawSamples. ConfigureMonitoring copies the dialog's settings
 * back and rebuilds the rows from the held status, and closing the tool ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.AdcpProfiler.Models;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.Common.Events;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.AdcpProfiler.ViewModels
{
    /// <summary>
    /// Status tool of one continuous profile: a row for each bin of the latest status and the
    /// newest raw samples, in the display settings that ConfigureMonitoring edits.
    /// </summary>
    internal class ContinuousProfileStatusViewModel : Tool
    {
        private ProfileStatus status;

        public ContinuousProfileStatusViewModel(ContinuousProfile profile)
            : base(GetContentId(profile))
        {
            Profile = profile;
            DisplayName = profile.Name + " Status";
            RowHeight = 60;
            ChartType = ChartType.Polar;
            MaxRawSamples = 50;
            ShowBeamInfo = false;
            ShowVerticalSpeed = true;
            ChartFontSize = 12;

            // Subscribing before reading the current status means no status sent between the two
            // is missed; one already held is shown at once.
            Profile.StatusUpdated += OnStatusUpdated;
            var current = Profile.GetStatus();
            if (current != null)
                Update(current);
        }

        /// <summary>
        /// The id under which a profile's status tool is saved in the layout: the profile's own.
        /// </summary>
        public static Guid GetContentId(IAdcpProfile profile)
        {
            return profile.Id;
        }

        public ContinuousProfile Profile { get; }

        public override PaneLocation PreferredLocation => PaneLocation.Floating;

        public double RowHeight { get; set; }
        public ChartType ChartType { get; set; }
        public int MaxRawSamples { get; set; }
        public bool ShowBeamInfo { get; set; }
        public bool ShowVerticalSpeed { get; set; }
        public double ChartFontSize { get; set; }
        public bool IsBrightMode { get; set; }

        public ProfileStatus Status
        {
            get { return status; }
            private set
            {
                status = value;
                NotifyOfPropertyChange(() => Status);
            }
        }

        public BindableCollection<ProfileRecordViewModel> Records { get; } = new BindableCollection<ProfileRecordViewModel>();

        public BindableCollection<RawSample> RawSamples { get; } = new BindableCollection<RawSample>();

        private void OnStatusUpdated(object sender, EventArgs<ProfileStatus> e)
        {
            // A null status is ignored and the last one stays shown.
            if (e.Value == null)
                return;
            // With no application dispatcher, the update runs on the calling thread. BeginInvoke
            // only queues the update, so the handler returns before the rows change.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.BeginInvoke(new System.Action(() => Update(e.Value)));
            else
                Update(e.Value);
        }

        /// <summary>
        /// Rows are kept while the bins stay the same in number and updated in place; otherwise
        /// they are built anew.
        /// </summary>
        private void Update(ProfileStatus value)
        {
            Status = value;

            // With 20 rows and a status of 25 bins, all rows are rebuilt; with 20 bins, the rows
            // are kept and updated in place by the loop below.
            if (Records.Count != value.Bins.Count)
            {
                Records.Clear();
                Records.AddRange(value.Bins.Select(b => new ProfileRecordViewModel(b, Profile.Settings, RowHeight, ChartType, ShowVerticalSpeed)));
            }
            for (int i = 0; i < value.Bins.Count; i++)
            {
                Records[i].Update(value.Bins[i]);
            }

            if (value.RawSamples != null)
            {
                RawSamples.AddRange(value.RawSamples);
                // Removing from the front drops the oldest samples: with 45 held, a cap of 50 and
                // 10 new samples, the count reaches 55 and the first 5 go.
                while (RawSamples.Count > MaxRawSamples)
                    RawSamples.RemoveAt(0);
            }
        }

        public void ConfigureMonitoring()
        {
            var vm = new ConfigureMonitoringViewModel(this);
            // Only an explicit OK, true, applies the settings; cancel or null leaves them as they
            // were.
            if (DialogHelper.ShowDialog(vm, null, new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } }) == true)
            {
                RowHeight = vm.RowHeight;
                ChartType = vm.ChartType;
                MaxRawSamples = vm.MaxRawSamples;
                ShowBeamInfo = vm.ShowBeamInfo;
                ShowVerticalSpeed = vm.ShowVerticalSpeed;
                ChartFontSize = vm.ChartFontSize;
                IsBrightMode = vm.IsBrightMode;
                // The rows take the display settings when built.
                Records.Clear();
                // These settings are plain properties that raise no change notice themselves, so
                // Refresh lets the bindings read the new values.
                Refresh();
                // Records is now empty, so Update sees a different count and builds every row with
                // the new settings.
                if (Status != null)
                    Update(Status);
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // A tool that is only deactivated keeps receiving updates; once it is closed, the
            // profile no longer calls or references it.
            if (close)
                Profile.StatusUpdated -= OnStatusUpdated;
            base.OnDeactivate(close);
        }
    }
}
