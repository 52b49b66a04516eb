using System.Linq;
using System.Windows;
using ElleVo.Common.Cad.SpatialIndex;
using Xunit;

namespace ElleVo.Maps.Tests
{
    /// <summary>
    /// Map graphics are found by position through a spatial index of SpatialMapGraphic wrappers
    /// (the entity layers themselves are WPF canvases, which do not load under Mono).
    /// </summary>
    public class EntityIndexTests
    {
        private static readonly MapGraphic Vessel = new MapGraphic
        {
            Name = "vessel",
            Location = new Point(10, 10),
            // The graphic spans to its reference point, e.g. a tow line to (20, 30).
            ReferenceLocation = new Point(20, 30),
        };

        private static readonly MapGraphic Buoy = new MapGraphic { Name = "buoy", Location = new Point(100, 100) };

        private static Envelope Around(double x, double y, double halfSize = 1) =>
            new Envelope(x - halfSize, y - halfSize, x + halfSize, y + halfSize);

        [Fact]
        public void Graphic_IsAdded_FoundByHitTest_AndRemoved()
        {
            var vessel = new SpatialMapGraphic(Vessel);
            var buoy = new SpatialMapGraphic(Buoy);
            var index = new RBush<SpatialMapGraphic>();
            index.Insert(vessel);
            index.Insert(buoy);

            // A hit midway along the span, away from both of the vessel's points, finds it: the
            // envelope covers Location and ReferenceLocation.
            var hits = index.Search(Around(15, 25));
            Assert.Same(Vessel, Assert.Single(hits).MapGraphic);

            // The buoy has no reference point: it is found at its location only.
            Assert.Same(Buoy, Assert.Single(index.Search(Around(100.5, 99.5))).MapGraphic);
            Assert.Empty(index.Search(Around(60, 60)));

            index.Delete(vessel);
            Assert.Empty(index.Search(Around(15, 25)));
            Assert.Single(index.Search());
        }

        [Fact]
        public void ReferenceLocation_WestAndSouthOfLocation_StillSpansBoth()
        {
            var graphic = new SpatialMapGraphic(new MapGraphic { Location = new Point(5, 8), ReferenceLocation = new Point(-3, 2) });

            var envelope = graphic.Envelope;
            Assert.Equal(new Envelope(-3, 2, 5, 8), envelope);
        }

        [Fact]
        public void SameMapGraphicObject_RemovesDuplicateHitsOfOneGraphic()
        {
            var hits = new[] { new SpatialMapGraphic(Vessel), new SpatialMapGraphic(Buoy), new SpatialMapGraphic(Vessel) };

            var distinct = hits.Distinct(new SameMapGraphicObject()).Select(i => i.MapGraphic.Name).ToList();

            Assert.Equal(new[] { "vessel", "buoy" }, distinct);
        }
    }
}
