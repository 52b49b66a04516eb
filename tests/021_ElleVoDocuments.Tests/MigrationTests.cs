using System;
using System.Data.Entity.Migrations.Infrastructure;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using ElleVo.Documents.Migrations;
using Xunit;

namespace ElleVo.Documents.Tests
{
    public class MigrationTests
    {
        // Every migration finds its target model among the assembly's resources, and it reads back
        // as EF6 reads it (gzip, then an XML document).
        [Fact]
        public void EachMigrationHasItsTargetModel()
        {
            foreach (IMigrationMetadata migration in new IMigrationMetadata[] { new Initial(), new Update(), new AddTags() })
            {
                using (var stream = new GZipStream(new MemoryStream(Convert.FromBase64String(migration.Target)), CompressionMode.Decompress))
                {
                    Assert.Equal("Edmx", XDocument.Load(stream).Root.Name.LocalName);
                }
            }
        }
    }
}
