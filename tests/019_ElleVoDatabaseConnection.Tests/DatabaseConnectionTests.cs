/*
 * Checks how a DatabaseConnection reads its settings XML and turns it into connection strings and
 * database file paths. The Settings helper builds the element that FromXElement reads, with a
 * server, Windows authentication and a custom folder, while the two flags vary per test. The
 * static constructor points the shared project folders at a temp root before any test asks where
 * project files go.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common;
using Xunit;

namespace ElleVo.DatabaseConnection.Tests
{
    public class DatabaseConnectionTests
    {
        /// <summary>
        /// Internal so that LoadModeFilterTests can set the same root, whichever class runs first.
        /// </summary>
        internal static readonly string ProjectRoot = Path.Combine(Path.GetTempPath(), "h23-db-project");
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "h23-db-custom");

        static DatabaseConnectionTests()
        {
            // The connection keeps its files under the project's shared data folder by default.
            Config.SetDefaultSharedProjectFolders(ProjectRoot);
        }

        /// <summary>
        /// UseCustomLocation is always true here; FilesInProjectFolder decides whether the custom
        /// Path or the project's Database folder holds the files.
        /// </summary>
        private static XElement Settings(bool enabled, bool filesInProjectFolder) =>
            new XElement("DatabaseConnection",
                new XElement("EnableDatabaseServices", enabled),
                new XElement("SQLServerConnection",
                    new XElement("ServerName", @"(localdb)\MSSQLLocalDB"),
                    new XElement("Authentication", "Windows")),
                new XElement("CustomLocation",
                    new XAttribute("FilesInProjectFolder", filesInProjectFolder),
                    new XAttribute("UseCustomLocation", true),
                    new XAttribute("Path", Folder)));

        [Fact]
        public void SavedSettingsGiveTheProjectConnectionString()
        {
            var connection = new Models.DatabaseConnection();
            connection.FromXElement(Settings(true, false));

            var builder = new SqlConnectionStringBuilder(connection.ProjectConnectionProvider.GetConnectionString("Nav"));

            Assert.True(connection.IsEnabled);
            Assert.Equal(@"(localdb)\MSSQLLocalDB", builder.DataSource);
            Assert.Equal("Nav", builder.InitialCatalog);
            // With files outside the project folder, the database name picks its file in the
            // custom folder: Nav gives Folder/Nav.mdf.
            Assert.Equal(Path.Combine(Folder, "Nav.mdf"), builder.AttachDBFilename);
        }

        [Fact]
        public void ProjectFolderWinsOverTheCustomFolder()
        {
            var connection = new Models.DatabaseConnection();
            connection.FromXElement(Settings(true, true));

            // With the flag set, Nav resolves under the shared data folder as Database/Nav.mdf and
            // the custom Path is ignored; GetFullPath puts the expected path in the absolute form
            // that is compared.
            var expected = Path.Combine(Config.SharedDataProjectFolder, "Database", "Nav.mdf");
            Assert.Equal(Path.GetFullPath(expected), connection.ProjectConnectionProvider.GetLocalFileName("Nav"));
        }

        [Fact]
        public void SettingsSurviveASave()
        {
            var saved = new Models.DatabaseConnection();
            saved.FromXElement(Settings(true, false));

            var loaded = new Models.DatabaseConnection();
            loaded.FromXElement(saved.ToXElement("DatabaseConnection"));

            Assert.True(loaded.IsEnabled);
            Assert.False(loaded.FilesInProjectFolder);
            Assert.Equal(saved.ProjectConnectionProvider.GetConnectionString("Nav"), loaded.ProjectConnectionProvider.GetConnectionString("Nav"));
        }

        [Fact]
        public void SettingsWithoutTheEnableFlagAreRejected()
        {
            var settings = Settings(true, false);
            settings.Element("EnableDatabaseServices").Remove();

            Assert.Throws<ArgumentNullException>(() => new Models.DatabaseConnection().FromXElement(settings));
        }
    }
}
