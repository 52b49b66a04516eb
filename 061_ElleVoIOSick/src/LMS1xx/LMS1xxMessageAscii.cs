/*
 * Frames and unframes text telegrams that carry the payload between a start byte 2 and an end byte
 * 3, with no length field and no checksum. BuildMessage relies on base.BuildMessage to size
 * messageBuffer, then sets the two marker bytes. ParseMessage treats the whole buffer as one frame
 * and derives both lengths from its size. ParseCommand then fills in Command and CommandType.
 */
using ElleVo.IO.Sick.Core;
using System;
using System.Text;

namespace ElleVo.IO.Sick.LMS1xx
{
    class LMS1xxMessageAscii : SickMessage
    {
        private string command = string.Empty;
        private string commandType = string.Empty;

        public LMS1xxMessageAscii()
        {
        }

        public LMS1xxMessageAscii FromPayload(byte[] payload)
        {
            BuildMessage(payload, (UInt32)payload.Length);
            return this;
        }

        public LMS1xxMessageAscii FromMessage(byte[] messageBuffer)
        {
            ParseMessage(messageBuffer);
            return this;
        }

        public override void BuildMessage(byte[] payload, UInt32 payloadLength)
        {
            base.BuildMessage(payload, payloadLength);

            this.messageBuffer[0] = 2;
            // The end byte sits at messageLength - 1, so this needs messageLength to have been set
            // by the base call.
            this.messageBuffer[(int)messageLength - 1] = 3;
        }

        public override void ParseMessage(byte[] messageBuffer)
        {
            this.messageBuffer = messageBuffer;
            // The buffer must hold exactly one frame with both markers, because its size alone
            // sets both lengths; for example, a 14-byte buffer gives a 12-byte payload.
            this.messageLength = (UInt32)messageBuffer.Length;
            this.payloadLength = this.messageLength - this.MessageHeaderLength - this.MessageTrailerLength;
            this.ParseCommand(messageBuffer);
        }

        /// <summary>
        /// Reads the command type at offset 1 and the command from offset 5, following the
        /// payload layout after a one-byte header.
        /// </summary>
        private void ParseCommand(byte[] messageBuffer)
        {
            this.commandType = Encoding.ASCII.GetString(messageBuffer, 1, 3);
            int index = 5;
            int commandLength = 0;
            // The command ends at a space, at the end marker or at the end of the buffer.
            while (commandLength <= 14 && index + commandLength < messageBuffer.Length && messageBuffer[index + commandLength] != 32 && messageBuffer[index + commandLength] != 3)
                ++commandLength;
            this.command = Encoding.ASCII.GetString(messageBuffer, index, commandLength);
        }

        public override UInt32 MessageHeaderLength => 1U;

        public override UInt32 MaxMessageLength => 3000U;

        public override UInt32 MessageTrailerLength => 1U;

        public string Command => this.command;

        public string CommandType => this.commandType;

        public override void Print()
        {
            base.Print();
        }
    }
}
