/*
 * Checks the text of VBW, HDT and TSS1 sentences as built from their data sentence objects, and
 * reads a VBW back. The NMEA sentences end with '*', a two-digit hex checksum and CR LF.
 */
using System;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Xunit;

namespace ElleVo.IO.NmeaOutput.Tests
{
    /// <summary>
    /// The sentences that NmeaOutput writes, built as its OnPeriodic builds them. The device
    /// itself holds a ResourceDictionary field, so it does not load under Mono.
    /// </summary>
    public class NmeaOutputTests
    {
        /// <summary>
        /// XORs every character of the body, which is the part between '$' and '*', and writes the
        /// result as two uppercase hex digits.
        /// </summary>
        private static string Checksum(string body)
        {
            byte sum = 0;
            foreach (var c in body)
            {
                sum ^= (byte)c;
            }
            return sum.ToString("X2");
        }

        [Fact]
        public void Vbw_WritesTheCompletePairAndFlagsTheOtherInvalid_AndReadsBack()
        {
            // Water speed 2 kn ahead, 0.5 kn to starboard; no ground speed.
            var text = new NmeaVbw(TimeSpan.Zero)
            {
                LongitudinalWaterSpeed = Speed.FromKnots(2),
                TransverseWaterSpeed = Speed.FromKnots(0.5),
                LongitudinalGroundSpeed = Speed.Invalid,
                TransverseGroundSpeed = Speed.Invalid
            }.CodeSentence();

            // The valid water pair is written with two decimals and status A. The invalid ground
            // pair leaves both fields empty with status V.
            Assert.Equal("$GPVBW,2.00,0.50,A,,,V*" + Checksum("GPVBW,2.00,0.50,A,,,V") + "\r\n", text);
            var back = new NmeaVbw(TimeSpan.Zero, text.TrimEnd('\r', '\n').Split(','));
            Assert.Equal(2, back.LongitudinalWaterSpeed.ToKnots().Value, 9);
            Assert.Equal(0.5, back.TransverseWaterSpeed.ToKnots().Value, 9);
            Assert.False(back.GroundSpeedValidity);
            Assert.True(back.LongitudinalGroundSpeed.IsInvalid);
        }

        [Fact]
        public void HdtAndTss1_CarryHeadingAndPitchRoll()
        {
            var hdt = new NmeaHdt(TimeSpan.Zero) { Heading = Angle.FromDegrees(123.4), TalkerId = "II" }.CodeSentence();
            Assert.Equal("$IIHDT,123.40,T*" + Checksum("IIHDT,123.40,T") + "\r\n", hdt);

            var tss1 = new Tss1DataSentence(TimeSpan.Zero) { Pitch = Angle.FromDegrees(-1.5), Roll = Angle.FromDegrees(2.5) }.CodeSentence();
            // Roll and pitch are written with sign in hundredths of a degree, roll first. Roll 2.5
            // gives 0250 and pitch -1.5 gives -0150.
            Assert.Equal(":000000  0000U 0250 -0150\r\n", tss1);
        }
    }
}
