using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.LaybackConnection.Models;
using ElleVo.NavViewCore.Routes;
using Xunit;

namespace ElleVo.LaybackConnection.Tests
{
    public class LaybackTests
    {
        // The touchdown lies the layback behind the reference, against its heading turned by the
        // offset: heading east puts it west of the reference; an offset of 90 degrees turns it.
        [Theory]
        [InlineData(90.0, 0.0, 900.0, 2000.0)]
        [InlineData(0.0, 0.0, 1000.0, 1900.0)]
        [InlineData(0.0, 90.0, 900.0, 2000.0)]
        public void TouchdownIsTheLaybackBehindTheReference(double heading, double offset, double east, double north)
        {
            var touchdown = LaybackTracker.GetTouchdown(new Projected2D(1000.0, 2000.0), Angle.FromDegrees(heading), Angle.FromDegrees(offset), Length.FromMetres(100.0));

            Assert.Equal(east, touchdown.Easting.Metres, 6);
            Assert.Equal(north, touchdown.Northing.Metres, 6);
        }

        // A lay table holds each layback from its station and ramps up to a larger one over the
        // distance of the rise, so 150 m to 200 m at station 1000 ramps from station 950.
        [Theory]
        [InlineData(500.0, 150.0)]
        [InlineData(975.0, 175.0)]
        [InlineData(2000.0, 200.0)]
        public void TableLaybackRampsUpToALargerValue(double station, double expected)
        {
            var model = LaybackValueModelFactory.Create(Table((0.0, 150.0), (1000.0, 200.0)));

            Assert.Equal(LaybackValueModelType.Table, model.Type);
            Assert.Equal(expected, model.GetLayback(Length.FromMetres(station)).Metres, 6);
        }

        // The configuration is written with the connection and read back the same, value model
        // included; an unknown value model keeps the one already held.
        [Fact]
        public void ConfigRoundTripsAndKeepsItsModelWhenTheStoredOneIsUnknown()
        {
            var config = new LocalLaybackConfig
            {
                ReferenceGuidanceSourceId = Guid.NewGuid(),
                LaybackRouteId = Guid.NewGuid(),
                LaybackHeadingOffset = Angle.FromDegrees(5.0),
                CorridorWidth = Length.FromMetres(40.0),
                MonitorTouchdown = true,
                LaybackValueModel = LaybackValueModelFactory.Create(Table((0.0, 120.0), (500.0, 180.0)))
            };
            var element = new XElement("Layback");
            config.AddToXElement(element);

            var back = new LocalLaybackConfig();
            back.FromXElement(element);
            Assert.True(config.Equals(back));

            element.Element("LaybackValueModel").SetAttributeValue("Type", "Unknown");
            var kept = new LocalLaybackConfig();
            kept.FromXElement(element);
            Assert.Equal(LaybackValueModelType.Fixed, kept.LaybackValueModel.Type);
        }

        private static XElement Table(params (double station, double layback)[] rows)
        {
            var laybacks = new XElement("StationLaybacks");
            foreach (var row in rows)
            {
                laybacks.Add(new StationLayback { Station = Length.FromMetres(row.station), Layback = Length.FromMetres(row.layback) }.ToXElement("StationLayback"));
            }

            return new XElement("LaybackValueModel", new XAttribute("Type", "Table"), laybacks);
        }
    }
}
