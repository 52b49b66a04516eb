/*
 * Decodes an RTCM 2 type 3 telegram into X, Y and Z coordinates in metres. Each coordinate is a
 * signed 32-bit value whose four bytes cross a word boundary. The data bits are read in order, and
 * every 24 data bits are followed by 6 parity bits that must be skipped. RTCM2Telegram.Create
 * builds this type from the same bits once both headers have been parsed.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.RTCM.RTCM2
{
    public class RTCM2MessageType3 : RTCM2Telegram
    {
        public RTCM2MessageType3(RTCM2Header1 header, RTCM2Header2 header2, System.Collections.BitArray bits, byte[] rawTelegram) : base(header, header2, rawTelegram) {
            // Data starts after the two 30-bit header words.
            int offset = 60;
            byte x1 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            byte x2 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            byte x3 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            // Moves past the byte just read plus the 6 parity bits, onto the first data bit of the
            // next word.
            offset += 14;//start of new word
            byte x4 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            // x1 was read first and is the most significant byte; the reversed array makes it the
            // high byte for BitConverter on a little-endian machine. The signed result counts
            // hundredths of a metre, e.g. 123456 gives 1234.56 m.
            this.XCoordinate = Length.FromMetres(BitConverter.ToInt32(new[] { x4, x3, x2, x1 }, 0) * 0.01);

            byte y1 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            byte y2 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 14;//start of new word
            byte y3 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            byte y4 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            this.YCoordinate = Length.FromMetres(BitConverter.ToInt32(new[] { y4, y3, y2, y1 }, 0) * 0.01);

            byte z1 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 14;//start of new word
            byte z2 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            byte z3 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            byte z4 = (byte)Bits.GetIntFromBitArrayMSB(bits, offset, 8);
            offset += 8;
            this.ZCoordinate = Length.FromMetres(BitConverter.ToInt32(new[] { z4, z3, z2, z1 }, 0) * 0.01);

        }

        public Length XCoordinate { get; set; }
        public Length YCoordinate { get; set; }
        public Length ZCoordinate { get; set; }
    }
}
