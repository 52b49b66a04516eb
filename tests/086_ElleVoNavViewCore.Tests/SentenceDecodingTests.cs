/*
 * Checks NMEA and proprietary sentence decoders and encoders: GSA, DBT, an AIS six-bit position,
 * PTNL AVR and PSON NAV times, and PSXN attitude and heave, plus a PSXN view given a different
 * sentence type. Several cases run under the de-DE culture, where the comma is the decimal
 * separator, to show that reading and writing numbers does not follow the machine's culture.
 */
using System;
using System.Linq;
using System.Text;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    /// <summary>
    /// Device sentences as the NMEA input splits them (checksum cut off) and as the outputs write them.
    /// </summary>
    public class SentenceDecodingTests
    {
        [Fact]
        public void GsaReadsAndWritesTheSameSentenceOnADecimalCommaMachine()
        {
            // Empty satellite slots stay as empty fields. The last three values are PDOP 2.5 and
            // two further DOPs.
            const string body = "$GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1";
            var gsa = ObservationDisplayTests.InCulture("de-DE", () => new NmeaGsa(TimeSpan.Zero, body.Split(',')));

            Assert.Equal(2.5, gsa.Pdop, 9);
            Assert.Equal(FixType.ThreeD, gsa.FixType);
            // The written sentence must match the input up to the asterisk that starts the
            // checksum, so the decimals are written with dots even under de-DE.
            Assert.StartsWith(body + "*", ObservationDisplayTests.InCulture("de-DE", () => gsa.CodeSentence()));
        }

        [Fact]
        public void DbtWithOnlyTheMetresFieldGivesThatDepth()
        {
            // The feet and fathoms fields are empty, so the depth can come only from the metres
            // field.
            var dbt = new NmeaDbt(TimeSpan.Zero, "$SDDBT,,f,12.3,M,,F".Split(','));

            Assert.Equal(12.3, dbt.Depth.Metres, 9);
        }

        [Fact]
        public void AisPositionWestAndSouthReadsNegative()
        {
            // 28-bit longitude -1.5 deg and 27-bit latitude -2.25 deg, in 1/10000 minutes, two's complement.
            var bits = Convert.ToString((1L << 28) - 900000, 2).PadLeft(28, '0')
                     + Convert.ToString((1L << 27) - 1350000, 2).PadLeft(27, '0') + "00000";
            // The 60 bits (28 + 27 + 5 padding) become ten characters in AIS armouring: values
            // below 40 add 48, the rest add 56. For example, 0 gives '0' and 40 gives '`'.
            var text = new string(Enumerable.Range(0, bits.Length / 6)
                .Select(i => Convert.ToInt32(bits.Substring(i * 6, 6), 2))
                .Select(v => (char)(v < 40 ? v + 48 : v + 56)).ToArray());

            var point = new SixBit(text).GetAisPoint(55);

            // -1.5 degrees is -1.5 × 600000 = -900000 ten-thousandths of a minute. (1 << 28) -
            // 900000 is its 28-bit two's complement, which must read back as negative.
            Assert.Equal(-1.5, point.LngDeg, 9);
            Assert.Equal(-2.25, point.LatDeg, 9);
        }

        [Fact]
        public void PtnlAvrWritesTenthsOfASecond()
        {
            var time = TimeController.SystemFromUtc(new DateTime(2024, 1, 2, 12, 34, 56, 700, DateTimeKind.Utc));

            // 56.700 seconds is written with one decimal digit, as 123456.7.
            Assert.StartsWith("$PTNL,AVR,123456.7,", new NmeaPtnlAvr(time).CodeSentence());
        }

        [Theory]
        [InlineData("123456.5", 500)]
        [InlineData("123456", 0)]
        public void PsonNavReadsTheFractionOfTheUtcSecond(string utc, int milliseconds)
        {
            // Only the UTC field changes between the cases: "123456.5" must give 500 ms, and no
            // fraction must give 0.
            var fields = ("$A1NAV," + utc + ",5130.5,N,00207.5,E,1.0,0.5,45.0,A,10.0,0.1,1.0,2.0,90.0,0.5,A,0,1.0,2.0,0.1,0.05,A").Split(',');

            Assert.Equal(new TimeSpan(0, 12, 34, 56, milliseconds), new PsonNav(TimeSpan.Zero, fields).UtcTimeOfDay);
        }

        [Fact]
        public void PsxnAttitudeAndHeaveAreReadOnADecimalCommaMachine()
        {
            var psxn = new PsxnDataSentence(TimeSpan.Zero);
            // Each line is passed both as split fields and as its raw ASCII bytes, under de-DE.
            void Decode(string line) => ObservationDisplayTests.InCulture("de-DE", () => { psxn.Decode(line.Split(','), Encoding.ASCII.GetBytes(line)); return 0; });

            // In this type 23 sentence, pitch is the second value after the type and heave the
            // fourth.
            Decode("$PSXN,23,0.5,-1.25,123.5,0.25");
            Assert.Equal(-1.25, psxn.PsxnData.Pitch.DecimalDegrees, 9);
            Assert.Equal(0.25, psxn.PsxnData.Heave.Metres, 9);

            // The same decoder is reused. A type 10 sentence carries heave as its fifth value and
            // must replace the earlier 0.25.
            Decode("$PSXN,10,1,0,0.01,0.02,0.75,1.5,0");
            Assert.Equal(0.75, psxn.PsxnData.Heave.Metres, 9);
        }

        [Fact]
        public void APsxnViewKeepsItsSentenceWhenGivenAnotherType()
        {
            var psxn = new PsxnDataSentence(TimeSpan.Zero);
            var view = psxn.ViewModel;

            // A DBT is not a PSXN sentence, so the view must keep the sentence it was built for.
            view.Update(new NmeaDbt(TimeSpan.Zero, "$SDDBT,,f,12.3,M,,F".Split(',')));

            Assert.Same(psxn, view.DataSentence);
        }
    }
}
