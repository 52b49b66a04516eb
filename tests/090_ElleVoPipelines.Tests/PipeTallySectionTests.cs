using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Pipelines.Models;
using ElleVo.Pipelines.ViewModels;
using Xunit;

namespace ElleVo.Pipelines.Tests
{
    /// <summary>
    /// PipeTally and Pipeline hold 2D/3D graphics (System.Windows.Media.Color, PresentationCore),
    /// which Mono cannot load, so neither can be built here; nor can a route's segments, whose CRS
    /// (Geodesy) names Matrix3D. The tally's sections, their editor and the map-pick pipeline
    /// acceptor load without them.
    /// </summary>
    public class PipeTallySectionTests
    {
        private static Length M(double metres) => Length.FromMetres(metres);

        [Fact]
        public void EditingASectionFlagsItsLengthAgainstTheExpectedJointAndSavesOnlyWhatChanged()
        {
            var section = new PipeTallySection(null) { Name = "J-12", StalkWeldId = "4-12", OriginalLengthOfSection = M(12.2) };
            var editor = new PipeTallySectionViewModel(section, M(12), M(0.5));
            Assert.False(editor.HasChanges());
            Assert.False(editor.DifferentFromExpectedLength);

            // 12.2 m less a 0.7 m cut lays 11.5 m: on the lower bound of 12 m +/- 0.5 m, not flagged.
            editor.CutLength = M(0.7);
            Assert.Equal(11.5, editor.TotalLength.Metres, 9);
            Assert.False(editor.DifferentFromExpectedLength);
            // 0.1 m more and the joint is short.
            editor.CutLength = M(0.8);
            Assert.True(editor.DifferentFromExpectedLength);
            // Too long is flagged as well.
            editor.CutLength = Length.Empty;
            editor.OriginalLengthOfSection = M(12.6);
            Assert.True(editor.DifferentFromExpectedLength);

            // Nothing reaches the section until it is saved.
            Assert.True(editor.HasChanges());
            Assert.Equal(12.2, section.OriginalLengthOfSection.Metres, 9);
            editor.SaveChanges();
            Assert.Equal(12.6, section.OriginalLengthOfSection.Metres, 9);
            Assert.Equal(12.6, section.TotalLength.Metres, 9);
            Assert.Equal("4-12", section.StalkWeldId);
            Assert.False(editor.HasChanges());

            // A revert takes the editor back to the section.
            editor.Name = "other";
            editor.RevertChanges();
            Assert.Equal("J-12", editor.Name);
            Assert.False(editor.HasChanges());
        }

        [Fact]
        public void AnAnchorIsClearedOnlyThroughUnset()
        {
            var anchor = new Geographic2D(58.25, 5.5);
            var section = new PipeTallySection(null) { EndWeldAnchoredLocation = anchor };
            var editor = new PipeTallySectionViewModel(section, M(12), M(0.5));
            Assert.True(editor.IsAnchored);

            // An invalid station is ignored, so it cannot clear the anchor.
            editor.ObservedStation = Length.Invalid;
            Assert.True(editor.IsAnchored);

            Assert.True(editor.UnsetCommand.CanExecute(null));
            editor.UnsetCommand.Execute(null);
            Assert.False(editor.IsAnchored);
            Assert.False(editor.UnsetCommand.CanExecute(null));
            // Without an anchor there is no observed station.
            Assert.True(editor.ObservedStation.IsInvalid);

            editor.SaveChanges();
            Assert.Null(section.EndWeldAnchoredLocation);
        }

        [Fact]
        public void ASectionRecordKeepsItsJointWeldAndAnchor()
        {
            var section = new PipeTallySection(null)
            {
                SequenceNumber = 7,
                Name = "J-7",
                Description = "field joint",
                StalkWeldId = "2-7",
                OriginalLengthOfSection = Length.FromFeet(40),
                CutLength = M(0.25),
                Depth = M(112.5),
                EndWeldAnchoredLocation = new Geographic2D(58.25, 5.5),
            };

            var read = new PipeTallySection(null);
            read.FromXElement(section.ToXElement("Section"));

            Assert.Equal(7, read.SequenceNumber);
            Assert.Equal("J-7", read.Name);
            Assert.Equal("field joint", read.Description);
            Assert.Equal("2-7", read.StalkWeldId);
            Assert.Equal(40, read.OriginalLengthOfSection.Feet, 9);
            Assert.Equal(12.192 - 0.25, read.TotalLength.Metres, 9);
            Assert.Equal(112.5, read.Depth.Metres, 9);
            Assert.Equal(58.25, read.EndWeldAnchoredLocation.Lat.DecimalDegrees, 9);
            Assert.Equal(5.5, read.EndWeldAnchoredLocation.Lon.DecimalDegrees, 9);
            // Stations are worked out by the tally, never stored.
            Assert.True(read.StationOnLine.IsInvalid);

            // An unanchored section with no depth reads back the same way.
            var plain = new PipeTallySection(null);
            plain.FromXElement(new PipeTallySection(null) { StalkWeldId = "End of pipe" }.ToXElement("Section"));
            Assert.Null(plain.EndWeldAnchoredLocation);
            Assert.True(plain.Depth.IsInvalid);
            Assert.Equal("End of pipe", plain.StalkWeldId);
        }

        [Fact]
        public void APipelineIsMadeFromTwoOrMorePickedPointsByAUser()
        {
            var acceptor = new CreateNewPipeline(null);
            var two = new List<Projected2D> { new Projected2D(0, 0, LengthUnit.Metre), new Projected2D(300, 0, LengthUnit.Metre) };
            var level = Security.Level;
            try
            {
                Security.Level = Security.AccessLevel.User;
                Assert.False(acceptor.CanProcess((IList<Projected2D>)null));
                Assert.False(acceptor.CanProcess(new List<Projected2D>()));
                Assert.False(acceptor.CanProcess(two.GetRange(0, 1)));
                Assert.True(acceptor.CanProcess(two));
                // A single point is never taken.
                Assert.False(acceptor.CanProcess(two[0]));

                Security.Level = Security.AccessLevel.Viewer;
                Assert.False(acceptor.CanProcess(two));
            }
            finally
            {
                Security.Level = level;
            }
        }
    }
}
