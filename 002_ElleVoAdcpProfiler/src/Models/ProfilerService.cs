using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.AdcpProfiler.Models.Common;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Configuration.License;

namespace ElleVo.AdcpProfiler.Models
{
    internal class ProfilerService
    {
        const string DefaultFilename = "CurrentProfilerService.xml";

        readonly ProfilerSettings settings;
        IAppConfiguration config;
        readonly object syncLock = new object();

        /// <summary>
        /// Primary service class controlling the ADCP profiler application
        /// </summary>
        public ProfilerService()
        {
            // External elevation and heading are on by default; values read from the config file
            // in LoadConfig override them.
            settings = new ProfilerSettings
            {
                UseExternalElevation = true,
                UseExternalHeading = true,
            };

            // save the service settings if they change
            settings.ConfigChanged += (o, e) => SaveConfig();
        }

        #region Config I/O

        string ConfigFilePath
        {
            get { return Path.Combine(Config.LocalConfigProjectFolder, DefaultFilename); }
        }

        public void SaveConfig(string filePath = null)
        {
            // Save failures are only traced and never propagate, so a settings change cannot throw
            // into the code that raised ConfigChanged.
            try
            {
                // check for default file
                if (filePath == null)
                    filePath = ConfigFilePath;

                XDocumentHelper.SaveDocument(filePath,
                    new XComment("Northwind ADCP Profiler Service"),
                    ToXElement("Config"));
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to save ADCP profiler service configuration: {0}", e.Message));
            }
        }

        public void LoadConfig(string filePath = null)
        {
            // A missing or malformed config file is only traced; the settings keep their
            // constructor defaults.
            try
            {
                // check for default file
                if (filePath == null)
                    filePath = ConfigFilePath;

                XDocumentHelper.LoadDocument(filePath, "Config", FromXElement);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to load ADCP profiler service configuration: {0}", e.Message));
            }
        }

        XElement ToXElement(XName name)
        {
            return new XElement(name,
                settings.ToXElement("Settings"));
        }

        void FromXElement(XElement element)
        {
            // A null element leaves the current settings unchanged.
            if (element == null)
                return;

            // A missing "Settings" child is passed on as null to ProfilerSettings.FromXElement.
            settings.FromXElement(element.Element("Settings"));
        }

        #endregion

        public ProfilerSettings ProfilerSettings
        {
            get { return settings; }
        }

        /// <summary>
        /// Gets the live profiler being managed (null if none).
        /// </summary>
        public LiveFromDataSource LiveProfiler { get; private set; }

        /// <summary>
        /// Gets the running processing profile
        /// </summary>
        public ProcessingProfile RunningProfile
        {
            // Null when no live profiler or capture exists.
            get { return LiveProfiler?.LiveCapture?.RunningProfile; }
        }

        /// <summary>
        /// Gets a list of all recorded profile IDs.
        /// </summary>
        public IEnumerable<string> RecordedProfiles
        {
            get
            {
                // Folder names are taken as profile IDs and sorted with the default string
                // comparer; a missing CompletedProfilesFolder makes enumeration throw.
                return Directory.EnumerateDirectories(settings.CompletedProfilesFolder)
                    .Select(Path.GetFileName)
                    .OrderBy(i => i);
            }
        }


        /// <summary>
        /// Event that is fired when configuration data has changed.
        /// </summary>
        public event EventHandler ConfigChanged;

        /// <summary>
        /// Notifies listeners that the configuration has changed.
        /// </summary>
        public void NotifyConfigChanged()
        {
            // The handler is copied first so that an unsubscribe between the null check and the
            // call cannot cause a null reference.
            var handler = ConfigChanged;
            if (handler != null)
                try
                {
                    // Exceptions thrown by listeners are swallowed, so one failing subscriber
                    // stops later subscribers in the chain from running but never fails the
                    // caller.
                    handler(this, EventArgs.Empty);
                }
                catch
                {
                }
        }

        /// <summary>
        /// Gets whether the application feature is licensed.
        /// </summary>
        public bool IsFeatureLicensed
        {
            // Until Load has fetched the configuration, the feature reports as unlicensed.
            get { return config?.AppFeatures.HasAdcpProfiling ?? false; }
        }

        /// <summary>
        /// Invoked when the service is loaded.
        /// </summary>
        public void Load()
        {
            // load the license configuration
            config = IoC.Get<IAppConfiguration>();

            // The configuration is fetched before the settings file is read, so IsFeatureLicensed
            // is available once loading finishes.
            LoadConfig();
        }

        /// <summary>
        /// Invoked when the service is unloaded.
        /// </summary>
        public void Unload()
        {
            // close out the profiler if running
            if (CanStopProfile())
            {
                // Unloading stops with the default saveProfileData of true, so a running profile
                // is kept on disk.
                StopProfile();
            }
        }

        /// <summary>
        /// Starts live profiling.
        /// </summary>
        /// <returns></returns>
        public ProcessingProfile StartProfile()
        {
            // The lock serialises start, stop, pause and resume, so two callers cannot both pass
            // the null check and create two live profilers.
            lock (syncLock)
            {
                if (LiveProfiler != null)
                    throw new InvalidOperationException("Live ADCP water column profile already in progress");

                LiveProfiler = new LiveFromDataSource(settings);

                Trace.WriteLine(string.Format("{0} ADCP water column profile started", TimeController.UtcNow));

                return LiveProfiler.LiveCapture.RunningProfile;
            }
        }

