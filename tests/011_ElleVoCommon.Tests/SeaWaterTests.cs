using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class SeaWaterTests
    {
        [Fact]
        public void PressureGivesDepthAsUnescoTechPaper44()
        {
            // UNESCO Technical Paper 44 check value: 10000 dbar at 30 degrees latitude is 9712.653 m.
            var depth = SeaWaterCalcs.SeaWaterCalcs.PressureToDepth(Pressure.FromDecibars(10000), Latitude.FromDegrees(30), default(Density));
            Assert.Equal(9712.653, depth.Metres, 3);
        }

        [Fact]
        public void DepthGivesBackItsPressure()
        {
            var lat = Latitude.FromDegrees(30);
            var pressure = SeaWaterCalcs.SeaWaterCalcs.ReverseUnesco(lat, new Length(9712.653, LengthUnit.Metre), GravityEquation.UNESCO83, null);
            Assert.Equal(10000, pressure.Decibars, 1);
        }

        [Theory]
        // PSS-78: conductivity ratio 1 at 15 degrees C and zero pressure is salinity 35.
        [InlineData(1.0, 15, 0, 35.0)]
        // UNESCO Technical Paper 44 check value: ratio 1.888091 at 40 degrees C and 10000 dbar is salinity 40.
        [InlineData(1.888091, 40, 10000, 40.0)]
        public void ConductivityRatioGivesPracticalSalinity(double ratio, double celsius, double decibars, double expected)
        {
            var salinity = SeaWaterCalcs.SeaWaterCalcs.CalcSalinity(new Temperature(celsius, TemperatureUnit.DEGC), new Conductivity(ratio * 4.2914, ConductivityUnit.SM), Pressure.FromDecibars(decibars));
            Assert.Equal(expected, salinity, 3);
        }

        [Fact]
        public void StandardSeaWaterBulkModulusAndVolumeFollowUnesco1983()
        {
            // K(35,0,p) = 21582.27 + 3.359406 p + 5.03217e-5 p² bar; 1000 dbar is 100 bar.
            var pressure = Pressure.FromDecibars(1000);
            Assert.Equal(21918.714, SeaWaterCalcs.SeaWaterCalcs.K35_0_p(pressure), 3);
            // V(35,0,p) is the specific volume of standard seawater, 1/ρ(35,0,p).
            var density = SeaWaterCalcs.SeaWaterCalcs.CalcDensity(35, new Temperature(0, TemperatureUnit.DEGC), pressure);
            Assert.Equal(1 / density.KilogramsPerCubicMetre, SeaWaterCalcs.SeaWaterCalcs.V35_0_p(pressure), 10);
        }
    }
}
