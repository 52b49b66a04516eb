using System;
using System.Xml.Linq;
using ElleVo.Calculations.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.Calculations.Tests
{
    // Models that load under Mono: observation sources and targets (the calculations themselves,
    // and the depth-from-pressure settings that read one of their constants, carry a WPF Color and
    // do not load).
    public class ModelsTests
    {
        private class Strategy : IObservationStrategy<ElevationObservation>
        {
            public string Name => "Depth";
            public XElement ToXElement(XName name) => new XElement(name);
            public SaveableViewModelBase ViewModel => null;
            public Action<ElevationObservation> Updated { get; set; }
            public void Load() { }
            public void OnLoaded() { }
            public void Unload() { }
            public void OnUnloaded() { }
        }

        // Accepts readings of 0 m and deeper, rejects the rest, as a correction would.
        private class DepthSource : ObservationSource<ElevationObservation>
        {
            public DepthSource(IObservationStrategy<ElevationObservation> strategy) : base(Guid.NewGuid(), strategy) { }

            public override CorrectedObservation<ElevationObservation> ProcessNewObservation(ElevationObservation item) =>
                item.Elevation.Metres <= 0 ? new CorrectedObservation<ElevationObservation>(item, item, this) : null;

            public override void SetBaseObservation(ElevationObservation value) { }
        }

        [Fact]
        public void ObservationSourceKeepsItsLastReadingWhenOneIsRejected()
        {
            var strategy = new Strategy();
            var source = new DepthSource(strategy);
            var accepted = new ElevationObservation(TimeSpan.FromSeconds(10), Length.FromMetres(-12), Length.FromMetres(0.1));

            strategy.Updated(accepted);
            strategy.Updated(new ElevationObservation(TimeSpan.FromSeconds(11), Length.FromMetres(5), Length.FromMetres(0.1)));

            // The stale check reads CurrentObservation, so it must still hold the accepted reading.
            Assert.NotNull(source.CurrentObservation);
            Assert.Same(accepted, source.CurrentObservation.Observed);
        }

        [Fact]
        public void TargetsMadeWithoutAConfigCanBeSavedAndPublish()
        {
            // A relative target made from its id alone has a zero lever arm.
            var relative = new RelativeStaticTarget(Guid.NewGuid());
            Assert.Equal(2.0, relative.CalculateRelative(new Engineering3D(Length.FromMetres(5), Length.FromMetres(2), Length.FromMetres(1))).Y.Metres, 6);
            Assert.NotNull(relative.ToXElement("Target").Element("LeverArm"));

            // A remote target loaded from its saved element publishes like a new one.
            var remote = new RemoteTarget(new RemoteTarget(Guid.NewGuid()).ToXElement("RemoteTarget"));
            remote.Publish(new ElevationObservation(TimeSpan.FromSeconds(1), Length.FromMetres(-30), Length.FromMetres(0.5)));
            remote.UpdateGuidancePoint(new Geographic2D(55.0, 4.0), Length.FromMetres(-30));
            Assert.Equal(-30.0, remote.GuidancePoint.Elevation.Metres, 6);
        }
    }
}
