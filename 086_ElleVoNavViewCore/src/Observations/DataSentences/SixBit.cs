/*
 * Reads bit fields from an AIS six-bit text payload, where each character carries six bits.
 * Get6Bit pulls any number of bits, high bits first. It keeps unused low bits of the current
 * character in Remainder and RemainderBits, and uses CurrentChar as the index of the next
 * character. Every typed reader goes through Get6Bit, so successive calls consume the payload in
 * order. Init rewinds to the start, and Append lengthens the payload without moving the read
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class SixBit
    {
        /// <summary>
        /// Indexed by a remaining bit count to keep only that many low bits of Remainder.
        /// </summary>
        private static byte[] pow2_mask = { 0x00, 0x01, 0x03, 0x07, 0x0F, 0x1F, 0x3F };

        public SixBit(string data)
        {
            Remainder = 0;
            RemainderBits = 0;
            // CurrentChar is left at '\0', so reading starts at index zero.
            Bits = data.ToCharArray();
        }

        public void Init()
        {
            Remainder = 0;
            RemainderBits = 0;
            // Resetting CurrentChar to zero restarts reading from the first character.
            CurrentChar = '\0';
        }

        public void Append(string data)
        {
            Bits = Bits.Concat(data.ToCharArray()).ToArray();
        }

        #region Members

        public char[] Bits { get; set; }

        public char CurrentChar { get; set; }

        public int Remainder { get; set; }

        public int RemainderBits { get; set; }

        /// <summary>
        /// Counts every character, including ones already read, plus the given state's pending
        /// bits.
        /// </summary>
        public int Length(SixBit state)
        {
            return state.RemainderBits + Bits.Length * 6;
        }

        #endregion

        #region Core functions
        //
        // Taken from GPSD library (http://catb.org/gpsd) to aviod native dependancies
        //

        public static int BinFrom6Bit(char ascii)
        {
            // '0' to 'W' map to 0 to 39 and '`' to 'w' map to 40 to 63; for example, 'W' gives 39
            // and '`' gives 40. Any other character gives -1.
            if ((ascii < '0') || (ascii > 'w') || ((ascii > 'W') && (ascii < '`'))) return -1;
            else if (ascii < '`') return ((ascii - 0x30) & 0x3F);
            else return ((ascii - 0x38) & 0x3F);
        }

        /// <summary>
        /// Inverse mapping: 0 to 39 give '0' to 'W', 40 to 63 give '`' to 'w', and anything above
        /// 63 ('?') gives -1.
        /// </summary>
        public static int Binto6Bit(char value)
        {
            if (value > '?')
                return -1;
            if (value < (char) 0x28)
                return value + 0x30;
            else
                return value + 0x38;
        }

        public long Get6Bit(short numbits)
        {
            // state aliases this, so every update below changes this reader's position.
            var state = this;
            long bits = 0;
            int bitstogo = numbits;
            while (bitstogo > 0)
            {
                if (state.RemainderBits > 0)
                {
                    if (state.RemainderBits <= bitstogo)
                    {
                        bits = (bits << 6) + state.Remainder;
                        bitstogo -= state.RemainderBits;
                        state.Remainder = 0;
                        state.RemainderBits = 0;
                    }
                    else
                    {
                        // Takes only the top bitstogo bits and keeps the rest. For example,
                        // Remainder 45 (101101) with 2 bits wanted gives 45 >> 4 = 2, leaving 4
                        // bits, 45 & 0x0F = 13.
                        bits <<= bitstogo;
                        bits += state.Remainder >> (state.RemainderBits - bitstogo);
                        state.RemainderBits -= bitstogo;
                        state.Remainder &= pow2_mask[state.RemainderBits];
                        return bits;
                    }
                }

                // Loads the next character's six bits and advances the index.
                if (state.CurrentChar < state.Bits.Length)
                {
                    state.Remainder = BinFrom6Bit(state.Bits[ state.CurrentChar]);
                    state.RemainderBits = 6;
                    state.CurrentChar++;
                }
                else
                {
                    // When the payload runs out, returns whatever has been gathered; a short read
                    // is not signalled.
                    return bits;
                }
            }
            return bits;
        }

        public double GetDouble(short numBits, double divisor = 1)
        {
            // The signed value is scaled down; for example, -5 with divisor 10 gives -0.5.
            return GetSInt(numBits)/(double) divisor;
        }

        public bool GetBool() => Get6Bit(1) == 1;

        public int GetSInt(short numBits)
        {
            long bits = Get6Bit(numBits);
            // Two's complement: when the top bit is set the result is bits minus 2^n. For example,
            // 8 bits of 255 give (256 - 255) * -1 = -1.
            if ((bits & (1 << (numBits - 1))) != 0)
                return (int) (((1 << numBits) - bits)*(-1));
            else
                return (int) (bits);
        }

        public uint GetUInt(short numBits)
        {
            return (uint) Get6Bit(numBits);
        }

        public string GetWord(int wordLength, short numBits)
        {
            // Reads wordLength characters of numBits each, in payload order, then converts them to
            // text.
            var chars = new char[wordLength];
            for (int x = 0; x < wordLength; ++x)
                chars[x] = (char) Get6Bit(numBits);
            return Ais2Ascii(chars);
        }

        public static string Ais2Ascii(char[] chars)
        {
            var res = new List<char>(chars.Length);
            foreach (var ch in chars)
            {
                char conv = Ais2Ascii(ch);
                // '@' (six-bit 0) ends the text, and trailing spaces are trimmed.
                if (conv == '@')
                    break;
                res.Add(conv);
            }
            return new string(res.ToArray()).TrimEnd(' ');
        }

        public static char Ais2Ascii(char value)
        {
            // 0 to 31 become '@' to '_' by adding 64, while 32 to 63 stay as ' ' to '?'; for
            // example, 1 gives 'A'.
            int b = value & 0x3F;
            if (b < 32)
                return (char) (b + 64);
            return (char) b;
        }

        public AisPoint GetAisPoint(int pointSize)
        {
            short bits, bits2;
            double div;
            // Each supported size sets the widths of two signed fields and a divisor; any other
            // size returns (-1, -1) without reading bits.
            switch (pointSize)
            {
                case 35:
                    bits = 18;
                    bits2 = 17;
                    div = 600f;
                    break;
                case 49:
                    bits = 25;
                    bits2 = 24;
                    div = 60000f;
                    break;
                case 55:
                    bits = 28;
                    bits2 = 27;
                    div = 600000f;
                    break;
                default:
                    return new AisPoint(-1, -1);
            }

            // The first field read is passed as lngDeg and the second as latDeg. Both are read
            // as signed two's complement values.
            double lat = GetSInt(bits);
            // For example, with size 35, a first raw value of 600 and a second of -300 give LngDeg
            // 1.0 and LatDeg -0.5.
            return new AisPoint(GetSInt(bits2)/div, lat/div);
        }

        /// <summary>
        /// Immutable pair of values in degrees.
        /// </summary>
        public class AisPoint
        {
            public AisPoint(double latDeg, double lngDeg)
            {
                LatDeg = latDeg;
                LngDeg = lngDeg;
            }

            public double LatDeg { get; }
            public double LngDeg { get; }
        }

        #endregion
    }
}
