/*
 * Decodes the leading fields of a GPS velocity observation status record and stores its rejection
 * bitmap in the public rejectionFlags field. The record is read from index 0 of the buffer that is
 * passed to DecodeMessage.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class GpsVelocityObservationStatus : DataSentence
    {
        /// <summary>
        ///     Rejection Flags
        /// </summary>
        [Flags]
        public enum RejectionFlags : ushort
        {
            /// <summary>
            ///     No Rejection
            /// </summary>
            None,

            qaFlag = 32,

            res = 4096,
            ttag = 8192,
            sig = 16384,
            dis = 32768
        }

        public RejectionFlags rejectionFlags;

        public GpsVelocityObservationStatus()
        {
        }

        public void DecodeMessage(byte[] buffer, TimeSpan sysTime)
        {
            SystemTime = sysTime;
            try
            {
                // The 48-bit tag is copied into a zeroed 8-byte array, which keeps the top two
                // bytes at zero so BitConverter can read it as a 64-bit integer in host byte
                // order.
                var bufferTicks = new byte[8];
                Array.Copy(buffer, 0, bufferTicks, 0, 6); //0x04 - 48 bit ixmebex time tag
                var ixmebexTimeTag = BitConverter.ToInt64(bufferTicks, 0);
                // TimeSpan ticks are 100 ns, so multiplying by ten treats the tag as microseconds:
                // a tag of 1500000 becomes 15000000 ticks, which is 1.5 s.
                var sonTime = TimeSpan.FromTicks(ixmebexTimeTag * 10);

                var rejectionFlagBitmap = BitConverter.ToUInt16(buffer, 6); //0x0A - 16 bit rejection flag bitmap
                rejectionFlags = (RejectionFlags) rejectionFlagBitmap;

                var mahalanobisDistance = BitConverter.ToSingle(buffer, 8); //Ox0C - 32 bit float mahalanobis distance
            }
            catch (Exception)
            {
            }
        }
    }
}