        /// <summary>
        /// Gets whether profiling can be started.
        /// </summary>
        /// <returns></returns>
        public bool CanStartProfile()
        {
            // The Can* checks read LiveProfiler without the lock, so the answer can be stale by
            // the time the matching action runs, which then throws InvalidOperationException.
            return LiveProfiler == null;
        }

        /// <summary>
        /// Stops the live profile.
        /// </summary>
        /// <param name="saveProfileData">Specifies whether to save the profile data on disk</param>
        public string StopProfile(bool saveProfileData = true)
        {
            lock (syncLock)
            {
                if (LiveProfiler == null)
                    throw new InvalidOperationException("ADCP water column profile is not running.");

                string profileId = null;

                // Only a profile that FinishProfile reports as finished yields an ID; otherwise
                // null is returned even though the live profiler is still disposed and cleared.
                if (LiveProfiler.FinishProfile(saveProfileData))
                    profileId = LiveProfiler.ProfileId;

                // Dispose and clear happen together inside the lock so that a later StartProfile
                // sees no live profiler and can create a new one.
                LiveProfiler.Dispose();
                LiveProfiler = null;

                Trace.WriteLine(string.Format("{0} ADCP water column profile stopped  (saveProfile = {1}).", TimeController.UtcNow, saveProfileData));

                return profileId;
            }
        }

        /// <summary>
        /// Gets whether profiling can be stopped.
        /// </summary>
        /// <returns></returns>
        public bool CanStopProfile()
        {
            return LiveProfiler != null;
        }

        /// <summary>
        /// Pauses the live capture.
        /// </summary>
        public void PauseProfile()
        {
            lock (syncLock)
            {
                if (LiveProfiler == null)
                    throw new InvalidOperationException("ADCP water column profile is not running.");

                LiveProfiler.Pause();
            }
        }
        /// <summary>
        /// Gets whether the running profile can be paused.
        /// </summary>
        public bool CanPauseProfile()
        {
            return LiveProfiler != null && LiveProfiler.CanPause;
        }

        /// <summary>
        /// Resumes the live profile.
        /// </summary>
        public void ResumeProfile()
        {
            lock (syncLock)
            {
                if (LiveProfiler == null)
                    throw new InvalidOperationException("ADCP water column profile is not running.");

                LiveProfiler.Resume();
            }
        }
        /// <summary>
        /// Gets whether the running profile can be resume.
        /// </summary>
        public bool CanResumeProfile()
        {
            return LiveProfiler != null && LiveProfiler.CanResume;
        }

        /// <summary>
        /// Gets the ADCP profiler settings saved for the specified profile.
        /// </summary>
        /// <param name="profileId">Profile ID</param>
        /// <returns>Profile settings</returns>
        public ProfilerSettings LoadProfileSettings(string profileId)
        {
            // A null folder means the ID does not match a recorded profile, which is reported as
            // InvalidOperationException.
            string profileDirectory = ServiceUtilities.GetProfileFolder(settings.CompletedProfilesFolder, profileId);
            if (profileDirectory == null)
                throw new InvalidOperationException("Profile not found");

            return LoadProfileSettingsFromDirectory(profileDirectory);
        }

        /// <summary>
        /// Saves the ADCP settings for the specified profile.
        /// </summary>
        /// <param name="profileId">Profile ID</param>
        /// <param name="settings">Profile settings</param>
        public void SaveProfileSettings(string profileId, ProfilerSettings settings)
        {
            // The parameter hides the field, so the service's own settings must be reached through
            // this.settings to find the completed-profiles folder.
            string profileDirectory = ServiceUtilities.GetProfileFolder(this.settings.CompletedProfilesFolder, profileId);
            if (profileDirectory == null)
                throw new InvalidOperationException("Profile not found");

            // The settings passed in are written to the profile folder; the service's own settings
            // and config file stay as they are.
            SessionData.SaveSettingsToDirectory(settings, profileDirectory);
        }

        static ProfilerSettings LoadProfileSettingsFromDirectory(string profileDirectory)
        {
            return SessionData.LoadSettingsFromDirectory(profileDirectory);
        }

        /// <summary>
        /// Gets the profile data for the specified completed profile.
        /// </summary>
        /// <param name="profileId">Profile ID</param>
        /// <returns>A processed ADCP profile</returns>
        public ProcessingProfile LoadProfile(string profileId)
        {
            string profileDirectory = ServiceUtilities.GetProfileFolder(settings.CompletedProfilesFolder, profileId);
            if (profileDirectory == null)
                throw new InvalidOperationException("Profile not found");

            return LoadProfileFromDirectory(profileDirectory);
        }

        static ProcessingProfile LoadProfileFromDirectory(string profileDirectory)
        {
            var sessionData = SessionData.CreateFromDirectory(profileDirectory);

            // Recorded session data is processed again on every load; the result is not cached.
            return ProfileProcessor.ProcessSessionData(sessionData);
        }
    }
}
