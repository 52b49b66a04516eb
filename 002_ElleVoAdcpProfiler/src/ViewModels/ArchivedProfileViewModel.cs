/*
 * Shows one recorded profile. The constructor loads that profile's saved settings, builds a header
 * and a settings editor over them, then loads the processed profile data. Each ConfigChanged
 * raised by those settings saves them under the same profile id and reloads the data. A failed
 * data load leaves ProcessingProfileViewModel null instead of throwing.
 */
using System;
using System.Windows;

using Caliburn.Micro;

using ElleVo.AdcpProfiler.Models;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.Common.Time;
using ElleVo.Framework;

using Screen = Caliburn.Micro.Screen;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ArchivedProfileViewModel : Screen
    {
        private readonly ProfilerService profilerService;
        private readonly string profileId;
        private readonly ProfilerSettings settings;
        private ProcessingProfileViewModel processingProfileViewModel;

        public ArchivedProfileViewModel(ProfilerService profilerService, string profileId)
        {
            this.profilerService = profilerService;
            this.profileId = profileId;
            DisplayName = "Profile: " + profileId;

            // The settings must be loaded before the header, the settings editor and LoadProfile,
            // because all three read them. An exception here propagates out of the constructor.
            settings = profilerService.LoadProfileSettings(profileId);
            settings.ConfigChanged += (sender, args) => OnSettingsChanged();

            Header = FormatHeader();
            // The object initializer runs after the constructor body, so these Cancel and Apply
            // buttons replace the OK and Cancel set there.
            ArchiveSettingsViewModel = new ArchiveSettingsViewModel(settings)
            {
                DialogButtons = DialogButtons.Cancel | DialogButtons.Apply
            };

            LoadProfile();
        }

        public string ProfileId => profileId;

        public string Header { get; }

        public ArchiveSettingsViewModel ArchiveSettingsViewModel { get; }

        public ProcessingProfileViewModel ProcessingProfileViewModel
        {
            get { return processingProfileViewModel; }
            private set
            {
                if (processingProfileViewModel == value)
                {
                    return;
                }

                processingProfileViewModel = value;
                NotifyOfPropertyChange(() => ProcessingProfileViewModel);
            }
        }

        /// <summary>
        /// The header is built only once, so later changes to the start or end time do not update
        /// it. A null time adds an empty string, so a missing end time leaves the text ending in
        /// "to ".
        /// </summary>
        private string FormatHeader()
        {
            return "Profile: " + profileId + " From "
                   + settings.StartTimeUtc?.ToDateTimeUserString() + " to "
                   + settings.EndTimeUtc?.ToDateTimeUserString();
        }

        private void OnSettingsChanged()
        {
            profilerService.SaveProfileSettings(profileId, settings);
            LoadProfile();
        }

        private void LoadProfile()
        {
            try
            {
                ProcessingProfile profile = profilerService.LoadProfile(profileId);
                ProcessingProfileViewModel = new ProcessingProfileViewModel(profile, settings, false);
            }
            catch (Exception)
            {
                ProcessingProfileViewModel = null;
            }
        }
    }
}
