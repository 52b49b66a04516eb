/*
 * Shows a right-hand pane holding one hierarchical alarm view model built from the shared
 * AlarmService. Whenever the service reports a configuration change or a remote update, the pane
 * discards the current child and builds a new one. The property setter reverts the outgoing
 * child's edits and closes it, then activates the replacement. The service event handlers are
 * attached in the constructor and removed only when the pane is closed.
 */
using System;
using ElleVo.Alarm.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.Alarm.ViewModels
{
    internal class AlarmStatusToolViewModel : Tool
    {
        private readonly AlarmService alarmService;
        private HierarchAlarmViewModel hierarchAlarmViewModel;

        public AlarmStatusToolViewModel(AlarmService alarmService)
        {
            DisplayName = LocalizedResources.Strings.AlarmStatus;
            this.alarmService = alarmService;
            // Assigned through the property rather than the field, so the new child is activated
            // and bound views are notified.
            HierarchAlarmViewModel = new HierarchAlarmViewModel(alarmService, true, DialogButtons.None);

            alarmService.ConfigChanged += ServiceConfigChanged;
            alarmService.ServiceUpdatedRemotely += ServiceConfigChanged;
        }

        /// <summary>
        /// A plain deactivation keeps the subscriptions, so a hidden pane still rebuilds its child
        /// on updates. Only closing detaches the handlers.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
            {
                alarmService.ConfigChanged -= ServiceConfigChanged;
                alarmService.ServiceUpdatedRemotely -= ServiceConfigChanged;
            }
        }

        /// <summary>
        /// Handles both service events. It rebuilds the child from scratch instead of patching it,
        /// so the pane always reflects the service's current alarm tree.
        /// </summary>
        private void ServiceConfigChanged(object sender, EventArgs e)
        {
            HierarchAlarmViewModel = new HierarchAlarmViewModel(alarmService, true, DialogButtons.None);
        }

        public override PaneLocation PreferredLocation
        {
            get { return PaneLocation.Right; }
        }

        public HierarchAlarmViewModel HierarchAlarmViewModel
        {
            get
            {
                return hierarchAlarmViewModel;
            }
            set
            {
                // Unsaved edits in the outgoing child are reverted and the child is closed before
                // it is dropped. The null check skips this on the first assignment from the
                // constructor.
                if (hierarchAlarmViewModel != null)
                {
                    hierarchAlarmViewModel.RevertChanges();
                    hierarchAlarmViewModel.TryDeactivate(true);
                }

                hierarchAlarmViewModel = value;
                if (hierarchAlarmViewModel != null)
                {
                    hierarchAlarmViewModel.TryActivate();
                }

                NotifyOfPropertyChange(() => HierarchAlarmViewModel);
            }
        }
    }
}
