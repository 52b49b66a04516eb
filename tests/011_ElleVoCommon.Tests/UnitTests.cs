using System;
using System.Globalization;
using System.Xml.Linq;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class UnitTests
    {
        private static readonly CultureInfo EnUs = CultureInfo.GetCultureInfo("en-US");

        [Fact]
        public void UnitsConvertBetweenTheirUnits()
        {
            Assert.Equal(304.8, new Length(1000, LengthUnit.Foot).Metres, 9);
            Assert.Equal(1.0, new Length(1852, LengthUnit.Metre).NauticalMiles, 12);
            Assert.Equal(1852.0 / 3600.0, Speed.FromKnots(1).MetresPerSecond, 12);
            Assert.Equal(100.0, Pressure.FromDecibars(10).KiloPascals, 9);
        }

        [Fact]
        public void TextWithAUnitIsParsedAndFormattedInTheUsersDistanceUnit()
        {
            var length = new Length("1,234.5 ft", EnUs);
            Assert.Equal(LengthUnit.Foot, length.Units);
            Assert.Equal(1234.5, length.Value);
            Assert.Equal("1,234.50 ft", length.ToString("#,##0.00 u", EnUs));

            var previous = Length.DistanceUnitOfMeasureCode;
            try
            {
                Length.DistanceUnitOfMeasureCode = LengthUnit.Metre;
                Assert.Equal("376.28 m", length.ToDistance().ToString("0.00 u", EnUs));
            }
            finally
            {
                Length.DistanceUnitOfMeasureCode = previous;
            }
        }

        [Theory]
        [InlineData("12 FATHOMS", 12, LengthUnit.Fathom)]
        [InlineData("3 MI", 3, LengthUnit.Metre)]
        [InlineData("  ", 0, LengthUnit.Metre)]
        public void ParsingFallsBackToTheDefaultUnit(string text, double value, LengthUnit unit)
        {
            var length = new Length(text, EnUs, LengthUnit.Metre);
            Assert.Equal(value, length.Value);
            Assert.Equal(unit, length.Units);
        }

        [Fact]
        public void TextThatIsNoNumberIsRejected()
        {
            Assert.Throws<ArgumentException>(() => new Length("abc m", EnUs));
        }

        [Fact]
        public void InvalidValuesFormatAsNotAvailable()
        {
            Assert.Equal("N/A", Length.Invalid.ToString("0.00 u", EnUs));
        }

        [Fact]
        public void UnitsPersistToXmlAndBack()
        {
            var depth = new Length(12.34, LengthUnit.UsSurveyFoot);
            var read = new Length(XElement.Parse(depth.ToXElement("Depth").ToString()));
            Assert.Equal(depth.Units, read.Units);
            Assert.Equal(depth.Value, read.Value);

            var speed = Speed.FromKnots(4.5);
            var readSpeed = new Speed(XElement.Parse(speed.ToXElement("Speed").ToString()));
            Assert.Equal(speed.MetresPerSecond, readSpeed.MetresPerSecond, 12);
        }

        [Fact]
        public void UnreadableXmlGivesNoValue()
        {
            Assert.Null((Length?)new XElement("Depth"));
            var fallback = new Length(5, LengthUnit.Foot);
            var read = new Length(new XElement("Depth", new XAttribute("Value", "x")), fallback);
            Assert.Equal(fallback.Value, read.Value);
            Assert.Equal(fallback.Units, read.Units);
        }
    }
}
