/*
 * Checks that a split LEXT1 line becomes a sentence whose properties hold each reading in its
 * unit, that parsing ignores the thread culture, and that a short line or a blank number is
 * handled. The line is split on ',' and '*' and handed to the sentence's constructor, as the
 * decode strategy would do.
 */
using System;
using System.Data;
using ElleVo.IO.Rov.Lanbedex.Lext1.Models;
using Xunit;

namespace ElleVo.IO.Rov.Tests
{
    // The decode strategy binds its body observers through the real-time observation service,
    // which does not load under Mono; the sentence it builds from the split line is tested here.
    public class Lext1Tests
    {
        // Header and the 42 readings in field order.
        private const string Line =
            "$LEXT1,7,45.5,120,3.5,1.0,-0.5,2000,40,2100,41,50,51,4.5,12.5,13,30,500,1.2,1.3,300,310,1750,0.4,0.5," +
            "3.6,1.5,720,25,-10,180,5,6,100,90,2.0,100,110,150,160,1.8,1.9,1";

        /// <summary>
        /// Where an expected value does not appear in the line as written (1500, 0.25), the
        /// sentence has converted the raw field into the unit read back. The 9 is the number of
        /// decimal places compared.
        /// </summary>
        [Fact]
        public void Lext1LineGivesReadingsInTheirUnits()
        {
            var sentence = new Lext1DataSentence(TimeSpan.FromSeconds(1), Line.Split(',', '*'));

            Assert.Equal(7, sentence.DiveNumber);
            Assert.Equal(120, sentence.VehicleDepth.Metres, 9);
            Assert.Equal(2000, sentence.FTCMHydraulicPressure.PoundsPerSquareInch, 9);
            Assert.Equal(1.0, sentence.GroundSpeed.MetresPerSecond, 9);
            Assert.Equal(1500, sentence.GroundDistance.Metres, 9);
            Assert.Equal(0.25, sentence.BurialDepthFromTSS.Metres, 9);
            Assert.Equal(100, sentence.PenetrometerKPa1.KiloPascals, 9);
            Assert.Equal(1, sentence.SurfaceContollerComms);
        }

        [Fact]
        public void CommaCultureStillReadsPointDecimals()
        {
            // Building the sentence inside Culture.Comma means the parse runs under de-DE, where
            // "45.5" would be read with a comma decimal separator unless the parser fixes its own
            // culture.
            var sentence = Culture.Comma(() => new Lext1DataSentence(TimeSpan.Zero, Line.Split(',', '*')));

            Assert.Equal(45.5, sentence.VehicleHeading.DecimalDegrees, 9);
            Assert.Equal(3.5, sentence.VehicleAltitude.Metres, 9);
            Assert.Equal(12.5, sentence.PortMotorCurrent, 9);
        }

        [Fact]
        public void ShortLineThrowsAndBlankNumbersGiveMinusOne()
        {
            // This line splits into only five items, far short of the header plus 42 readings, and
            // the constructor refuses it with DataException.
            Assert.Throws<DataException>(() => new Lext1DataSentence(TimeSpan.Zero, "$LEXT1,7,45.5,120,3.5".Split(',')));

            // Blanking only the dive number keeps every comma, so the blank gives -1 while the
            // next field, the heading, still lands in its place.
            var sentence = new Lext1DataSentence(TimeSpan.Zero, Line.Replace("$LEXT1,7,", "$LEXT1,,").Split(','));
            Assert.Equal(-1, sentence.DiveNumber);
            Assert.Equal(45.5, sentence.VehicleHeading.DecimalDegrees, 9);
        }
    }
}
