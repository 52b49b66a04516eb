/*
 * Tests ProViewer 4 image conversion. Image packs 16-bit intensities into the byte layout that
 * RThetaData and XYData read. An R-theta image becomes a scan holding one strongest-return range
 * per beam, and an XY image becomes a LAS telegram holding only the pixels whose intensity is
 * above a threshold.
 */
using System;
using ElleVo.Common.Las.Core;
using ElleVo.Common.Units;
using ElleVo.IO.TeledyneProViewer.ProViewerX;
using Xunit;

namespace ElleVo.IO.TeledyneProViewer.Tests
{
    public class ProViewer4ImageTests
    {
        // Little-endian 16-bit intensities, row by row.
        private static byte[] Image(params ushort[] intensities)
        {
            var data = new byte[intensities.Length * 2];
            for (int k = 0; k < intensities.Length; k++)
            {
                // The low byte comes first. For example, 900 = 0x0384 is stored as 0x84 then 0x03.
                data[2 * k] = (byte)intensities[k];
                data[2 * k + 1] = (byte)(intensities[k] >> 8);
            }
            return data;
        }

        [Fact]
        public void RThetaImageGivesStrongestReturnRangePerBeam()
        {
            // Two beams, three range rows from 3 m (row 0) down in 1 m steps.
            var data = Image(10, 900,
                             700, 20,
                             30, 40);
            var rTheta = new ProViewer4.RThetaData(data, 0, data.Length, 2, 3, 0, 3, 1, -10, 10, 20);

            // The range values are expressed in millimetres.
            var scan = rTheta.ToScanDataObservation(TimeSpan.Zero, 100);

            Assert.Equal(LengthUnit.Millimetre, scan.ValueUnits);
            Assert.Equal(-10.0, scan.StartAngle.DecimalDegrees, 9);
            Assert.Equal(20.0, scan.Step.DecimalDegrees, 9);
            // Beam 0 reads 10, 700 and 30, so its strongest return is row 1 at 2 m, which is 2000
            // mm. Beam 1 reads 900, 20 and 40, so its strongest return is row 0 at 3 m, which is
            // 3000 mm.
            Assert.Equal(new ushort[] { 2000, 3000 }, scan.Values);
        }

        [Fact]
        public void XyImageGivesLasPointsAboveThreshold()
        {
            var header = new LasHeader(LasVersion.Las13)
            {
                PointDataRecordFormat = 1,
                PointDataRecordLength = 28,
                XScaleFactor = 0.000001,
                YScaleFactor = 0.000001,
                ZScaleFactor = 0.000001
            };
            var data = Image(100, 0,
                             0, 300);
            var xy = new ProViewer4.XYData(data, 0, data.Length, 2, 2, 0, 10, 0.5);

            // With a threshold of 50, only the pixels of 100 and 300 become points, and the two
            // zeros are dropped.
            var las = xy.ToLasTelegramObservation(TimeSpan.Zero, header, 50).LasTelegram;

            Assert.Equal(2UL, las.Header.NumberOfPointRecords);
            Assert.Equal(-0.5, las.Header.MinX, 9);
            Assert.Equal(0.0, las.Header.MaxX, 9);
            Assert.Equal(9.5, las.Header.MinY, 9);
            Assert.Equal(10.0, las.Header.MaxY, 9);
            var first = (int)las.Header.OffsetToPointData;
            // With a scale factor of 0.000001, the raw X of -500000 is -0.5 m and the raw Y of
            // 10000000 is 10 m.
            Assert.Equal(-500000, BitConverter.ToInt32(las.RawTelegram, first));
            Assert.Equal(10000000, BitConverter.ToInt32(las.RawTelegram, first + 4));
            // In point format 1, the intensity follows the three 4-byte coordinates at byte 12.
            // The second record starts one record length, 28 bytes, later.
            Assert.Equal(100, BitConverter.ToUInt16(las.RawTelegram, first + 12));
            Assert.Equal(300, BitConverter.ToUInt16(las.RawTelegram, first + 28 + 12));
        }
    }
}
