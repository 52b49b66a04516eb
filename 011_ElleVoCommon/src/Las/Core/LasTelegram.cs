using System;

namespace ElleVo.Common.Las.Core
{
    /// <summary>
    /// A LAS file sent as one message: the public header block followed by the point records,
    /// kept as received in <see cref="RawTelegram"/>.
    /// </summary>
    public class LasTelegram
    {
        private LasTelegram(byte[] rawTelegram, LasHeader header)
        {
            RawTelegram = rawTelegram;
            Header = header;
        }

        /// <summary>
        /// The bytes as received, e.g. to save as a .las file.
        /// </summary>
        public byte[] RawTelegram { get; }

        public LasHeader Header { get; }

        /// <summary>
        /// Reads the header of a telegram. Throws if the data is not a LAS header.
        /// </summary>
        public static LasTelegram Create(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            return new LasTelegram(data, LasHeader.Deserialize(data));
        }

        /// <summary>
        /// The GPS time of the first point record, or NaN when there are no points, the point
        /// format holds no GPS time (formats 0 and 2) or the data ends early.
        /// </summary>
        public double GetInitialGpsTime()
        {
            if (Header.NumberOfPointRecords == 0)
            {
                return double.NaN;
            }

            int gpsTimeOffset;
            switch (Header.PointDataRecordFormat)
            {
                case 1:
                case 3:
                case 4:
                case 5:
                    gpsTimeOffset = 20;
                    break;
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    gpsTimeOffset = 22;
                    break;
                default:
                    return double.NaN;
            }

            var position = Header.OffsetToPointData + gpsTimeOffset;
            if (position + sizeof(double) > RawTelegram.Length)
            {
                return double.NaN;
            }

            return BitConverter.ToDouble(RawTelegram, (int)position);
        }
    }
}
