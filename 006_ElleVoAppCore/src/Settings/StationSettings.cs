using System;
using System.IO;
using System.Xml.Serialization;

namespace ElleVo.NavView.Settings
{
    /// <summary>
    /// The settings of the current station, kept in the station's Config\Station.xml. One
    /// instance serves the program; LoadConfig replaces its values from a station's file.
    /// </summary>
    public class StationSettings
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(StationSettings));

        public static StationSettings Instance { get; } = new StationSettings();

        /// <summary>
        /// For listeners that keep Station.xml in step with the program's own settings.
        /// </summary>
        public static event EventHandler SettingsUpdated;

        /// <summary>
        /// Whether this station is the active (online) station of the project.
        /// </summary>
        public bool IsActiveOnline { get; set; }

        /// <summary>
        /// Reads the station's file; a missing file leaves the defaults (not active).
        /// </summary>
        public void LoadConfig(string path)
        {
            var loaded = new StationSettings();
            if (File.Exists(path))
            {
                using (var stream = File.OpenRead(path))
                {
                    loaded = (StationSettings)Serializer.Deserialize(stream);
                }
            }

            IsActiveOnline = loaded.IsActiveOnline;
        }

        public void SaveConfig(string path)
        {
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            using (var stream = File.Create(path))
            {
                Serializer.Serialize(stream, this);
            }
        }
    }
}
