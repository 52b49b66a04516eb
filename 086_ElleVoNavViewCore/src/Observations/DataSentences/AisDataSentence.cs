/*
 * Builds an AIS sentence from fields that are already split on commas. Fields 1 to 3 give the
 * fragment count, the fragment number and an optional sequential id, and field 4 picks the
 * channel. Field 5's payload is kept both as text and as a SixBit reader for bit-level decoding
 * later, and the raw bytes are kept in Data.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor("AIS")]
    public class AisDataSentence : NmeaSentence
    {
        private readonly string[] split;
        
        public AisDataSentence(TimeSpan systemTime, string[] split, byte[] data)
            : base(systemTime)
        {
            this.split = split;
            NumberOfSentences = int.Parse(split[1]);
            SentenceNumber = int.Parse(split[2]);
            // An empty or whitespace field leaves the id null instead of failing the parse.
            SequentialMessageId = string.IsNullOrWhiteSpace(split[3]) ? null : int.Parse(split[3]);

            // Field 4 names the radio channel the sentence arrived on: A or 1, B or 2.
            if (split.Length > 4 && (split[4] == "B" || split[4] == "2"))
                Channel = AisChannel.B;

            // A missing payload field becomes an empty string, so the SixBit reader still gets a
            // string and simply holds no bits.
            var aisData = split != null && split.Length > 5 ? split[5] : string.Empty;
            AisData = aisData;
            AisSix = new SixBit(aisData);
            Data = data;
        }

        /// <summary>
        /// Keeps the enum's default unless field 4 is exactly "B" or "2".
        /// </summary>
        public AisChannel Channel { get; private set; }
        
        public int NumberOfSentences { get; private set; }

        public int SentenceNumber { get; private set; }

        public int? SequentialMessageId { get; private set; }

        public string AisData { get; set; }

        public SixBit AisSix { get; set; }
    }
}
