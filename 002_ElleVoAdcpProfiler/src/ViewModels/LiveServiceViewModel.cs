/*
 * Floating pane that drives a live profiling run through ProfilerService. The start, stop, pause
 * and resume actions call the service, and button visibilities and Can properties are rebuilt from
 * the service's answers. UpdateFromModel is the central sync step: when the service reports a
 * running profile it builds a processing view model and starts a periodic timer whose ticks call
 * UpdateData; otherwise it stops the timer and clears the view model. Pause and resume flip only
 * their own buttons instead of calling UpdateFromModel, so the processing view model and timer are
 * kept. Stopping records the completed profile id and closes the pane.
 */
using ElleVo.AdcpProfiler.Models;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Framework.ViewModels;
using System;
using System.Windows;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class LiveServiceViewModel : DispatchPeriodicTool
    {
        ProcessingProfile runningProfile;
        ProcessingProfileViewModel processingProfileViewModel;
        Visibility startVisibility;
        Visibility stopVisibility;
        Visibility pauseVisibility;
        Visibility resumeVisibility;

        public LiveServiceViewModel(ProfilerService profilerService)
        {
            if (profilerService == null)
            {
                // The constructor queries the service straight away through UpdateFromModel, so a
                // null service is rejected before that.
                throw new ArgumentNullException();
            }
            DisplayName = "Live ADCP Profile";
            ProfilerService = profilerService;
            UpdateFromModel();
        }

        /// <summary>
        /// Read from the service on each access; nothing here raises a change notification for it.
        /// </summary>
        public bool IsEnabled => ProfilerService.IsFeatureLicensed;

        public ProfilerService ProfilerService { get; }

        public ProcessingProfileViewModel ProcessingProfileViewModel
        {
            get { return processingProfileViewModel; }
            set
            {
                // Equal values return early, so no change notification is raised for them.
                if (processingProfileViewModel == value) return;
                processingProfileViewModel = value;
                NotifyOfPropertyChange("ProcessingProfileViewModel");
            }
        }

        /// <summary>
        /// Stays null until a StopProfile call succeeds.
        /// </summary>
        public String CompletedProfileId { get; private set; }

        public override PaneLocation PreferredLocation { get { return ElleVo.Framework.Services.PaneLocation.Floating; } }

        public Visibility StartVisibility
        {
            get { return startVisibility; }
            set
            {
                // Each visibility setter follows the same pattern: no notification when the value
                // is unchanged.
                if (startVisibility == value) return;
                startVisibility = value;
                NotifyOfPropertyChange("StartVisibility");
            }
        }
 
        public Visibility StopVisibility
        {
            get { return stopVisibility; }
            set
            {
                if (stopVisibility == value) return;
                stopVisibility = value;
                NotifyOfPropertyChange("StopVisibility");
            }
        }
 
        public Visibility PauseVisibility
        {
            get { return pauseVisibility;}
            set
            {
                if (pauseVisibility == value) return;
                pauseVisibility = value;
                NotifyOfPropertyChange("PauseVisibility");
            }
        }

        public Visibility ResumeVisibility
        {
            get { return resumeVisibility; }
            set
            {
                if (resumeVisibility == value) return;
                resumeVisibility = value;
                NotifyOfPropertyChange("ResumeVisibility");
            }
        }

        void UpdateFromModel()
        {
            StartVisibility = CanStartProfile ? Visibility.Visible : Visibility.Collapsed;
            StopVisibility = CanStopProfile ? Visibility.Visible : Visibility.Collapsed;
            ResumeVisibility = CanResumeProfile ? Visibility.Visible : Visibility.Collapsed;
            PauseVisibility = CanPauseProfile ? Visibility.Visible : Visibility.Collapsed;
            // The Can properties are computed from the service and have no setters, so their
            // notifications are raised here by hand to make bound buttons reevaluate.
            NotifyOfPropertyChange("CanStartProfile");
            NotifyOfPropertyChange("CanStopProfile");
            NotifyOfPropertyChange("CanPauseProfile");
            NotifyOfPropertyChange("CanResumeProfile");

            runningProfile = ProfilerService.RunningProfile;
            if (runningProfile != null)
            {
                // A fresh processing view model is built on every call while a profile is running,
                // replacing any previous one.
                ProcessingProfileViewModel = new ProcessingProfileViewModel(runningProfile, ProfilerService.ProfilerSettings, true);
                Start(2000);  // update the profile every 2 seconds
            }
            else
            {
                Stop();
                ProcessingProfileViewModel = null;
            }
        }

        public void StartProfile()
        {
            try
            {
                // If the service throws, UpdateFromModel is skipped and the error is shown, so the
                // buttons keep their previous state.
                ProfilerService.StartProfile();
                UpdateFromModel();
            }
            catch(Exception ex)
            {
                ElleVo.Framework.MessageBox.Show(ex.Message, "Error starting profile", ElleVo.Framework.MessageBoxButton.OK);
            }
        }

        public bool CanStartProfile
        {
            get { return ProfilerService.CanStartProfile(); }
        }

        public void StopProfile()
        {
            try
            {
                CompletedProfileId = ProfilerService.StopProfile(true);
                UpdateFromModel();
                // The pane closes only after the id is stored and the view is synced with the
                // service.
                TryClose();
            }
            catch (Exception ex)
            {
                ElleVo.Framework.MessageBox.Show(ex.Message, "Error stopping profile", ElleVo.Framework.MessageBoxButton.OK);
            }
        }

        public bool CanStopProfile
        {
            get { return ProfilerService.CanStopProfile(); }
        }

        public void PauseProfile()
        {
            try
            {
                // Returns without a message when the service does not allow pausing.
                if (!CanPauseProfile) return;
                ProfilerService.PauseProfile();
                // Only pause and resume are swapped; start and stop visibility are left as they
                // were.
                ResumeVisibility = Visibility.Visible;
                PauseVisibility = Visibility.Collapsed;
                NotifyOfPropertyChange("CanPauseProfile");
                NotifyOfPropertyChange("CanResumeProfile");
            }
            catch (Exception ex)
            {
                ElleVo.Framework.MessageBox.Show(ex.Message, "Error pausing profile", ElleVo.Framework.MessageBoxButton.OK);
            }
        }

        public bool CanPauseProfile
        {
            get { return ProfilerService.CanPauseProfile(); }
        }

        public void ResumeProfile()
        {
            try
            {
                // Mirrors PauseProfile: does nothing unless the service allows resuming, then
                // swaps the two buttons back.
                if (CanResumeProfile)
                {
                    ProfilerService.ResumeProfile();
                    ResumeVisibility = Visibility.Collapsed;
                    PauseVisibility = Visibility.Visible;
                    NotifyOfPropertyChange("CanPauseProfile");
                    NotifyOfPropertyChange("CanResumeProfile");
                }
            }
            catch (Exception ex)
            {
                ElleVo.Framework.MessageBox.Show(ex.Message, "Error resuming profile", ElleVo.Framework.MessageBoxButton.OK);
            }
        }

        public bool CanResumeProfile
        {
            get { return ProfilerService.CanResumeProfile(); }
        }

        protected override void UpdateData()
        {
            try
            {
                // Skipped when nothing is running; any exception from the update is caught and
                // ignored, so a failed tick does not leave this method.
                ProcessingProfileViewModel?.Update();
            }
            catch (Exception)
            {
            }
        }
    }
}
