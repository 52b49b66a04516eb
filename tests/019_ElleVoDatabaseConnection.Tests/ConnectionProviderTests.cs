/*
 * Checks how the connection provider builds SQL Server connection strings and local file paths
 * from server properties, a custom-location flag and a folder. With the flag set, the catalog's
 * .mdf file under the folder goes into the string as AttachDBFilename. Without the flag the string
 * names no file, but the local file name is still worked out from the folder, or from the user
 * profile when the folder is null. The server-level string never carries a file.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using ElleVo.Common.Sql;
using ElleVo.DatabaseConnection.Models;
using Xunit;

namespace ElleVo.DatabaseConnection.Tests
{
    public class ConnectionProviderTests
    {
        /// <summary>
        /// The tests only read strings built from this folder; none of them opens a connection.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "h23-db-files");

        private static SqlServerConnectionProperties LocalDb() => new SqlServerConnectionProperties
        {
            ServerName = @"(localdb)\MSSQLLocalDB",
            Authentication = SqlServerAuthentication.Windows
        };

        [Fact]
        public void CustomLocationPutsTheDatabaseFileInTheConnectionString()
        {
            var provider = new ConnectionProvider(LocalDb(), true, Folder);

            var builder = new SqlConnectionStringBuilder(provider.GetConnectionString("Nav"));

            Assert.Equal(@"(localdb)\MSSQLLocalDB", builder.DataSource);
            Assert.Equal("Nav", builder.InitialCatalog);
            Assert.True(builder.IntegratedSecurity);
            // The catalog name with .mdf added, so "Nav" gives Nav.mdf in the folder, and
            // GetLocalFileName returns that same path.
            Assert.Equal(Folder + Path.DirectorySeparatorChar + "Nav.mdf", builder.AttachDBFilename);
            Assert.Equal(builder.AttachDBFilename, provider.GetLocalFileName("Nav"));
        }

        [Fact]
        public void WithoutCustomLocationTheFileStaysOutOfTheStringButIsStillLookedForInTheFolder()
        {
            var provider = new ConnectionProvider(LocalDb(), false, Folder);

            Assert.Equal(string.Empty, new SqlConnectionStringBuilder(provider.GetConnectionString("Nav")).AttachDBFilename);
            Assert.Equal(Path.Combine(Folder, "Nav.mdf"), provider.GetLocalFileName("Nav"));
        }

        [Fact]
        public void ServerLevelStringNeverNamesTheFile()
        {
            var provider = new ConnectionProvider(LocalDb(), true, Folder);

            var builder = new SqlConnectionStringBuilder(provider.GetConnectionStringNoLocation("master"));

            Assert.Equal("master", builder.InitialCatalog);
            Assert.Equal(string.Empty, builder.AttachDBFilename);
        }

        [Fact]
        public void NoFolderLooksForTheFileInTheUserProfile()
        {
            // A null folder makes GetLocalFileName fall back to the user profile folder.
            var provider = new ConnectionProvider(LocalDb(), false, null);

            var profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Assert.Equal(Path.Combine(profile, "Nav.mdf"), provider.GetLocalFileName("Nav"));
        }
    }
}
