using System;
using System.IO;
using ElleVo.Common.Las.Core;

namespace ElleVo.Common.Las.Format12
{
    /// <summary>
    /// One LAS point in real-world coordinates, written out as a LAS point data record.
    /// </summary>
    public class PointRecord
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public ushort Intensity { get; set; }
        public double GpsTime { get; set; }

        /// <summary>
        /// Writes the point as point data record format 1 (28 bytes): X, Y, Z scaled and offset by
        /// the header, intensity, return/flag byte, classification, scan angle rank, user data,
        /// point source id, then GPS time. The fields this record does not hold are written as 0.
        /// </summary>
        public void ToLasFormat1(BinaryWriter writer, LasHeader header)
        {
            writer.Write(ToRecordValue(X, header.XOffset, header.XScaleFactor));
            writer.Write(ToRecordValue(Y, header.YOffset, header.YScaleFactor));
            writer.Write(ToRecordValue(Z, header.ZOffset, header.ZScaleFactor));
            writer.Write(Intensity);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((sbyte)0);
            writer.Write((byte)0);
            writer.Write((ushort)0);
            writer.Write(GpsTime);
        }

        private static int ToRecordValue(double value, double offset, double scale)
        {
            return (int)Math.Round((value - offset) / scale);
        }
    }
}
