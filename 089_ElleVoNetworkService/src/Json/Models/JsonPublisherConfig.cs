/*
 * Holds the JSON publisher's settings and round-trips them through an indented JSON file. Json.NET
 * fills a new instance through the parameterless constructor and the property setters. As a
 * result, values read from the file are clamped like any others, and values missing from it keep
 * their defaults. The copy constructor and Equals let view models edit a detached copy and detect
 * whether it differs from the live one.
 */
namespace ElleVo.NetworkService.Json.Models
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Caliburn.Micro;

    using ElleVo.Common.Helpers;
    using ElleVo.Framework;
    using ElleVo.Framework.Results;

    using Newtonsoft.Json;

    internal class JsonPublisherConfig : IEquatable<JsonPublisherConfig>
    {
        private TimeSpan publishInterval;
        private TimeSpan maxAge;

        /// <summary>
        /// Returns null when the file is missing and when reading or parsing fails. A failure is
        /// also shown in an error message box, so callers only need a null check.
        /// </summary>
        public static JsonPublisherConfig CreateFromFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                using (var sr = new StreamReader(path))
                {
                    return JsonConvert.DeserializeObject<JsonPublisherConfig>(sr.ReadToEnd());
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxButton.OK);
            }

            return null;
        }

        /// <summary>
        /// Overwrites the whole file; I/O exceptions reach the caller.
        /// </summary>
        public void SaveToFile(string path)
        {
            var str = JsonConvert.SerializeObject(this, Formatting.Indented);
            using (var sw = new StreamWriter(path))
            {
                sw.Write(str);
            }
        }

        /// <summary>
        /// Performs the same save, but a failure becomes a message-box result instead of an
        /// exception.
        /// </summary>
        public IResult SaveToFileAsIResult(string path)
        {
            try
            {
                this.SaveToFile(path);
                return SimpleResult.Succeeded();
            }
            catch (Exception e)
            {
                return Show.MessageBox(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Defaults are disabled, empty endpoint settings, a 15 s publish interval, a 30 min
        /// maximum age and no vessel reports.
        /// </summary>
        public JsonPublisherConfig()
        {
            this.Enabled = false;
            this.Url = string.Empty;
            this.Group = string.Empty;
            this.ApiKey = string.Empty;
            this.MaxAge = TimeSpan.FromMinutes(30);
            this.PublishInterval = TimeSpan.FromSeconds(15);
            this.VesselReports = new List<VesselReportConfig>();
        }

        public JsonPublisherConfig(JsonPublisherConfig other)
        {
            this.Enabled = other.Enabled;
            this.Url = other.Url;
            this.Group = other.Group;
            this.ApiKey = other.ApiKey;
            this.PublishInterval = other.PublishInterval;
            this.MaxAge = other.MaxAge;
            // Each vessel report config is copied as well, so editing the copy's entries leaves
            // the original's entries untouched.
            this.VesselReports = new List<VesselReportConfig>(other.VesselReports.Select(i => new VesselReportConfig(i)));
        }

        public bool Enabled { get; set; }

        public string Url { get; set; }

        public string Group { get; set; }

        public string ApiKey { get; set; }

        public TimeSpan PublishInterval
        {
            get => this.publishInterval;
            set
            {
                // Kept between 1 s and 1 h, so 0.5 s becomes 1 s and 2 h becomes 1 h.
                this.publishInterval = MathHelpers.Clamp(value, TimeSpan.FromSeconds(1), TimeSpan.FromHours(1));
            }
        }

        public TimeSpan MaxAge
        {
            get => this.maxAge;
            set
            {
                // At least 30 s with no practical upper limit, so 10 s becomes 30 s.
                this.maxAge = MathHelpers.Clamp(value, TimeSpan.FromSeconds(30), TimeSpan.MaxValue);
            }
        }

        public List<VesselReportConfig> VesselReports { get; set; }

        public bool Equals(JsonPublisherConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // VesselReports are compared in order through VesselReportConfig.Equals, so the same
            // entries in another order count as a change.
            return this.Enabled == other.Enabled &&
                   this.Url == other.Url &&
                   this.Group == other.Group &&
                   this.ApiKey == other.ApiKey &&
                   this.publishInterval.Equals(other.publishInterval) &&
                   this.MaxAge.Equals(other.MaxAge) &&
                   this.VesselReports.SequenceEqual(other.VesselReports);
        }
    }
}
