/*
 * Records a live profiling session. ADCP profile sections and optional external heading and depth
 * readings are each written to their own CSV file in a fresh time-named folder, kept in memory in
 * SessionData, and fed into a running ProcessingProfile. The constructor creates the folder and
 * opens the files; the Add methods are called as data arrives, with file writes and in-memory data
 * guarded by syncLock. FinishProfile closes the files, deletes any that never received data, and
 * then either removes an empty folder or moves it, with a copy of the settings, into the completed
 * profiles folder. Dispose only closes the files.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using ElleVo.AdcpProfiler.Models.Common;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.AdcpProfiler.Models.Logging
{
    internal class LiveCapture : IDisposable
    {
        private readonly object syncLock = new object();

        private readonly ProfilerSettings settings;

        /// <summary>
        /// Paths of the session folder and its data and settings files, derived from the unique
        /// folder name.
        /// </summary>
        private readonly SessionPaths loggerPaths;
        private readonly SessionData collectedData;
        private readonly StreamWriter adcpWriter;
        private readonly StreamWriter rovDepthWriter;
        private readonly StreamWriter rovHeadingWriter;

        //  Statistics
        private readonly DateTime statisticsStartTime = DateTime.UtcNow;
        /// <summary>
        /// DateTime.MaxValue means no message of that kind has arrived; FinishProfile uses this to
        /// delete files that received no data.
        /// </summary>
        private DateTime statisticsLastAdcpDataMessageTime = DateTime.MaxValue;
        private DateTime statisticsLastDepthMessageTime = DateTime.MaxValue;
        private DateTime statisticsLastHeadingMessageTime = DateTime.MaxValue;
        private bool unloaded;
        private bool isDisposed;

        public LiveCapture(ProfilerSettings settings)
        {
            this.settings = settings;
            this.collectedData = new SessionData(settings);

            // The name comes from the current UTC time, stepped forward a second at a time until
            // unused; ProfileId is its last path segment.
            var profileName = ServiceUtilities.GetUniqueFolderNameBasedOnTime(settings.TemporaryProfilesFolder);
            this.loggerPaths = new SessionPaths(profileName);
            this.ProfileId = Path.GetFileName(this.loggerPaths.SessionFolder);

            //  Create this folder so that the time of last recorded profile can be checked from it.
            Directory.CreateDirectory(this.loggerPaths.SessionFolder);
            // If a writer or the ProcessingProfile cannot be created, any writers already opened
            // are closed before the exception is rethrown; the folder is left in place.
            try
            {
                this.adcpWriter = new StreamWriter(this.loggerPaths.AdcpDataFilePath, false, Encoding.ASCII);
                this.rovDepthWriter = new StreamWriter(this.loggerPaths.RovDepthFilePath, false, Encoding.ASCII);
                this.rovHeadingWriter = new StreamWriter(this.loggerPaths.RovHeadingFilePath, false, Encoding.ASCII);
                this.RunningProfile = new ProcessingProfile(settings);
                // StartTimeUtc is set only after every file is open, and FinishProfile resets it
                // to null.
                settings.StartTimeUtc = TimeController.UtcNow;
            }
            catch
            {
                this.Unload();
                throw;
            }
        }

        /// <summary>
        /// This object needs to be locked before using it to do anything synchronous.
        /// </summary>
        public ProcessingProfile RunningProfile { get; }

        public string ProfileId { get; }

        /// <summary>
        /// NaN readings are ignored. The reading goes to the running profile before the lock is
        /// taken. The header is written only while the in-memory list is still empty, which is just
        /// before the first reading is added.
        /// </summary>
        public void AddExternalHeading(DateTime utcTime, double decimalDegrees)
        {
            if(double.IsNaN(decimalDegrees))
            {
                return;
            }
            var item = new TimeTaggedValue(utcTime, decimalDegrees);
            statisticsLastHeadingMessageTime = TimeController.UtcNow;
            this.RunningProfile.AddExternalHeading(item);
            lock (this.syncLock)
            {
                //  Write headers if this is a new file
                if (!collectedData.Headings.Any())
                {
                    rovHeadingWriter.WriteLine(Serializer.RovHeadingHeader);
                }
                rovHeadingWriter.WriteLine(item.Serialize());

                this.collectedData.AddHeading(item);
            }
        }

        /// <summary>
        /// Follows the same flow as AddExternalHeading, for depth readings in metres.
        /// </summary>
        public void AddExternalDepth(DateTime utcTime, double depthMetres)
        {
            if(double.IsNaN(depthMetres))
            {
                return;
            }
            var item = new TimeTaggedValue(utcTime, depthMetres);
            statisticsLastDepthMessageTime = TimeController.UtcNow;
            this.RunningProfile.AddExternalDepth(item);

            lock (this.syncLock)
            {
                //  Write headers if this is a new file
                if (!collectedData.Depths.Any())
                {
                    rovDepthWriter.WriteLine(Serializer.RovDepthHeader);
                }
                rovDepthWriter.WriteLine(item.Serialize());

                this.collectedData.AddDepth(item);
            }
        }

        /// <summary>
        /// A null section is ignored. The ADCP's own depth and heading are always added to the
        /// running profile, whatever UseExternalHeading and UseExternalElevation say.
        /// </summary>
        public void AddProfileSection(DateTime utcTime, AdcpProfileSection profileSection)
        {
            if(profileSection == null)
            {
                return;
            }

            //  Do this with the adcp data that we get.
            RunningProfile.AddAdcpDepth(utcTime, profileSection.Depth);
            RunningProfile.AddAdcpHeading(utcTime, profileSection.Heading);

            //  Record adcp profile data
            var velocityProfile = new TimeTaggedAdcpProfileSection(utcTime, profileSection);
            statisticsLastAdcpDataMessageTime = TimeController.UtcNow;

            // Without an external source, the ADCP counts as the heading and depth source, so
            // FinishProfile keeps the heading and depth files once ADCP data has arrived.
            if (!settings.UseExternalHeading)
            {
                statisticsLastHeadingMessageTime = statisticsLastAdcpDataMessageTime;
            }

            if (!settings.UseExternalElevation)
            {
                statisticsLastDepthMessageTime = statisticsLastAdcpDataMessageTime;
            }

            //  Save
            lock (this.syncLock)
            {
                //  Write headers if this is a new file
                if (!collectedData.VelocityProfiles.Any())
                {
                    //  write column headers including cell headers
                    adcpWriter.WriteLine(Serializer.AdcpDataHeader);
                }
                // The section is written and stored before ProfileProcessor.AddAdcpProfileSection
                // runs, inside the same lock, so processing sees the collected headings and depths
                // as they stand at that moment.
                adcpWriter.WriteLine(velocityProfile.Serialize());

                //  keep data in memory, with a very large number in there our listen profiling methods may crash.
                this.collectedData.AddVelocityProfile(velocityProfile);

                //  Do this with the adcp data that we get.
                ProfileProcessor.AddAdcpProfileSection(RunningProfile, velocityProfile, collectedData.Headings, collectedData.Depths, this.settings, null);
            }
        }

        /// <summary>
        /// True when the folder holds neither files nor subfolders.
        /// </summary>
        public static bool IsDirectoryEmpty(string path)
        {
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        /// <summary>
        /// Returns true when the file has been deleted or never existed, and false on an
        /// IOException; other exception types are not caught.
        /// </summary>
        public static bool TryDeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Works like TryDeleteFile but removes the folder and everything in it.
        /// </summary>
        public static bool TryDeleteFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the profile was moved to the completed folder. The files are
        /// closed first so they can be deleted or moved. A non-empty folder with saveProfile false
        /// stays in the temporary folder.
        /// </summary>
        public bool FinishProfile(bool saveProfile)
        {
            bool result = false;

            this.Unload();

            //  Delete the data files that received no data
            if (this.statisticsLastDepthMessageTime == DateTime.MaxValue)
            {
                TryDeleteFile(this.loggerPaths.RovDepthFilePath);
            }

            if (this.statisticsLastHeadingMessageTime == DateTime.MaxValue)
            {
                TryDeleteFile(this.loggerPaths.RovHeadingFilePath);
            }

            if (this.statisticsLastAdcpDataMessageTime == DateTime.MaxValue)
            {
                TryDeleteFile(this.loggerPaths.AdcpDataFilePath);
            }

            // The emptiness check runs after the deletions, so a session that received nothing
            // leaves no folder behind.
            if (IsDirectoryEmpty(this.loggerPaths.SessionFolder))
            {
                //  Make sure that we delete empty directory
                Directory.Delete(this.loggerPaths.SessionFolder, true);
            }
            else if(saveProfile)
            {
                //  Save a copy of settings in the folder for future reference
                Directory.CreateDirectory(settings.CompletedProfilesFolder);
                settings.EndTimeUtc = TimeController.UtcNow;
                // EndTimeUtc is set before saving so the saved settings carry both start and end
                // times; the folder keeps its name when it is moved.
                SessionData.SaveSettings(settings, this.loggerPaths.SettingsFilePath);
                var newProfileFolder = Path.Combine(settings.CompletedProfilesFolder, Path.GetFileName(this.loggerPaths.SessionFolder));
                Directory.Move(this.loggerPaths.SessionFolder, newProfileFolder);
                result = true;
            }

            // Start and end times are cleared in every case, so the shared settings no longer
            // describe a running profile.
            settings.StartTimeUtc = null;
            settings.EndTimeUtc = null;
            return result;
        }

        /// <summary>
        /// Runs at most once, and errors while closing the writers are swallowed. The readonly
        /// writers cannot be reopened, so the Add methods must not be called afterwards.
        /// </summary>
        private void Unload()
        {
            if (unloaded)
            {
                return;
            }
            unloaded = true;

            try
            {
                lock (syncLock)
                {
                    adcpWriter?.Dispose();
                    rovDepthWriter?.Dispose();
                    rovHeadingWriter?.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the files without finishing the profile, so the session folder and its data stay
        /// in the temporary profiles folder.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;

            this.Unload();
        }

    }
}
