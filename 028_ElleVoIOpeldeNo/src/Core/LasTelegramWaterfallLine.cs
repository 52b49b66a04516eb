using System;
using ElleVo.Common.Las.Core;
using ElleVo.Common.Time;

namespace ElleVo.IO._peldeNo.Core
{
    /// <summary>
    /// One scan line of the waterfall: the intensity and user data of every point record of a
    /// LAS telegram, in the order received.
    /// </summary>
    public class LasTelegramWaterfallLine : ILasWaterfallLine
    {
        // Intensity (16 bit) and user data (8 bit) sit at the same offsets in every point data
        // record format 0 to 10.
        private const int IntensityOffset = 12;
        private const int UserDataOffset = 17;

        private LasTelegramWaterfallLine(double gpsTime, byte[] intensity8Bit, byte[] userData8Bit)
        {
            GpsTime = gpsTime;
            UtcTime = double.IsNaN(gpsTime) ? DateTime.MinValue : ElleVo.Common.Time.GpsTime.GpsToUtc(gpsTime);
            Intensity8Bit = intensity8Bit;
            UserData8Bit = userData8Bit;
        }

        public int NumberOfPoints => Intensity8Bit.Length;
        public DateTime UtcTime { get; }
        public double GpsTime { get; }
        public byte[] Intensity8Bit { get; }
        public byte[] UserData8Bit { get; }

        /// <summary>
        /// Null when the telegram holds no complete point record. The 16-bit intensity (normalised
        /// to the full 16-bit range in LAS) is reduced to its high byte.
        /// </summary>
        public static LasTelegramWaterfallLine Create(LasTelegram telegram)
        {
            if (telegram == null)
            {
                return null;
            }

            var header = telegram.Header;
            var data = telegram.RawTelegram;
            int recordLength = header.PointDataRecordLength;
            if (recordLength <= UserDataOffset || header.OffsetToPointData >= data.Length)
            {
                return null;
            }

            long available = (data.Length - header.OffsetToPointData) / recordLength;
            var count = (int)Math.Min((ulong)available, header.NumberOfPointRecords);
            if (count <= 0)
            {
                return null;
            }

            var intensity = new byte[count];
            var userData = new byte[count];
            for (int i = 0; i < count; i++)
            {
                var record = (int)header.OffsetToPointData + i * recordLength;
                intensity[i] = (byte)(BitConverter.ToUInt16(data, record + IntensityOffset) >> 8);
                userData[i] = data[record + UserDataOffset];
            }

            return new LasTelegramWaterfallLine(telegram.GetInitialGpsTime(), intensity, userData);
        }
    }
}
