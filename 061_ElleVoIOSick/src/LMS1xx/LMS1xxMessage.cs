/*
 * Frames and unframes binary telegrams laid out as four bytes of 2, a 32-bit payload length, the
 * payload, and a one-byte XOR checksum of the payload. FromPayload and FromMessage are fluent
 * entry points onto BuildMessage and ParseMessage, which work on messageBuffer, messageLength and
 * payloadLength inherited from SickMessage. ParseMessage checks the length and the checksum before
 * ParseCommand extracts the command type and name, which are then exposed through Command and
 * CommandType. PatternAt is a standalone helper that finds a byte sequence in a buffer.
 */
using ElleVo.IO.Sick.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElleVo.IO.Sick.LMS1xx
{
    class LMS1xxMessage : SickMessage
    {
        private string command = string.Empty;
        private string commandType = string.Empty;

        public LMS1xxMessage()
        {
        }

        public LMS1xxMessage FromPayload(byte[] payload)
        {
            BuildMessage(payload, (UInt32)payload.Length);
            return this;
        }

        public LMS1xxMessage FromMessage(byte[] messageBuffer)
        {
            ParseMessage(messageBuffer);
            return this;
        }

        public override void BuildMessage(byte[] payload, UInt32 payloadLength)
        {
            base.BuildMessage(payload, payloadLength);

            // Header bytes 0 to 3 are each set to 2. This assumes base.BuildMessage has already
            // sized messageBuffer and set messageLength.
            this.messageBuffer[0] = 2;
            this.messageBuffer[1] = 2;
            this.messageBuffer[2] = 2;
            this.messageBuffer[3] = 2;
            // The length is passed through HostToSickByteOrder and then placed into bytes 4 to 7
            // in BitConverter's host layout.
            byte[] bytes = BitConverter.GetBytes(SickUtilities.HostToSickByteOrder(payloadLength));
            this.messageBuffer[4] = bytes[0];
            this.messageBuffer[5] = bytes[1];
            this.messageBuffer[6] = bytes[2];
            this.messageBuffer[7] = bytes[3];
            // The checksum covers only the payload and is stored in the last byte; for example,
            // payload bytes 0x01, 0x02, 0x04 give 0x07.
            this.messageBuffer[(int)messageLength - 1] = this.ComputeXOR(payload, 0U, payloadLength);
        }

        public override void ParseMessage(byte[] messageBuffer)
        {
            this.messageBuffer = messageBuffer;

            // Reverses the encoding used in BuildMessage: bytes 4 to 7 are read in host layout,
            // then passed through SickToHostByteOrder.
            this.payloadLength = SickUtilities.SickToHostByteOrder(BitConverter.ToUInt32(messageBuffer, 4));
            // A length over 5000 is rejected before messageLength or the checksum index is derived
            // from it.
            if (this.payloadLength > this.MaxMessageLength)
                throw new SickErrorException("Payload length exceed the max message size");
            // A 12-byte payload gives 8 + 12 + 1 = 21, with the checksum at index 20, so the
            // buffer must be at least that long.
            this.messageLength = this.MessageHeaderLength + this.payloadLength + this.MessageTrailerLength;
            // The XOR runs over the payload only, starting right after the 8-byte header.
            if (this.GetChecksum() != this.ComputeXOR(messageBuffer, this.MessageHeaderLength, this.payloadLength))
                throw new SickInvalidChecksumException("Invalid checksum");
            this.ParseCommand(messageBuffer);
        }

        private void ParseCommand(byte[] messageBuffer)
        {
            // The command type sits right after the header; an "sFA" reply stops here and leaves
            // command unchanged.
            this.commandType = Encoding.ASCII.GetString(messageBuffer, 8, 3);
            if (this.commandType == "sFA")
                return;
            // Index 12 skips the 8-byte header, the three type bytes and the separating space.
            int index = 12;
            int commandLength = 0;
            // Scanning stops at a space, after 15 characters, or when the payloadLength - 4 bytes
            // that follow the type and space are used up; for example, "sAN Run 1" yields "Run".
            while (commandLength <= 14 && commandLength < this.payloadLength - 4U && messageBuffer[index + commandLength] != 32)
                ++commandLength;
            this.command = Encoding.ASCII.GetString(messageBuffer, index, commandLength);
        }

        /// <summary>
        /// Lazily yields every index from sourceOffset at which pattern matches in full; source
        /// {1,2,1,2} with pattern {1,2} yields 0 and 2. No match can start where fewer than
        /// pattern.Length bytes remain, because Take then returns a shorter run, and an empty
        /// pattern matches at every index.
        /// </summary>
        public static IEnumerable<int> PatternAt(byte[] source, int sourceOffset, byte[] pattern)
        {
            for (int i = sourceOffset; i < source.Length; i++)
            {
                if (source.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                {
                    yield return i;
                }
            }
        }

        public override UInt32 MessageHeaderLength => 8U;

        public override UInt32 MaxMessageLength => 5000U;

        public override UInt32 MessageTrailerLength => 1U;

        public string Command => this.command;

        public string CommandType => this.commandType;

        /// <summary>
        /// Reads the last byte of the frame, so messageLength must already have been set by
        /// ParseMessage or BuildMessage.
        /// </summary>
        public byte GetChecksum()
        {
            return this.messageBuffer[(int)this.messageLength - 1];
        }

        /// <summary>
        /// Each bound is checked on its own, so a start plus length that runs past the end surfaces
        /// as an IndexOutOfRangeException from the loop rather than from the guard.
        /// </summary>
        public byte ComputeXOR(byte[] data, UInt32 startIndex, UInt32 length)
        {
            if (startIndex > data.Length || length > data.Length)
                throw new InvalidOperationException();

            byte res = 0;
            for (int i = 0; i < length; i++)
            {
                res ^= data[startIndex + i];
            }

            return res;
        }

        public override void Print()
        {
            base.Print();
        }
    }
}
