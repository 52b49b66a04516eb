/*
 * Writes VisualGroup objects with ToXElement and reads them back with FromXElement, both with and
 * without a name.
 */
using Xunit;

namespace ElleVo.Waypoints.Tests
{
    public class VisualGroupTests
    {
        [Fact]
        public void ToXElement_ReadsBackWithFromXElement()
        {
            var group = new VisualGroup { Name = "Manifolds", Visual2DFilename = "m.png", Visual3DFilename = "m.obj" };

            var read = new VisualGroup();
            read.FromXElement(group.ToXElement("Group"));

            // All three properties must come back from the element as they were set.
            Assert.Equal("Manifolds", read.Name);
            Assert.Equal("m.png", read.Visual2DFilename);
            Assert.Equal("m.obj", read.Visual3DFilename);
        }

        [Fact]
        public void ToXElement_WithoutName_WritesVisuals()
        {
            // With no name set, the visual file names must still be written, and the name reads
            // back as null.
            var group = new VisualGroup { Visual3DFilename = "m.obj" };

            var read = new VisualGroup();
            read.FromXElement(group.ToXElement("Group"));

            Assert.Null(read.Name);
            Assert.Equal("m.obj", read.Visual3DFilename);
        }
    }
}
