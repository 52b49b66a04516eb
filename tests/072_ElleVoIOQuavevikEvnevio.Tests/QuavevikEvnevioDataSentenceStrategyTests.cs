using System;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.QuavevikEvnevio.Tests
{
    public class QuavevikEvnevioDataSentenceStrategyTests
    {
        private static DataSentence Decode(string line, out bool accepted)
        {
            var strategy = new QuavevikEvnevioDataSentenceStrategy(new UniqueCategory("Test"));
            DataSentence sentence = null;
            strategy.DataSource.NewDataSentence += (s, e) => sentence = e.DataSentence;
            accepted = strategy.Decode(TimeSpan.FromSeconds(3), Encoding.ASCII.GetBytes(line));
            strategy.Dispose();
            return sentence;
        }

        [Fact]
        public void DataReplyGivesPressureDepthConductivityTemperatureAndSoundVelocity()
        {
            // "%D", 10 hex header characters (count 0050, slot 02, source 35, reply mode 1, format 0),
            // then the fixed-column payload: pressure 0000105310 (/1e5 psi) at 6, conductivity
            // 55184 (/1000 S/m) at 48, temperature -02668 (/100 degC) at 53, sound velocity 15295
            // (/10 m/s) at 64, altitude at 69, validity 027 at 80 (27 = 0b011011: depth/pressure,
            // conductivity, temperature and sound velocity valid, altimeter and salinity not), and
            // depth 00000012345 (/1000 m) at 83.
            var payload = "000000" + "0000105310" + new string('0', 32) + "55184" + "-02668" + "00000"
                          + "15295" + "00000001500" + "027" + "00000012345";
            var sentence = Decode("%D" + "0050023510" + payload + "\r", out bool accepted);

            Assert.True(accepted);
            var obs = sentence.ToObservations();
            Assert.Equal(1.0531, obs.OfType<PressureObservation>().Single().Pressure.PoundsPerSquareInch, 9);
            Assert.Equal(-12.345, obs.OfType<ElevationObservation>().Single().Elevation.Metres, 9);
            Assert.Equal(55.184, obs.OfType<ConductivityObservation>().Single().Conductivity.SiemensPerMetre, 9);
            Assert.Equal(-26.68, obs.OfType<TemperatureObservation>().Single().Temperature.Celcius, 9);
            Assert.Equal(1529.5, obs.OfType<SpeedObservation>().Single().Speed.MetresPerSecond, 9);
            Assert.Empty(obs.OfType<DistanceObservation>());
        }

        [Fact]
        public void OtherRepliesAreNotCounted()
        {
            var sentence = Decode("%A0006023510OK\r", out bool accepted);

            Assert.False(accepted);
            Assert.Null(sentence);
        }
    }
}
