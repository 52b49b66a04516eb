/*
 * Parses the two header words of an RTCM 2 telegram and wraps the raw bytes. Create turns the byte
 * array into one BitArray and reads both headers from its first 60 bits. It then builds a type 3
 * message or a plain telegram holding the headers and the raw bytes. Each 30-bit word holds 24
 * data bits followed by 6 parity bits, which the word base class copies aside.
 */
using System.Collections;

namespace ElleVo.NavViewCore.RTCM.RTCM2
{
    public abstract class RTCM2Word
    {
        /// <summary>
        /// Copies bits 24..29 of the word starting at offset; if the array has no more than 30 +
        /// offset bits, Parity stays six false bits.
        /// </summary>
        protected RTCM2Word(BitArray bits, int offset) {
            Parity = new BitArray(6);
            int j = 0;
            if (bits.Count > 30 + offset) {
                for (int i = 24 + offset; i < 30 + offset; i++) {
                    Parity[j] = bits[i];
                    j++;
                }
            }
        }

        public BitArray Parity { get; set; }
    }

    public class RTCM2Header1 : RTCM2Word
    {
        /// <summary>
        /// First word of the RTCM 2 Telegram 
        /// </summary>
        /// <param name="bits">The first 30 bits</param>
        public RTCM2Header1(BitArray bits) : base(bits, 0) {
            // The 6-bit type field (bits 8..13) can reach at most 63, so a value of 0 is taken as
            // type 64.
            MessageType = Bits.GetIntFromBitArrayMSB(bits, 8, 6);
            if (MessageType == 0) {
                MessageType = 64;
            }
            // The station ID is the 10 bits just before the first word's parity.
            StationID = Bits.GetIntFromBitArrayMSB(bits, 14, 10);
        }

        public int MessageType { get; private set; }
        public int StationID { get; private set; }
    }

    public class RTCM2Header2 : RTCM2Word
    {
        /// <summary>
        /// The second word of the RTCM 2 Telegram 
        /// </summary>
        /// <param name="bits">The first 60 bits</param>
        public RTCM2Header2(BitArray bits) : base(bits, 30) {
            int offset = 30;
            // The 13-bit modified Z-count counts 0.6 s steps, e.g. 1000 gives 600 s.
            var count = Bits.GetIntFromBitArrayMSB(bits, offset, 13);
            offset += 13;
            ModifiedZCountSeconds = count*0.6;
            SequenceNumber = Bits.GetIntFromBitArrayMSB(bits, offset, 3);
            offset += 3;
            NumberOfDataWords = Bits.GetIntFromBitArrayMSB(bits, offset, 5);
            offset += 5;
            // The 3-bit health value (0..7) is cast straight to StationHealth.
            Health = (StationHealth) Bits.GetIntFromBitArrayMSB(bits, offset, 3);
        }

        public double ModifiedZCountSeconds { get; private set; }
        public int SequenceNumber { get; private set; }
        public int NumberOfDataWords { get; private set; }
        public StationHealth Health { get; private set; }
    }

    public class RTCM2Telegram
    {
        /// <summary>
        /// Both headers read from the same bit array: Header1 from word 1, Header2 from bits 30
        /// onward.
        /// </summary>
        public static RTCM2Telegram Create(byte[] bytes) {
            BitArray bits = new BitArray(bytes);
            var header1 = new RTCM2Header1(bits);
            var header2 = new RTCM2Header2(bits);
            if (header1.MessageType == 3) {
                return new RTCM2MessageType3(header1, header2, bits, bytes);
            }
            return new RTCM2Telegram(header1, header2, bytes);
        }

        public RTCM2Telegram(RTCM2Header1 header, RTCM2Header2 header2, byte[] rawTelegram) {
            Header1 = header;
            Header2 = header2;
            RawTelegram = rawTelegram;
        }

        public RTCM2Header1 Header1 { get; }
        public RTCM2Header2 Header2 { get; }

        public byte[] RawTelegram { get; }
    }
}
