/*
 * Edits the alarm service's configuration: the alarm hierarchy, the per-level styles and the
 * show-console-on-alarm option. UpdateFromModel builds fresh child editors and copies the option
 * from the service; it runs at construction and whenever the service reports a remote update,
 * replacing any unsaved edits. Saving and reverting go to each child only when it reports changes,
 * then handle the option itself.
 */
using System;
using Caliburn.Micro;
using ElleVo.Alarm.LocalizedResources;
using ElleVo.Alarm.Models;
using ElleVo.Framework;
using System.Windows;

namespace ElleVo.Alarm.ViewModels
{
    internal class AlarmServiceViewModel : SaveableScreen
    {
        private readonly AlarmService service;
        /// <summary>
        /// Always false here; passed on to the hierarchy editor it builds.
        /// </summary>
        private readonly bool IsReadOnly;
        private bool showConsoleOnAlarm;
        private HierarchAlarmViewModel hierarchAlarmViewModel;
        private AlarmServiceStylesViewModel alarmServiceStylesViewModel;

        public AlarmServiceViewModel(AlarmService alarmService, DialogButtons buttons =
            DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply):base(buttons)
        {
            service = alarmService;
            DisplayName = "Alarm Service Configuration";
            IsReadOnly = false;
    
            UpdateFromModel();
            // Detached in OnDeactivate only when the screen actually closes.
            alarmService.ServiceUpdatedRemotely += OnServiceUpdatedRemotely;
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
            {
                service.ServiceUpdatedRemotely -= OnServiceUpdatedRemotely;
            }
        }

        public bool ShowConsoleOnAlarm
        {
            get { return showConsoleOnAlarm; }
            set
            {
                showConsoleOnAlarm = value;
                NotifyOfPropertyChange("ShowConsoleOnAlarm");
            }
        }

        public HierarchAlarmViewModel HierarchAlarmViewModel
        {
           get { return hierarchAlarmViewModel; }
            set
            {
                hierarchAlarmViewModel = value;
                NotifyOfPropertyChange("HierarchAlarmViewModel");
            }
        }

        public AlarmServiceStylesViewModel AlarmServiceStylesViewModel
        {
            get { return alarmServiceStylesViewModel; }
            set
            {
                alarmServiceStylesViewModel = value;
                NotifyOfPropertyChange("AlarmServiceStylesViewModel");
            }
        }

        private void OnServiceUpdatedRemotely(object sender, EventArgs e)
        {
            UpdateFromModel();
        }

        private void UpdateFromModel()
        {
            // Dispatcher.Invoke runs the rebuild on the application dispatcher and waits for it,
            // so the new child editors exist before the option is copied below.
            Application.Current.Dispatcher.Invoke(() =>
            {
                HierarchAlarmViewModel = new HierarchAlarmViewModel(service, IsReadOnly, DialogButtons.None);
                // Ties each child's activation and deactivation to this screen, so the children
                // open and close with it.
                HierarchAlarmViewModel.ActivateWith(this);
                HierarchAlarmViewModel.DeactivateWith(this);

                AlarmServiceStylesViewModel = new AlarmServiceStylesViewModel(service);
                AlarmServiceStylesViewModel.ActivateWith(this);
                AlarmServiceStylesViewModel.DeactivateWith(this);

            });

            ShowConsoleOnAlarm = service.ShowConsoleOnAlarm;
        }

        public override bool HasChanges()
        {
            if (HierarchAlarmViewModel.HasChanges())
            {
                return true;
            }

            if (AlarmServiceStylesViewModel.HasChanges())
            {
                return true;
            }

            // The option has no child editor, so it is compared with the service's value directly.
            if (ShowConsoleOnAlarm != service.ShowConsoleOnAlarm)
            {
                return true;
            }
            return false;
        }

        public override void SaveChanges()
        {
            if (HierarchAlarmViewModel.HasChanges())
            {
                HierarchAlarmViewModel.SaveChanges();
            }


            if (AlarmServiceStylesViewModel.HasChanges())
            {
                AlarmServiceStylesViewModel.SaveChanges();
            }

            // The option is written and NotifyConfigChanged is called on every save, even when
            // nothing changed.
            service.ShowConsoleOnAlarm = ShowConsoleOnAlarm;
            service.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            if (HierarchAlarmViewModel.HasChanges())
            {
                HierarchAlarmViewModel.RevertChanges();
            }

            if (AlarmServiceStylesViewModel.HasChanges())
            {
                AlarmServiceStylesViewModel.RevertChanges();
            }

            // Resetting the option reads the service's current value rather than a stored copy.
            ShowConsoleOnAlarm = service.ShowConsoleOnAlarm;
        }
    }
}
