using System;
using System.IO;
using System.Linq;
using System.Text;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Sick.Core
{
    /// <summary>
    /// Abstract base class defining Sick protocol packet format.
    /// </summary>
    /// <remarks>
    /// The Sick LMS 1xx family use an ASCII protocol with STX/ETX character demarking the start/end of message.
    /// Request and Responses may be grouped together and separated by the minus symbol/dash.
    /// Message are further divived into header,payload,trailer sequences.
    /// Payload may further be divided into [a,b,c] subsequences.
    /// </remarks>
    abstract class SickMessage
    {
        /// <summary>
        /// Full message byte buffer including header and trailer.
        /// </summary>
        protected byte[] messageBuffer;

        /// <summary>
        /// Byte-count of complete message, including header and trailer.
        /// </summary>
        protected uint messageLength;

        /// <summary>
        /// Byte-length of payload in byte buffer.
        /// </summary>
        protected uint payloadLength;

        /// <summary>
        /// Determines if message parser has worked sucessfully.
        /// </summary>
        private bool isPopulated;

        /// <summary>
        /// Byte-count of the number of characters from start of full message to start of payload.
        /// </summary>
        // Derived types should return number of header characters.
        public abstract uint MessageHeaderLength { get; }

        /// <summary>
        /// Maximum number of character in buffer.
        /// </summary>
        // Derived types should return maximum message length.
        public abstract uint MaxMessageLength { get; }

        /// <summary>
        /// Byte-count of the number of characters of full message less message payload.
        /// </summary>
        // Derived types should return number of trailer characters.
        public abstract uint MessageTrailerLength { get; }

        /// <summary>
        /// Full message byte buffer including header and trailer.
        /// </summary>
        public byte[] MessageBuffer { get { return messageBuffer; } }

        /// <summary>
        /// Byte-count of complete message, including header and trailer.
        /// </summary>
        public uint MessageLength{ get { return messageLength; } }

        /// <summary>
        /// Byte-length of payload in byte buffer.
        /// </summary>
        public uint PayLoadLength{get{return payloadLength;}}

        /// <summary>
        /// Determines if message parser has worked sucessfully.
        /// </summary>
        public bool IsPopulated { get { return isPopulated; } }

        /// <summary>
        /// Timestamp for packet.
        /// </summary>
        public TimeSpan SystemTime { get; set; }

        /// <summary>
        /// Constructs a full message from the supplied payload and payloadLength.
        /// </summary>
        /// <param name="payload"></param>
        /// <param name="payloadLength"></param>

        // Assumes message payload is in host byte order.
        // Assumes derived sick with static length STX/ETX framing.
        // Assumes message is ASCII.
        public virtual void BuildMessage(byte[] payload, uint payloadLength)
        {
            // Header and trailer bytes stay zero here; derived types are expected to fill them in.
            this.payloadLength = payloadLength;

            // Calculate total length required - bytes.
            this.messageLength = MessageHeaderLength + payloadLength + MessageTrailerLength;

            // Allocate memory to hold assembled message.
            messageBuffer = new byte[messageLength];

            // Copy payload into buffer.
            Array.Copy(payload, 0, messageBuffer, MessageHeaderLength, payloadLength);

            isPopulated = true;
        }

        /// <summary>
        /// Parse a buffer containing all of a message.
        /// </summary>
        /// <param name="messageBuffer">Message to parse.</param>
        /// <remarks>Parse buffer of received byte into framing header/trailer and message payload.</remarks>
        public virtual void ParseMessage(byte[] messageBuffer)
        {
        }

        /// <summary>
        /// Determine if byte sequence starts at the supplied index.
        /// </summary>
        /// <param name="startIdx">Offset from start of payload to start comparison.</param>
        /// <param name="byteSequence">Sequence of bytes to search for.</param>
        /// <returns></returns>
        /// <remarks>
        /// Sequence is unlikely to solely identify a message, but may be used in conjunction with 
        /// a reply offset.
        /// </remarks>
        public bool MatchPayloadSubregion(uint startIdx, byte[] byteSequence)
        {
            // Don't search all payload for subSequence, this will find sequence in the data/status regions.
            if (PayLoadLength < startIdx + byteSequence.Length)
            {
                return false;
            }

            // Comparison starts at the supplied offset from start of payload.
            var index = 0;

            // For now, assume we want absolute match from start of subject sequence, otherwise fail.
            for (index = 0; index < byteSequence.Length; index++)
            {
                if (MessageBuffer[MessageHeaderLength + startIdx + index] != byteSequence[index])
                {
                    break;
                }
            }

            // Only a full match of every byte counts; an empty sequence always matches.
            if (index == byteSequence.Length) { return true; }

            return false;
        }

        /// <summary>
        /// Access to the message payload via a stream interface.
        /// </summary>
        /// <returns></returns>
        /// <remarks>Complete payload parsed as a whole, rather than piecemeal.  This then operates independently of network stream.</remarks>
        public Stream GetPayloadStream()
        {
            // Message includes header and trailer hence offset.
            // Declare and construct a memory stream object
            return new MemoryStream(MessageBuffer, (int)MessageHeaderLength, (int)PayLoadLength);
        }

        /// <summary>
        /// Access to the message payload as a byte array.
        /// </summary>
        /// <returns></returns>
        public byte[] GetPayload()
        {
            // Copy payload.
            var newArray = new byte[(int)PayLoadLength];
            Array.Copy(messageBuffer, MessageHeaderLength, newArray, 0, PayLoadLength);

            return newArray;
        }

        /// <summary>
        /// Access to a sub-region of the payload.
        /// </summary>
        /// <param name="startIdx">Starting offset from begining of payload.</param>
        /// <param name="stopIdx">Ending offset from begining of payload.</param>
        /// <returns>Subregion of payload.</returns>
        public byte[] GetPayloadSubregion(uint startIdx, uint stopIdx)
        {
            // Copy payload.
            var newArray = new byte[stopIdx-startIdx];
            Array.Copy(messageBuffer, MessageHeaderLength + startIdx, newArray, 0, stopIdx - startIdx);

            return newArray;
        }
        /// <summary>
        /// Convert a byte array buffer into a hex-string.
        /// </summary>
        /// <param name="ba"></param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Not yet implemented.
        /// </summary>
        public virtual void Print()
        {
        }
    }
}
