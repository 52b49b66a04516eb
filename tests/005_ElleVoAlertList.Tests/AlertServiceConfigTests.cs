/*
 * Checks AlertServiceConfig file persistence. Save followed by CreateFromFile must give an equal
 * config. A JSON file holding one setting must keep the defaults for the rest, and a missing file
 * gives null instead of throwing. Each test uses its own temporary file and deletes it in finally.
 */
using System.IO;
using Xunit;

namespace ElleVo.AlertList.Tests
{
    public class AlertServiceConfigTests
    {
        [Fact]
        public void SettingsSurviveSaveAndLoad()
        {
            // GetTempFileName creates an empty file, which Save then overwrites.
            var path = Path.GetTempFileName();
            try
            {
                // Every value except IsEnabled differs from the defaults listed in the next test,
                // so a setting that is not written and read back would revert to its default and
                // fail Equals.
                var config = new AlertServiceConfig
                {
                    IsEnabled = true,
                    SoundOption = AlertSound.Hand,
                    MaxEventCount = 25,
                    EnableToastNotifications = false,
                    MaxToastNotifications = 2
                };
                config.Save(path);

                var loaded = AlertServiceConfig.CreateFromFile(path);

                Assert.True(config.Equals(loaded));
                Assert.Equal(AlertSound.Hand, loaded.SoundOption);
                Assert.Equal(25, loaded.MaxEventCount);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingSettingsKeepTheirDefaults()
        {
            var path = Path.GetTempFileName();
            try
            {
                // Only IsEnabled is given, and every other setting must fall back to its default.
                File.WriteAllText(path, "{ \"IsEnabled\": true }");

                var loaded = AlertServiceConfig.CreateFromFile(path);

                Assert.True(loaded.IsEnabled);
                Assert.Equal(100, loaded.MaxEventCount);
                Assert.Equal(AlertSound.Alarm, loaded.SoundOption);
                Assert.True(loaded.EnableToastNotifications);
                Assert.Equal(5, loaded.MaxToastNotifications);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void NoFileGivesNoConfig()
        {
            // The file named here is never created.
            Assert.Null(AlertServiceConfig.CreateFromFile(Path.Combine(Path.GetTempPath(), "no-such-alert-config.json")));
        }
    }
}
