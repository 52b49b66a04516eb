/*
 * Decodes pieces of a WRN6 message 3 from 16-bit DataWords: the five-word header with its
 * checksum, scaled two-word floats, and the bit fields of the channel status, signal and equipment
 * words. Each class takes its words in its constructor, unpacks them at once through the Helpers
 * extensions and exposes read-only results.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Schema;

namespace ElleVo.IO.Gnss.Wrn6
{
    public class MessageID
    {
        public MessageID(DataWord word)
        {
            // Reads Byte1 as the low byte of a signed 16-bit value on a little-endian machine.
            MessageId = Helpers.DataWordToInteger(word);
        }

        public Revision Revision => Revision.D;

        public int MessageId { get; }

        /// <summary>
        /// Only ID 3 has a known word count, 61; every other ID reports -1.
        /// </summary>
        public int CorrectWordCount => MessageId == 3 ? 61 : -1;

        public override string ToString()
        {
            return MessageId.ToString();
        }
        
    }

    public class HeaderMessage3
    {
        /// <summary>
        /// Pairs the raw bytes into words first; an odd final byte is dropped.
        /// </summary>
        public HeaderMessage3(byte[] bytes) : this(bytes.ByteArrayToDataWordArray())
        {
        }

        /// <summary>
        /// Copies length words starting at offset, so a header can be cut from a whole message's
        /// words.
        /// </summary>
        public HeaderMessage3(DataWord[] allwords, int offset, int length) : this(
            new ArraySegment<DataWord>(allwords, offset, length).ToArray())
        {
        }

        /// <summary>
        /// Expects words in the order DLESOH, message ID, word count, flags, header checksum;
        /// CalculatedCheckSum sums every word but the last of the array, so a five-word header is
        /// checked over words 0 to 3 against word 4.
        /// </summary>
        public HeaderMessage3(DataWord[] headerWords)
        {
            DLESOH = headerWords[0];
            MessageId = new MessageID(headerWords[1]);
            WordCount = Helpers.DataWordToInteger(headerWords[2]);
            Flags = Helpers.Message3FlagsFromDataWord(headerWords[3]);
            CheckSum1 = headerWords[4];
            var check = Helpers.CalculatedCheckSum(headerWords);
            CheckSumValid = check.Equals(CheckSum1);
        }

        public DataWord DLESOH { get; }

        public MessageID MessageId { get; }

        public int WordCount { get; }

        public Message3Flags Flags { get; }

        public DataWord CheckSum1 { get; }

        public bool CheckSumValid { get; }
    }

    public class GpsTimeTag
    {
        public GpsTimeTag(DataWord[] words)
        {
        }
    }

    public class UtcTimeTag
    {
        public UtcTimeTag(DataWord[] words)
        {
        }
    }
    
    public class TimeMarkCounter
    {
        public TimeMarkCounter(DataWord[] words)
        {
            TimeMark = Helpers.DataWordToInteger(words[0]);
        }

        public int TimeMark { get; }
    }

    public class Spfp
    {
        public Spfp(DataWord[] words, double multiplier)
        {
            // Same byte order as Helpers.GetFloat, then scaled: a raw 0.5 with multiplier 180
            // gives 90.
            var f = BitConverter.ToSingle(new[] {words[1].Byte1, words[1].Byte2, words[0].Byte1, words[0].Byte2}, 0);
            Value = f * multiplier;
        }

        public double Value { get; }

        public override string ToString()
        {
            return Value.ToString("F9");
        }
    }

    public class StatusA
    {
        public StatusA(DataWord word)
        {
            // Indexes 0 to 7 hold Byte1 bits from least significant up, and 8 to 15 hold Byte2
            // bits.
            var bits = new[]
            {
                false, false, false, false, false, false, false, false,
                false, false, false, false, false, false, false, false
            };
            for (var i = 0; i < 8; i++)
            {
                bits[i] = (word.Byte1 & (1 << i)) != 0;
            }

            for (var i = 0; i < 8; i++)
            {
                bits[i + 8] = (word.Byte2 & (1 << i)) != 0;
            }

            // Bits 5, 6 and 7 of Byte1 give the channel, bit 5 lowest: Byte1 0xA0 gives 5.
            Channel = IntFrom3Bits(bits[5] ? 1 : 0, bits[6] ? 1 : 0, bits[7] ? 1 : 0);

            // Byte1 is put in the high half, so the shift keeps its top five bits: Byte1 0x28
            // gives 5, and 0 is reported as 32.
            var prnCode = (ushort) ((((ushort) (word.Byte1 << 8 | word.Byte2)) >> 11));
            PRNCode = prnCode <= 0 ? 32 : prnCode;

            // Byte2 bit 0 selects encryption, bits 1 to 3 the tracking state and bit 4 the code
            // type, while bit 7 marks validity; Byte2 0x8B gives YCode, state 5, PyCode, valid.
            EncryptionType = bits[8] ? EncryptionType.YCode : EncryptionType.PCode;
            TrackingState = (TrackingState) (word.Byte2 >> 1 & 0x7);
            CodeType = bits[12] ? CodeType.CACode : CodeType.PyCode;

            ChannelStatusABValid = bits[15];
        }

        private static int IntFrom3Bits(int first, int second, int third)
        {
            return third << 2 | second << 1 | first;
        }

        public int Channel { get; }

        public int PRNCode { get; }

        public EncryptionType EncryptionType { get; }
        public TrackingState TrackingState { get; }

        public CodeType CodeType { get; }


        public bool ChannelStatusABValid { get; }

        public override string ToString()
        {
            return
                $"Ch:{Channel}  PRN: {PRNCode} Encryption: {EncryptionType} Tracking State: {TrackingState} Code Type: {CodeType} IsValid: {ChannelStatusABValid}";
        }
    }

    public class StatusB
    {
        public StatusB(DataWord word)
        {
            var bits = new[]
            {
                false, false, false, false, false, false, false, false
            };

            for (var i = 0; i < 8; i++)
            {
                bits[i] = (word.Byte1 & (1 << i)) != 0;
            }

            // Byte1 is rebuilt bit by bit, so JS equals Byte1 (0 to 255); the array is then
            // refilled from Byte2 for CNo.
            JS = IntFrom8Bits(bits.Select(s => s ? 1 : 0).ToArray());

            for (var i = 0; i < 8; i++)
            {
                bits[i] = (word.Byte2 & (1 << i)) != 0;
            }

            CNo = IntFrom8Bits(bits.Select(s => s ? 1 : 0).ToArray());
        }

        private static int IntFrom8Bits(int[] bits)
        {
            // bits[0] is the least significant, reversing the split exactly.
            return bits[7] << 7 | bits[6] << 6 | bits[5] << 5 | bits[4] << 4 | bits[3] << 3 | bits[2] << 2 | bits[1] << 1 |
                   bits[0];
        }

        public int JS { get; }
        public int CNo { get; }
    }

    public class FigureOfMerit
    {
        public FigureOfMerit(DataWord words)
        {
        }

        public BitArray FOM { get; }
        public bool ReceiverFailure { get; }
        public bool NavDataInvalid { get; }
        public bool LessThan4Measurements { get; }
        public bool Stage3Operation { get; }
        public bool Stage5Operation { get; }
    }

    public class EHE
    {
        public EHE(DataWord word)
        {
        }
    }

    public class EVE
    {
        public EVE(DataWord word)
        {
        }
    }

    public class EquipmentUsed
    {
        public EquipmentUsed(DataWord word)
        {
            var bits = new[]
            {
                false, false, false, false, false, false, false, false,
                false, false, false, false, false, false, false, false
            };
            for (var i = 0; i < 8; i++)
            {
                bits[i] = (word.Byte1 & (1 << i)) != 0;
            }

            for (var i = 0; i < 8; i++)
            {
                bits[i + 8] = (word.Byte2 & (1 << i)) != 0;
            }

            // Byte2 bit 0 gives UTC availability, and bit 1 chooses Calculate when set, Local when
            // clear.
            UtcDataAvailable = bits[8];
            MagVarType = bits[9] ? MagVarType.Calculate : MagVarType.Local;
            var unused = bits[10];
        }

        public bool UtcDataAvailable { get; }

        public MagVarType MagVarType { get; }
    }

    public class YearAndTFOM
    {
        public YearAndTFOM(DataWord word)
        {
        }

        public int YearLast2Digits { get; }
    }

    public class TFOMDayOfYear
    {
        public TFOMDayOfYear(DataWord word)
        {
        }

        public int DOY { get; }
    }
}
