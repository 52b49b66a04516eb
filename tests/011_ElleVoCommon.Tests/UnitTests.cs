/*
 * Covers the unit value types: conversion factors, parsing text with a unit or falling back to a
 * default, and culture-aware formatting. It also covers XML round trips, combining perpendicular
 * components, and units that need more than a scale factor. The static
 * Length.DistanceUnitOfMeasureCode is restored in finally, since ToDistance reads it for every
 * caller.
 */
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
            // 1000 ft is 304.8 m at 0.3048 m per foot, and 1852 m is one nautical mile, so one
            // knot is 1852/3600 m/s.
            Assert.Equal(304.8, new Length(1000, LengthUnit.Foot).Metres, 9);
            Assert.Equal(1.0, new Length(1852, LengthUnit.Metre).NauticalMiles, 12);
            Assert.Equal(1852.0 / 3600.0, Speed.FromKnots(1).MetresPerSecond, 12);
            // 1 dbar is 10 kPa, so 10 dbar is 100 kPa.
            Assert.Equal(100.0, Pressure.FromDecibars(10).KiloPascals, 9);
        }

        [Fact]
        public void TextWithAUnitIsParsedAndFormattedInTheUsersDistanceUnit()
        {
            // Under en-US the comma is a group separator, so "1,234.5 ft" reads as 1234.5 and the
            // unit stays foot.
            var length = new Length("1,234.5 ft", EnUs);
            Assert.Equal(LengthUnit.Foot, length.Units);
            Assert.Equal(1234.5, length.Value);
            Assert.Equal("1,234.50 ft", length.ToString("#,##0.00 u", EnUs));

            var previous = Length.DistanceUnitOfMeasureCode;
            try
            {
                Length.DistanceUnitOfMeasureCode = LengthUnit.Metre;
                // ToDistance converts to the static distance unit: 1234.5 ft × 0.3048 = 376.2756
                // m, shown as 376.28 m.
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
            // A unit with no number is an error, unlike blank text, which gives zero.
            Assert.Throws<ArgumentException>(() => new Length("abc m", EnUs));
        }

        [Fact]
        public void InvalidValuesFormatAsNotAvailable()
        {
            // Length.Invalid prints "N/A" in place of digits and unit.
            Assert.Equal("N/A", Length.Invalid.ToString("0.00 u", EnUs));
        }

        [Fact]
        public void UnitsPersistToXmlAndBack()
        {
            var depth = new Length(12.34, LengthUnit.UsSurveyFoot);
            // Parsing the written text again reads from fresh XML, and the length keeps its own
            // unit, US survey foot.
            var read = new Length(XElement.Parse(depth.ToXElement("Depth").ToString()));
            Assert.Equal(depth.Units, read.Units);
            Assert.Equal(depth.Value, read.Value);

            var speed = Speed.FromKnots(4.5);
            var readSpeed = new Speed(XElement.Parse(speed.ToXElement("Speed").ToString()));
            // Speed is compared in metres per second, so only the converted value has to survive.
            Assert.Equal(speed.MetresPerSecond, readSpeed.MetresPerSecond, 12);
        }

        [Fact]
        public void UnreadableXmlGivesNoValue()
        {
            // An empty element casts to a null Length?, while a bad Value attribute makes the
            // constructor return the fallback's value and unit.
            Assert.Null((Length?)new XElement("Depth"));
            var fallback = new Length(5, LengthUnit.Foot);
            var read = new Length(new XElement("Depth", new XAttribute("Value", "x")), fallback);
            Assert.Equal(fallback.Value, read.Value);
            Assert.Equal(fallback.Units, read.Units);
        }

        [Fact]
        public void ComponentsInOtherUnitsAreConvertedBeforeSquaring()
        {
            // 100 cm becomes 1 m before squaring, giving √(1 + 1) = √2 m; likewise 400 cm/s² is 4
            // m/s², which with 3 m/s² gives 5.
            Assert.Equal(Math.Sqrt(2), Length.HorizontalDistance(Length.FromMetres(1), Length.FromCentimetres(100)).Metres, 9);
            var north = new LinearAcceleration(400, LinearAccelerationUnit.CM_PER_S2);
            Assert.Equal(5, new LinearAcceleration(new LinearAcceleration(3, LinearAccelerationUnit.M_PER_S2), north).Value, 9);
        }

        [Fact]
        public void GeneralFormatUsesTheCulturesSeparators()
        {
            var de = CultureInfo.GetCultureInfo("de-DE");
            // Length's lower-case "g" shows three decimals, while "G" on Mass, Temperature and
            // Torque shows two.
            Assert.StartsWith("1.234,500 ", Length.FromMetres(1234.5).ToString("g", de));
            Assert.StartsWith("1.234,50 ", new Mass(1234.5, MassUnit.Kilogram).ToString("G", de));
            Assert.StartsWith("1.234,50 ", new Temperature(1234.5, TemperatureUnit.DEGC).ToString("G", de));
            Assert.StartsWith("1.234,50 ", new Torque(1234.5, TorqueUnit.Nm).ToString("G", de));
        }

        [Fact]
        public void GaugeAndThousandUnitsConvertWithTheirWholeDefinition()
        {
            // 0 psig is one standard atmosphere, 101325 Pa, as the gauge unit adds an offset as
            // well as a factor; 10.1325 dbar is 101325 Pa absolute, which is 0 in Pa gauge.
            Assert.Equal(101325, new Pressure(0, PressureUnit.psig).ToUnitType(PressureUnit.PA).Value, 6);
            Assert.Equal(0, Pressure.FromDecibars(10.1325).ToUnitType(PressureUnits.GetUnit(PressureUnit.PaGauge)).Value, 6);
            // 1 kft·lbf is 1000 × 1.355818 N·m.
            Assert.Equal(1355.818, new Torque(1, TorqueUnit.kftlbf).NewtonMetres, 6);
        }

        [Fact]
        public void MegapascalIsNotReadAsMillipascal()
        {
            // The capital M in "MPa" gives MegaPa rather than millipascal, both for the unit text
            // alone and inside a value.
            Assert.Equal(PressureUnit.MegaPa, PressureUnits.ParsePressureUnit("MPa"));
            Assert.Equal(PressureUnit.MegaPa, new Pressure("2 MPa", EnUs).Units);
        }

        [Fact]
        public void MicrosecondTimeSpansRoundTrip()
        {
            var unit = TimeSpanUnits.Units[(int)TimeSpanUnit.Microseconds];
            // 25 ticks of 100 ns are 2.5 µs, and 2.5 µs converts back to 25 ticks.
            Assert.Equal(2.5, UnitConverter.GetUnitConverter<TimeSpan>(unit)(TimeSpan.FromTicks(25)));
            Assert.Equal(25, unit.GetValueConverter<TimeSpan>()(2.5).Ticks);
        }

        [Fact]
        public void FormattedStationParsesBack()
        {
            // Format followed by Parse keeps 12345.68 m to six decimals.
            Assert.Equal(12345.68, Station.Parse(Station.Format(Length.FromMetres(12345.68))).Metres, 6);
        }
    }
}
