using System;

namespace ElleVo.IO.Usbl
{
    public class BinaryConverters
    {
        /// <summary>
        /// The buffer must hold at least index + 2 bytes, otherwise Array.Copy throws.
        /// </summary>
        public static Int16 ByteToInt16( byte[] buffer, int index )
        {
            // Create a new byte array containing the data.
            // The array contains two 1-byte elements. 
            byte[] data_bytes = new byte[ 2 ];

            // Copy the int16 element into its own byte array.
            Array.Copy( buffer, index, data_bytes, 0, 2 );

            // BitConverter uses the machine's byte order, which is little-endian on the usual
            // Windows hosts, so bytes 0x34 0x12 give 0x1234.
            return BitConverter.ToInt16( data_bytes, 0 );

        }

        public static UInt16 ByteToUInt16( byte[] buffer, int index )
        {
            // Create a new byte array containing the data.
            // The array contains two 1-byte elements. 
            byte[] data_bytes = new byte[ 2 ];

            // Copy the uint16 element into its own byte array.
            Array.Copy( buffer, index, data_bytes, 0, 2 );

            return BitConverter.ToUInt16( data_bytes, 0 );

        }

        /// <summary>
        /// The buffer must hold at least index + 4 bytes; the four bytes are read as an IEEE 754
        /// single in host byte order.
        /// </summary>
        public static Single ByteToSingle( byte[] buffer, int index )
        {
            // Create a new byte array containing the data.
            // The array contains four 1-byte elements. 
            byte[] data_bytes = new byte[ 4 ];

            // Copy the single element into its own byte array.
            Array.Copy( buffer, index, data_bytes, 0, 4 );

            return BitConverter.ToSingle( data_bytes, 0 );
        }

    }
}
