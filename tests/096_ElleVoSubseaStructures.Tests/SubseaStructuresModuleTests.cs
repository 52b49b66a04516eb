/*
 * Checks that a SaveJumpers call that fails on a module that was never loaded leaves the existing
 * Jumpers.xml exactly as it was.
 */
using System.IO;
using Xunit;

namespace ElleVo.SubseaStructures.Tests
{
    public class SubseaStructuresModuleTests
    {
        [Fact]
        public void SaveJumpers_ThatFails_KeepsTheSavedFile()
        {
            // A random subfolder under the temp folder keeps the fixed name Jumpers.xml from
            // clashing with other runs.
            var filePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Jumpers.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, "<Jumpers Version=\"1.0\" />");
            try
            {
                // Not loaded, so there is no jumper list and writing the document fails.
                new SubseaStructuresModule().SaveJumpers(filePath);

                // An exact text match shows the file was neither overwritten nor truncated.
                Assert.Equal("<Jumpers Version=\"1.0\" />", File.ReadAllText(filePath));
            }
            finally
            {
                // A recursive delete removes the folder along with the file.
                Directory.Delete(Path.GetDirectoryName(filePath), true);
            }
        }
    }
}
