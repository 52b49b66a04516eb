/*
 * Checks that a JumperDto with only a name and no coordinates set can be written to XML and
 * copied, and that both results have an empty coordinate collection.
 */
using ElleVo.NavViewCore.Structures;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    public class JumperDtoTests
    {
        [Fact]
        public void ANewJumperCanBeSavedAndCopiedBeforeItHasCoordinates()
        {
            var jumper = new JumperDto { Name = "J1" };

            var element = jumper.ToXElement("Jumper");
            var copy = new JumperDto(jumper);

            Assert.Empty(element.Element("Coordinates").Elements());
            Assert.Empty(copy.Coordinates);
        }
    }
}
