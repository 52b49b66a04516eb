/*
 * Loads and saves a profiling session kept in one folder. CreateFromDirectory reads the settings
 * XML first, then the depth, heading and ADCP files in turn, each starting with a fixed header
 * line. A file whose first line does not match its header is skipped entirely, and every later
 * line is parsed and appended. The Add methods keep each series in strictly increasing time,
 * silently dropping out-of-order or repeated timestamps. The collected series are exposed through
 * read-only views that reflect these additions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleVo.AdcpProfiler.Models.Logging;
using ElleVo.Common.Helpers;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    class SessionData
    {
        private readonly List<TimeTaggedValue> headings;
        private readonly List<TimeTaggedValue> depths;
        private readonly List<TimeTaggedAdcpProfileSection> velocityProfiles;

        public static ProfilerSettings LoadSettingsFromDirectory(string directory)
        {
            var paths = new SessionPaths(directory);
            return LoadSettings(paths.SettingsFilePath);
        }

        /// <summary>
        /// Starts from a default settings object and lets the helper fill it from the document's
        /// Settings element.
        /// </summary>
        public static ProfilerSettings LoadSettings(string settingsFilePath)
        {
            var settings = new ProfilerSettings();
            XDocumentHelper.LoadDocument(settingsFilePath, "Settings", settings.FromXElement);
            return settings;
        }

        public static void SaveSettingsToDirectory(ProfilerSettings settings, string directory)
        {
            var paths = new SessionPaths(directory);
            SaveSettings(settings, paths.SettingsFilePath);
        }

        /// <summary>
        /// Writes a leading XML comment and the settings under a Settings root, the same root name
        /// LoadSettings reads.
        /// </summary>
        public static void SaveSettings(ProfilerSettings settings, string settingsFilePath)
        {
            XDocumentHelper.SaveDocument(settingsFilePath, new XComment("Contoso Profiler Settings"),
                settings.ToXElement("Settings"));
        }

        /// <summary>
        /// The three data files are read with File.ReadLines, so a missing file throws rather than
        /// yielding an empty series.
        /// </summary>
        public static SessionData CreateFromDirectory(string directory)
        {
            var paths = new SessionPaths(directory);
            var data = new SessionData(LoadSettings(paths.SettingsFilePath));

            // Load depth, heading and ADCP data
            var first = true;
            foreach (var line in File.ReadLines(paths.RovDepthFilePath))
            {
                if (first)
                {
                    // The header comparison ignores case but must otherwise match exactly; an
                    // empty file produces no entries.
                    if (!line.Equals("time,depth", StringComparison.OrdinalIgnoreCase)) break;
                    first = false;
                }
                else
                {
                    data.AddDepth(Serializer.DeserializeTimeTaggedValue(line));
                }
            }

            first = true;
            foreach (var line in File.ReadLines(paths.RovHeadingFilePath))
            {
                if (first)
                {
                    if (!line.Equals("time,heading", StringComparison.OrdinalIgnoreCase)) break;
                    first = false;
                }
                else
                {
                    data.AddHeading(Serializer.DeserializeTimeTaggedValue(line));
                }
            }

            first = true;
            foreach (var line in File.ReadLines(paths.AdcpDataFilePath))
            {
                if (first)
                {
                    if (!line.Equals("time,coordinate_system,orientation,depth,heading,pitch,roll,number_of_cells,cell_index,cell_depth_offset,vel1,vel2,vel3,vel4,cm1,cm2,cm3,cm4,ei1,ei2,ei3,ei4,pg1,pg2,pg3,pg4", StringComparison.OrdinalIgnoreCase)) break;
                    first = false;
                }
                else
                {
                    data.AddVelocityProfile(Serializer.DeserializeVelocityProfile(line));
                }
            }

            return data;
        }

        /// <summary>
        /// The read-only views are created once here and follow the private lists as they grow.
        /// </summary>
        public SessionData(ProfilerSettings settings)
        {
            Settings = settings;
            headings = new List<TimeTaggedValue>();
            depths = new List<TimeTaggedValue>();
            velocityProfiles = new List<TimeTaggedAdcpProfileSection>();

            Headings = headings.AsReadOnly();
            Depths = depths.AsReadOnly();
            VelocityProfiles = velocityProfiles.AsReadOnly();
        }

        public ProfilerSettings Settings { get; }

        public IReadOnlyList<TimeTaggedValue> Headings { get; }

        public IReadOnlyList<TimeTaggedValue> Depths { get; }

        public IReadOnlyList<TimeTaggedAdcpProfileSection> VelocityProfiles { get; }

        /// <summary>
        /// Keeps times strictly increasing: with times 10:00:00, 10:00:01 and 10:00:01, the third
        /// value is dropped.
        /// </summary>
        public void AddHeading(TimeTaggedValue value)
        {
            if (headings.Any() && headings.Last().UtcTime >= value.UtcTime) return;
            headings.Add(value);
        }

        public void AddDepth(TimeTaggedValue value)
        {
            if (depths.Any() && depths.Last().UtcTime >= value.UtcTime) return;
            depths.Add(value);
        }

        public void AddVelocityProfile(TimeTaggedAdcpProfileSection value)
        {
            if (velocityProfiles.Any() && velocityProfiles.Last().UtcTime >= value.UtcTime) return;
            velocityProfiles.Add(value);
        }
    }
}
