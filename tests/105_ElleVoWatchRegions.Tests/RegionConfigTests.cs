using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.WatchRegions.Models;
using Newtonsoft.Json;
using Xunit;

namespace ElleVo.WatchRegions.Tests
{
    public class RegionConfigTests
    {
        [Fact]
        public void ARegionSurvivesTheJsonThatItsWatchGroupMessageCarries()
        {
            // WatchGroupAsset and ExclusionSettingsAsset send a group's config, regions included,
            // as JsonConvert text in a "JSON" element. The group configs themselves do not load
            // under Mono (their region graphics hold WPF colours), so the region is sent alone.
            var region = new RegionConfig(Guid.NewGuid())
            {
                Name = "Drill centre",
                IsEnabled = false,
                EpsgCrsId = 32631,
                Geometry = "POLYGON ((0 0, 100 0, 100 100, 0 0))",
                BufferDistance = Length.FromMetres(25),
                GeometrySource = GeometrySource.Static,
            };

            var back = JsonConvert.DeserializeObject<RegionConfig>(JsonConvert.SerializeObject(region));

            Assert.True(region.Equals(back));
            Assert.Equal(25.0, back.BufferDistance.Metres, 9);
        }

        [Fact]
        public void ANewStaticRegionTakesTheLastRegionsBufferAndTheNextName()
        {
            var last = new RegionConfig(Guid.NewGuid()) { Name = "Zone 1", IsEnabled = false, BufferDistance = Length.FromMetres(25) };

            var next = RegionConfig.CreateNext(new[] { last }, GeometrySource.Static, null, null);

            Assert.Equal("Zone 2", next.Name);
            Assert.Equal(25.0, next.BufferDistance.Metres, 9);
            Assert.False(next.IsEnabled);
            Assert.Equal("POINT EMPTY", next.Geometry);
            Assert.Equal(-1, next.EpsgCrsId);
            Assert.NotEqual(last.Id, next.Id);
        }

        [Theory]
        // A new watch group made from picked points needs a line at least; the polygon's own
        // three-point rule (Extensions.CreatePolygon, where NetTopologySuite rejects a shorter
        // ring) sits behind Geodesy.Instance's working CRS and cannot run here.
        [InlineData(0, false)]
        [InlineData(1, false)]
        [InlineData(2, true)]
        public void ANewWatchGroupFromPointsNeedsAtLeastTwoPoints(int count, bool accepted)
        {
            var create = new CreateNewWatchGroup(null, null, null);
            var points = Enumerable.Range(0, count).Select(i => new Projected2D(i * 10.0, 0.0)).ToList();

            Assert.Equal(accepted, create.CanProcess(points));
            Assert.False(create.CanProcess((IList<Projected2D>)null));
        }
    }
}
