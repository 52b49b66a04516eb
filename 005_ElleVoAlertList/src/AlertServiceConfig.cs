/*
 * Holds the alert settings that AlertService reads, copies on each update and saves as indented
 * JSON through Json.NET, at the path the service supplies.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace ElleVo.AlertList
{
    internal class AlertServiceConfig : IEquatable<AlertServiceConfig>
    {
        /// <summary>
        /// Returns null when the file is absent, which LoadConfig treats as keeping the defaults.
        /// </summary>
        public static AlertServiceConfig CreateFromFile(string path)
        {
            if (!File.Exists(path))
                return null;

            using var sr = new StreamReader(path);
            return JsonConvert.DeserializeObject<AlertServiceConfig>(sr.ReadToEnd());
        }


        public bool EnableToastNotifications {  get; set; } = true;
        public int MaxToastNotifications { get; set; } = 5;

        /// <summary>
        /// Json.NET builds loaded objects through this public parameterless constructor, so a
        /// property missing from the file keeps these defaults; IsEnabled is not set and stays
        /// false.
        /// </summary>
        public AlertServiceConfig()
        {
            MaxEventCount = 100;
            SoundOption = AlertSound.Alarm;
            EnableToastNotifications = true;
        }
        /// <summary>
        /// Copies all five settings, so the new object does not depend on other afterwards.
        /// </summary>
        public AlertServiceConfig(AlertServiceConfig other)
        {
            UpdateFrom(other);
        }
        public void UpdateFrom(AlertServiceConfig other)
        {
            IsEnabled = other.IsEnabled;
            SoundOption = other.SoundOption;
            MaxEventCount = other.MaxEventCount;
            EnableToastNotifications = other.EnableToastNotifications;
            MaxToastNotifications = other.MaxToastNotifications;
        }

        public AlertSound SoundOption { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Max number of events we can hold before discarding the oldest
        /// </summary>
        public int MaxEventCount { get; set; }

        /// <summary>
        /// Compares all five settings by value, so two separately built configs with the same
        /// values are equal.
        /// </summary>
        public bool Equals(AlertServiceConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return IsEnabled == other.IsEnabled &&
            SoundOption == other.SoundOption &&
            EnableToastNotifications == other.EnableToastNotifications &&
            MaxToastNotifications == other.MaxToastNotifications &&
            MaxEventCount==other.MaxEventCount;
        }

        /// <summary>
        /// File.Create truncates any existing file, so each save replaces the whole file.
        /// </summary>
        public void Save(string path)
        {
            var json = JsonConvert.SerializeObject(this, Formatting.Indented);
            using var sw = new StreamWriter(File.Create(path));
            sw.Write(json);
        }
    }
}
