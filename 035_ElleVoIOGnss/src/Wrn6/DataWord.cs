using System;

namespace ElleVo.IO.Gnss.Wrn6
{
    /// <summary>
    /// Represent a single data word of two bytes.
    /// </summary>
    public class DataWord : IEquatable<DataWord>
    {
        /// <summary>
        /// Gets an instance of a start bytes data word.
        /// </summary>
        public static DataWord StartBytes => new DataWord(Helpers.StringToByteArray("FF81"));

        /// <summary>
        /// Creates a new instance of the <see cref="DataWord"/> class.
        /// </summary>
        /// <param name="bytes">The data bytes</param>
        public DataWord(byte[] bytes)
        {
            // The array is kept as given, so later changes by the caller show in this word; fewer
            // than two bytes makes Byte1, Byte2 and Sum throw.
            Bytes = bytes;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DataWord"/> class.
        /// </summary>
        /// <param name="byte1">First data byte, should be upper 8 bits of address/data word.</param>
        /// <param name="byte2">Second data byte, should be lowr 8 bits of address/data word.</param>
        public DataWord(byte byte1, byte byte2)
        {
            Bytes = new byte[] {  byte1, byte2 };
        }

        /// <summary>
        /// Gets the data as a byte array.
        /// </summary> 
        public byte[] Bytes { get; }

        /// <summary>
        /// Returns this word's checksum contribution; needs at least two bytes in Bytes.
        /// </summary>
        public ushort Sum()
        {
            // BitConverter uses the machine's byte order, so on a little-endian machine Byte1 is
            // the low byte: FF 81 gives 0x81FF = 33279. FF FF gives 0xFFFF = 65535.
            return BitConverter.ToUInt16(Bytes, 0);
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="DataWord"/>.
        /// </summary>
        /// <returns>A string that represents the current <see cref="DataWord"/></returns>
        public override string ToString()
        {
            // Always two upper-case hex digits per byte, e.g. "FF 81".
            return string.Format("{0:X2} {1:X2}", Byte1, Byte2);
        }

        /// <summary>
        /// Indicates if this <see cref="DataWord"/> is equal to another.
        /// </summary>
        /// <param name="other">The other <see cref="DataWord"/> to compare against.</param>
        /// <returns>True if the two instances contain equal data, false otherwise.</returns>
        public bool Equals(DataWord other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Only the first two bytes are compared; any further bytes are ignored.
            return Byte1 == other.Byte1
                && Byte2 == other.Byte2;
        }

        /// <summary>
        /// Indicates if this <see cref="DataWord"/> is equal to another object.
        /// </summary>
        /// <param name="obj">The other object to compare against.</param>
        /// <returns>True if the other object is a <see cref="DataWord"/> containing the same data as this one.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Exact type match, so a derived word never equals a base one.
            if (obj.GetType() != GetType())
                return false;

            return Equals((DataWord)obj);
        }

        /// <summary>
        /// Gets the <see cref="DataWord"/> first data byte.
        /// </summary>
        /// <value>The <see cref="DataWord"/> first data byte.</value>
        public byte Byte1 => Bytes[0];

        /// <summary>
        /// Gets the <see cref="DataWord"/> second data byte.
        /// </summary>
        /// <value>The <see cref="DataWord"/> second data byte.</value>
        public byte Byte2 => Bytes[1];
    }
}
