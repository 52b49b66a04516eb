/*
 * Mirrors waypoints from the .wp3 and .wp2 files in the configured file's directory into the
 * waypoint service. Each file owns one category, "EIVA-" plus its name without extension. OnLoaded
 * creates and wires a FileSystemWatcher, and it must run before ApplyConfig or UpdateConfig, which
 * use that watcher. ApplyConfig reads every matching file once and then turns on events for that
 * directory. Watcher events are logged and passed to QueueWork, and HandleWork turns them into
 * file reads, category renames or removals; a five-minute periodic refresh also re-reads every
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

using Microsoft.Extensions.Logging;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IODevice;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Eiva.Wp3.ViewModels;
using ElleVo.Waypoints;

namespace ElleVo.IO.Eiva.Wp3.Models
{
    internal class Wp3Device : Device
    {
        /// <summary>
        /// Prefix of every category this device assigns; ToWaypointCategory joins it to a file's
        /// base name, so "Survey.wp3" owns "EIVA-Survey".
        /// </summary>
        internal const string WaypointCategory = "EIVA";
        /// <summary>
        /// Matches any extension starting with ".wp", not only ".wp2" and ".wp3"; ReadFile ignores
        /// the others.
        /// </summary>
        private const string Wp3FileFilter = "*.wp*";
        private readonly IWaypointService waypointService;
        private readonly ILogger<Wp3Device> logger;

        /// <summary>
        /// Null until OnLoaded creates it and disposed in OnUnloaded; ApplyConfig uses it without a
        /// null check.
        /// </summary>
        private FileSystemWatcher fileSystemWatcher;

        public Wp3Device(Guid id, IWaypointService waypointService,
            ILogger<Wp3Device> logger) : base(id)
        {
            this.waypointService = waypointService;
            this.logger = logger;

            Name = "EIVA WP3";
            Config = new();
        }

        internal Wp3Config Config { get; set; }

        /// <summary>
        /// Ok only while the watcher exists and raises events, which ApplyConfig turns on only
        /// after finding a non-blank directory; an empty file name, or one with no directory part,
        /// leaves this at Error.
        /// </summary>
        public override ValidityStatus ValidityStatus =>
            fileSystemWatcher != null && fileSystemWatcher.EnableRaisingEvents
                ? ValidityStatus.Ok
                : ValidityStatus.Error;

        /// <summary>
        /// Adds a Version attribute and a "Config" child to the given element and returns it;
        /// ConfigFromXElement reads back only that "Config" child.
        /// </summary>
        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(Config.ToXElement("Config"));
            return config;
        }

        /// <summary>
        /// Only fills Config; it neither calls ApplyConfig nor raises a change notification, so the
        /// watcher follows these values only once ApplyConfig runs, as it does in OnLoaded.
        /// </summary>
        public override void ConfigFromXElement(XElement element)
        {
            if (element == null)
                return;
            Config.FromXElement(element.Element("Config"));
        }

        /// <summary>
        /// Null or equal configs do nothing; otherwise Config is rebuilt from the argument, the
        /// watcher is re-aimed with a full refresh, and listeners are notified last.
        /// </summary>
        public void UpdateConfig(Wp3Config config)
        {
            if (config == null) return;
            if (Config.Equals(config)) return;

            Config = new Wp3Config(config);
            ApplyConfig();
            NotifyConfigurationChanged();
        }

        private void ApplyConfig()
        {
            // Events go off first, so a config that returns early leaves the watcher idle rather
            // than still watching the old directory.
            fileSystemWatcher.EnableRaisingEvents = false;
            if (string.IsNullOrWhiteSpace(Config.Wp3FileName))
                return;
            var dirName = Path.GetDirectoryName(Config.Wp3FileName);
            if (string.IsNullOrWhiteSpace(dirName))
                return;

            // A full read happens before events are enabled, so files already present are synced;
            // later edits arrive through the watcher.
            RefreshAll();

            fileSystemWatcher.Path = dirName;
            fileSystemWatcher.Filter = Wp3FileFilter;
            fileSystemWatcher.EnableRaisingEvents = true;

            logger.LogInformation("Watching WP3 direction {DirName}", dirName);
        }

        public override void OnLoaded()
        {
            // The watcher is created and its handlers are attached before ApplyConfig below, which
            // sets its Path and enables it.
            fileSystemWatcher = new FileSystemWatcher();
            fileSystemWatcher.Changed += OnFileChanged;
            fileSystemWatcher.Created += OnFileCreated;
            fileSystemWatcher.Deleted += OnFileDeleted;
            fileSystemWatcher.Renamed += OnFileRenamed;
            fileSystemWatcher.Error += OnFileError;
            ApplyConfig();

            // OnPeriodic runs RefreshAll at this interval, re-reading every matching file whether
            // or not watcher events came in.
            SetPeriodicInterval(TimeSpan.FromMinutes(5.0));
            base.OnLoaded();
        }

        private void OnFileError(object sender, ErrorEventArgs e)
        {
        }

        public override void OnUnloaded()
        {
            fileSystemWatcher.Changed -= OnFileChanged;
            fileSystemWatcher.Created -= OnFileCreated;
            fileSystemWatcher.Deleted -= OnFileDeleted;
            fileSystemWatcher.Renamed -= OnFileRenamed;
            fileSystemWatcher.Error -= OnFileError;
            // Events stop before Dispose; after this, ApplyConfig can't be used until OnLoaded
            // creates a new watcher.
            fileSystemWatcher.EnableRaisingEvents = false;
            fileSystemWatcher.Dispose();
            base.OnUnloaded();
        }

        protected override void OnPeriodic()
        {
            RefreshAll();
        }

        /// <summary>
        /// Any error from enumerating the directory, for example a missing folder, is logged and
        /// not rethrown, so ApplyConfig goes on to set the watcher and the periodic timer keeps
        /// running.
        /// </summary>
        private void RefreshAll()
        {
            try
            {
                var dirName = Path.GetDirectoryName(Config.Wp3FileName);
                if (string.IsNullOrEmpty(dirName)) return;
                var files = Directory.EnumerateFiles(dirName, Wp3FileFilter);
                foreach (var file in files)
                    ReadFile(file);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error refreshing WP3 directory.");
            }
        }

        /// <summary>
        /// Each watcher handler only logs and queues its event args; the waypoint work is done
        /// later in HandleWork.
        /// </summary>
        private void OnFileCreated(object source, FileSystemEventArgs e)
        {
            logger.LogInformation("File created: {FullPath} {ChangeType}", e.FullPath, e.ChangeType);
            QueueWork(e);
        }

        private void OnFileDeleted(object source, FileSystemEventArgs e)
        {
            logger.LogInformation("File deleted: {FullPath} {ChangeType}", e.FullPath, e.ChangeType);
            QueueWork(e);
        }

        private void OnFileChanged(object source, FileSystemEventArgs e)
        {
            logger.LogInformation("File changed: {FullPath} {ChangeType}", e.FullPath, e.ChangeType);
            QueueWork(e);
        }

        private void OnFileRenamed(object source, RenamedEventArgs e)
        {
            logger.LogInformation("File renamed: {FullPath} {ChangeType}", e.FullPath, e.ChangeType);
            QueueWork(e);
        }

        /// <summary>
        /// Only FileSystemEventArgs are handled; other EventArgs are ignored, and a ChangeType
        /// outside the listed cases throws.
        /// </summary>
        protected override void HandleWork(EventArgs e)
        {
            switch (e)
            {
                case FileSystemEventArgs fse:
                    switch (fse.ChangeType)
                    {
                        case WatcherChangeTypes.Deleted:
                            HandleFileDeleted(fse.FullPath);
                            break;
                        case WatcherChangeTypes.Renamed:
                            // Needed because only RenamedEventArgs carries OldFullPath, which the
                            // category rename requires.
                            if (e is RenamedEventArgs rea)
                                HandleFileRenamed(rea.OldFullPath, rea.FullPath);
                            break;
                        case WatcherChangeTypes.Created:
                        case WatcherChangeTypes.Changed:
                        case WatcherChangeTypes.All:
                            ReadFile(fse.FullPath);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
            }
        }

        /// <summary>
        /// The extension is lower-cased, so "A.WP3" is read as WP3; errors are logged so one bad
        /// file doesn't stop a RefreshAll loop.
        /// </summary>
        private void ReadFile(string fileName)
        {
            logger.LogDebug("Processing changes from {FileName}", fileName);
            try
            {
                switch (Path.GetExtension(fileName).ToLowerInvariant())
                {
                    case ".wp3":
                        ReadWp3File(fileName);
                        break;
                    case ".wp2":
                        ReadWp2File(fileName);
                        break;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error processing file {FileName}.", fileName);
            }
        }

        /// <summary>
        /// The file's entries are full-outer-joined by Id with every waypoint in the service, not
        /// just this file's, and each pair is acted on below.
        /// </summary>
        private void ReadWp3File(string fileName)
        {
            logger.LogDebug("Processing changes from {FileName}", fileName);
            try
            {
                var xs = new System.Xml.Serialization.XmlSerializer(typeof(Wp3));
                using var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                var subCategory = Path.GetFileNameWithoutExtension(fileName);
                var wps = ((Wp3)xs.Deserialize(fileStream))
                    .ToNavViewWaypoints(subCategory, waypointService, Geodesy.Instance.Working, Geodesy.Instance.VerticalCrs, logger)
                    .FullOuterJoin(waypointService.Waypoints, (revWaypoint, waypoint) => revWaypoint.Waypoint.Id == waypoint.Id)
                    .ToList();
                foreach (var (revWaypoint, waypoint) in wps)
                {
                    // Only in the service: removed only if its category belongs to this file; with
                    // "A.wp3", a missing "EIVA-A" waypoint is removed but one in "EIVA-B" is kept.
                    if (revWaypoint == null)
                    {
                        if (waypoint.Category == subCategory.ToWaypointCategory())
                        {
                            waypointService.Remove(waypoint, false);
                            logger.LogInformation("Removed wp3 waypoint {Id} {Name}", waypoint.Id, waypoint.Name);
                        }
                    }
                    else if (waypoint == null)
                    {
                        // Only in the file: added as new.
                        waypointService.Add(revWaypoint.Waypoint, false);
                        logger.LogInformation("Added wp3 waypoint {Id} {Name}", revWaypoint.Waypoint.Id,
                            revWaypoint.Waypoint.Name);
                    }
                    else if (!revWaypoint.IsEqual(waypoint))
                    {
                        // In both: updated only when IsEqual finds a difference, and IsEqual
                        // doesn't compare rings or category.
                        waypointService.Update(revWaypoint.Waypoint, false);
                        logger.LogInformation("Updated wp3 waypoint {Id} {Name}", revWaypoint.Waypoint.Id,
                            revWaypoint.Waypoint.Name);
                    }
                }
                // Runs once after the whole batch, even when no waypoint changed.
                waypointService.Save();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error processing file {FileName}.", fileName);
            }
        }

        /// <summary>
        /// Same Id-based sync as ReadWp3File, but Wp2File.ParseWaypoints yields waypoints directly
        /// and IsWp2Equal decides whether one changed.
        /// </summary>
        private void ReadWp2File(string fileName)
        {
            logger.LogDebug("Processing changes from {FileName}", fileName);
            try
            {
                var subCategory = Path.GetFileNameWithoutExtension(fileName);
                var wps = Wp2File.ParseWaypoints(fileName, Geodesy.Instance.Working, 
                        Geodesy.Instance.VerticalCrs, logger, waypointService.FileSyncService)
                    .FullOuterJoin(waypointService.Waypoints,
                        (fileWaypoint, waypoint) => fileWaypoint.Id == waypoint.Id)
                    .ToList();
                foreach (var (waypoint, other) in wps)
                {
                    if (waypoint == null)
                    {
                        if (other.Category == subCategory.ToWaypointCategory())
                        {
                            waypointService.Remove(other, false);
                            logger.LogInformation("Removed wp2 waypoint {Id} {Name}", other.Id, other.Name);
                        }
                    }
                    else if (other == null)
                    {
                        waypointService.Add(waypoint, false);
                        logger.LogInformation("Added wp2 waypoint {Id} {Name}", waypoint.Id, waypoint.Name);
                    }
                    else if (!waypoint.IsWp2Equal(other))
                    {
                        waypointService.Update(waypoint, false);
                        logger.LogInformation("Updated wp2 waypoint {Id} {Name}", waypoint.Id, waypoint.Name);
                    }
                }
                waypointService.Save();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error processing file {FileName}.", fileName);
            }
        }

        /// <summary>
        /// Only the category changes, so ids and waypoint data survive the rename; "A.wp3" renamed
        /// to "B.wp3" moves every "EIVA-A" waypoint to "EIVA-B".
        /// </summary>
        private void HandleFileRenamed(string oldFullPath, string fullPath)
        {
            logger.LogInformation("Processing rename of file from {OldFileName} to {NewFileName}",
                oldFullPath, fullPath);
            try
            {
                var oldCategory = Path.GetFileNameWithoutExtension(oldFullPath).ToWaypointCategory();
                var subCategory = Path.GetFileNameWithoutExtension(fullPath).ToWaypointCategory();
                foreach (var waypoint in waypointService.Waypoints.Where(i => i.Category == oldCategory))
                {
                    waypoint.Category = subCategory;
                    waypointService.Update(waypoint, false);
                }
                waypointService.Save();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error handling renamed WP3 file {FileName}.", oldFullPath);
            }
        }

        /// <summary>
        /// Removes every waypoint whose category comes from the deleted file's base name, whatever
        /// its extension.
        /// </summary>
        private void HandleFileDeleted(string fullPath)
        {
            logger.LogInformation("Processing delete of file {FileName}", fullPath);
            try
            {
                var oldCategory = Path.GetFileNameWithoutExtension(fullPath).ToWaypointCategory();
                foreach (var waypoint in waypointService.Waypoints.Where(i => i.Category == oldCategory))
                {
                    waypointService.Remove(waypoint, false);
                }
                waypointService.Save();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error handling deleted WP3 file {FileName}.", fullPath);
            }
        }

        public override ResourceDictionary Resources => null;

        /// <summary>
        /// The view model is built around this device instance.
        /// </summary>
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }

    /// <summary>
    /// Pairs a converted waypoint with its entry's RevisionNumber; the sync in ReadWp3File uses
    /// only Waypoint.
    /// </summary>
    internal class WaypointRevision
    {
        public int Revision { get; set; }
        public Waypoints.Waypoint Waypoint { get; set; }
    }
}
