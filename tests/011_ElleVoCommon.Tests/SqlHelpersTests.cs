/*
 * Checks that the plain and EF Core connection-string builders agree on the attached database file
 * for a dotted name. For "Nav.2020" both must attach Nav.2020.mdf in the storage folder.
 */
using System.Data.SqlClient;
using System.IO;
using ElleVo.Common.Sql;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class SqlHelpersTests
    {
        [Fact]
        public void EfCoreAttachesTheSameFileAsTheOtherConnectionStringForADottedName()
        {
            const string server = @"(localdb)\MSSQLLocalDB";
            var folder = Path.GetTempPath();

            // Each string is parsed back with SqlConnectionStringBuilder so AttachDBFilename is
            // compared as a value, whatever the key order or spelling in the text.
            var plain = new SqlConnectionStringBuilder(SqlHelpers.GetConnectionString(server, "Nav.2020", true, storageDirectory: folder));
            var efCore = new SqlConnectionStringBuilder(SqlHelpers.GetEfCoreConnectionString(server, "Nav.2020", true, null, null, false, folder));

            Assert.Equal(Path.Combine(folder, "Nav.2020.mdf"), plain.AttachDBFilename);
            Assert.Equal(plain.AttachDBFilename, efCore.AttachDBFilename);
        }
    }
}
