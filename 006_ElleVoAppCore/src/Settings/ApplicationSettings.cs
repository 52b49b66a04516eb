using System;
using System.IO;
using Newtonsoft.Json;

namespace ElleVo.NavView.Settings
{
    /// <summary>
    /// The user's application settings, kept as JSON in the user's application data folder under
    /// the company and application names.
    /// </summary>
    public class ApplicationSettings
    {
        private const string SettingsFileName = "ApplicationSettings.json";

        public ApplicationSettings(string companyName, string applicationName)
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), companyName, applicationName))
        {
        }

        /// <summary>
        /// Keeps the settings file in the given folder.
        /// </summary>
        public ApplicationSettings(string settingsDirectory)
        {
            SettingsFilePath = Path.Combine(settingsDirectory, SettingsFileName);
        }

        [JsonIgnore]
        public string SettingsFilePath { get; }

        public GeneralSettings GeneralSettings { get; } = new GeneralSettings();

        /// <summary>
        /// Reads the saved settings; a missing file leaves the defaults (no project, no station).
        /// </summary>
        public void Load()
        {
            if (!File.Exists(SettingsFilePath))
            {
                return;
            }

            JsonConvert.PopulateObject(File.ReadAllText(SettingsFilePath), this);
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFilePath));
            File.WriteAllText(SettingsFilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
