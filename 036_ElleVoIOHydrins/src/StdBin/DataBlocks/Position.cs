/*
 * Decodes a position block: latitude and longitude as doubles, a one-byte altitude reference code,
 * then altitude as a float, from a byte-array slice or an open reader.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class Position
    {
        public Position(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        public Position(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            // Reads follow wire order, 8 + 8 + 1 + 4 bytes, so the block is 21 bytes and altitude
            // starts at byte 17.
            Latitude = br.ReadDouble();
            Longitude = br.ReadDouble();
            AltitudeReference = br.ReadByte();
            Altitude = br.ReadSingle();
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public byte AltitudeReference { get; private set; }

        /// <summary>
        /// Code 0 makes this true and code 1 makes IsAltitudeEllipsoid true; any other code leaves
        /// both false.
        /// </summary>
        public bool IsAltitudeMeanSeaLevel
        {
            get { return AltitudeReference == 0; }
        }

        public bool IsAltitudeEllipsoid
        {
            get { return AltitudeReference == 1; }
        }

        public float Altitude { get; private set; }
    }
}
