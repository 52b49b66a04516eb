using System;
using System.Globalization;
using System.IO;

// PTX_/PLD_/APP_ information from Evnevio manual

namespace ElleVo.IO.QuavevikEvnevio
{
    /// <summary>
    /// 
    /// 	Profiling data headers are generated for each request from the PC’s software. The request can be a ‘One-time request’ or be a request for ‘Continuous sending’. 
    /// 	These headers are identical for profiler data, for A/D data and for manually requested internal values. 
    /// 	The ‘PLD_REQ_CONTROL_BLOCK’ command can be used to specify which kind of data will be sent for each request / profiling mode.
    /// 
    /// 	4 BYTES	Total number of characters in this ‘Sending’ / data block – excluding these 4 characters itself and the footer. 
    /// 			E.g. the header itself will use 10 characters representing 5 bytes.
    /// 
    /// 	2 BYTES	Slot Number	(0 to 12)
    /// 	1 BYTE	Source Type	(Appl. 01 / PLD 02 / PTx 04 - so you can use ‘&’ to dig out the current type)
    /// 	1 BYTE	Data reply mode   0: PTX_DATA_FOR_PLD  1: PLD_COMBINATION mode  A: Manual Reply
    /// 	1 BYTE	Reply Format   0:Raw Data    1: Processed Data    8: 2Way_TT only raw   9: 2way_TT only processed
    /// </summary>
    public class SlotReplyHeader
    {
        /// <summary>
        /// Ten hex characters make up the text header: 4 count, 2 slot, 2 source type, 1 reply
        /// mode, 1 format.
        /// </summary>
        public const int HeaderLength = 10;
        public const int MinSlotNumber = 0;
        public const int MaxSlotNumber = 12;

        private const int ByteCountOffset = 0;
        private const int ByteCountLength = 4;
        private const int SlotCountIndex = 4;
        private const int SlotCountLength = 2;
        private const int SourceTypeIndex = 6;
        private const int SourceTypeLength = 2;
        private const int DataReplyIndex = 8;
        private const int DataReplyLength = 1;
        private const int FormatIndex = 9;
        private const int FormatLength = 1;

        /// <summary>
        /// Builds the header from raw bytes: two big-endian count bytes, then slot, source type,
        /// and one byte split into reply mode (high nibble) and format (low nibble).
        /// </summary>
        public SlotReplyHeader(TimeSpan systemTime, byte[] data)
        {
            SystemTime = systemTime;
            using (var stream = new MemoryStream(data))
            using (var reader = new BinaryReader(stream))
            {
                // Read bytes in big-endian format
                ByteCount = (reader.ReadByte() << 8) | reader.ReadByte();
                SlotNumber = reader.ReadByte();
                SourceType = (SourceType)reader.ReadByte();
                var dataInfo = reader.ReadByte();
                ReplyMode = (DataReplyMode)((dataInfo & 0xF0) >> 4);
                Format = (EvnevioFormat)((dataInfo & 0xF));
            }
        }

        /// <summary>
        /// Builds the header from hex text, where each field is hex digits at fixed offsets; the
        /// string must hold at least HeaderLength (10) characters or Substring throws.
        /// </summary>
        public SlotReplyHeader(TimeSpan systemTime, string hdrMessage)
        {
            SystemTime = systemTime;
            ByteCount = GetByteCount(hdrMessage);
            SlotNumber = GetSlotNumber(hdrMessage);
            SourceType = GetSourceType(hdrMessage);
            ReplyMode = GetReplyMode(hdrMessage);
            Format = GetFormat(hdrMessage);
        }

        /// <summary>
        /// The first four hex characters give the count, so "0028" gives 40.
        /// </summary>
        private int GetByteCount(string message) =>
            int.Parse(message.Substring(0, 4), NumberStyles.HexNumber);

        private int GetSlotNumber(string message) =>
            int.Parse(message.Substring(4, 2), NumberStyles.HexNumber);

        private SourceType GetSourceType(string message) =>
            (SourceType)int.Parse(message.Substring(6, 2), NumberStyles.HexNumber);

        /// <summary>
        /// Reply mode and format are one hex digit each, at offsets 8 and 9; an out-of-range digit
        /// still casts to the enum without error.
        /// </summary>
        private DataReplyMode GetReplyMode(string message) =>
            (DataReplyMode)int.Parse(message.Substring(8, 1), NumberStyles.HexNumber);

        private EvnevioFormat GetFormat(string message) =>
            (EvnevioFormat)int.Parse(message.Substring(9, 1), NumberStyles.HexNumber);

        public TimeSpan SystemTime { get; private set; }

        public int ByteCount { get; private set; }

        public int SlotNumber { get; private set; }

        public SourceType SourceType { get; private set; }

        public DataReplyMode ReplyMode { get; private set; }

        public EvnevioFormat Format { get; private set; }
    }
}
