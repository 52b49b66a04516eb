/*
 * Left-docked tool that lists recorded profile ids from the profiler service and shows the
 * selected profile. Choosing an id through SelectedProfileId builds a new ArchivedProfileViewModel
 * for it. ArchivedProfileViewModelVisibility follows whether that model exists, so the detail pane
 * collapses when it is null. The id list is compared with the service again on activation and
 * rebuilt if it differs.
 */
using System;
using System.Linq;
using System.Windows;

using Caliburn.Micro;

using ElleVo.AdcpProfiler.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;

using Screen = Caliburn.Micro.Screen;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ArchivedViewModel : Tool
    {
        private string selectedProfileId;
        private ArchivedProfileViewModel archivedProfileViewModel;
        private Visibility archivedProfileViewModelVisibility = Visibility.Collapsed;

        public ArchivedViewModel(ProfilerService profilerService, string selectedProfileId = null)
        {
            if (profilerService == null)
            {
                throw new ArgumentNullException();
            }

            DisplayName = "ADCP Profiles";
            ProfilerService = profilerService;
            // This list is a snapshot taken at construction; OnActivate brings it back in step
            // with the service later.
            ProfileIds = new BindableCollection<string>(ProfilerService.RecordedProfiles);
        }

        public ProfilerService ProfilerService { get; }

        public override PaneLocation PreferredLocation => PaneLocation.Left;

        public BindableCollection<string> ProfileIds { get; }

        public string SelectedProfileId
        {
            get { return selectedProfileId; }
            set
            {
                if (selectedProfileId == value)
                {
                    return;
                }

                selectedProfileId = value;
                NotifyOfPropertyChange(() => SelectedProfileId);
                // Setting the same id again does nothing, so it never reloads. Setting null or
                // empty raises the change but keeps the previously shown profile, because
                // LoadProfile ignores such ids.
                LoadProfile(selectedProfileId);
            }
        }

        public ArchivedProfileViewModel ArchivedProfileViewModel
        {
            get { return archivedProfileViewModel; }
            private set
            {
                if (archivedProfileViewModel == value)
                {
                    return;
                }

                archivedProfileViewModel = value;
                NotifyOfPropertyChange(() => ArchivedProfileViewModel);
                // Visibility is derived here and not set separately, so clearing the profile also
                // collapses its pane.
                ArchivedProfileViewModelVisibility = archivedProfileViewModel != null
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Visibility ArchivedProfileViewModelVisibility
        {
            get { return archivedProfileViewModelVisibility; }
            private set
            {
                if (archivedProfileViewModelVisibility == value)
                {
                    return;
                }

                archivedProfileViewModelVisibility = value;
                NotifyOfPropertyChange(() => ArchivedProfileViewModelVisibility);
            }
        }

        protected override void OnActivate()
        {
            // The service list is read into a list once, so the comparison and the refill use the
            // same contents. When the ids and their order already match, the method returns and
            // the collection is left untouched.
            var recordedProfiles = ProfilerService.RecordedProfiles.ToList();
            if (recordedProfiles.SequenceEqual(ProfileIds))
            {
                return;
            }

            ProfileIds.Clear();
            ProfileIds.AddRange(recordedProfiles);

            base.OnActivate();
        }

        private void LoadProfile(string profileId)
        {
            if (string.IsNullOrEmpty(profileId))
            {
                return;
            }

            try
            {
                // If construction throws, the profile view is cleared and the error is shown.
                ArchivedProfileViewModel = new ArchivedProfileViewModel(ProfilerService, profileId);
            }
            catch (Exception ex)
            {
                // Errors that reach this catch come from constructor steps outside the profile
                // model's own try, such as loading its settings, because its data load catches its
                // own exceptions.
                ArchivedProfileViewModel = null;
                ElleVo.Framework.MessageBox.Show(ex.Message, DisplayName, ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
            }
        }
    }
}
