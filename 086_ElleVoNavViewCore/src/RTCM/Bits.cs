/*
 * Helpers that read fixed-width bit fields out of a BitArray for the RTCM decoders.
 */
using System;
using System.Collections;

namespace ElleVo.NavViewCore.RTCM
{
    public static class Bits
    {
        /// <summary>
        /// The bit at offset carries the highest weight: bits 1,0,1 with count 3 give 4 + 0 + 1 =
        /// 5.
        /// </summary>
        public static int GetIntFromBitArrayMSB(BitArray bitArray, int offset, int count) {
            int value = 0;
            int power = 0;
            for (int i = 0; i < count; i++) {
                power = count - 1 - i;
                if (bitArray[i + offset]) {
                    value += Convert.ToInt32(Math.Pow(2, power));
                }
            }
            return value;
        }

        public static BitArray Get24LSB(BitArray bitArray, int offset, int count) {
            BitArray reversed = new BitArray(24);

            for (int i = 0; i < 24; i++) {
                // Output bit 0 is the last bit of the range, so the range is read back to front.
                reversed[i] = bitArray[offset + count - 1 - i];
            }
            return reversed;
        }
    }
}
