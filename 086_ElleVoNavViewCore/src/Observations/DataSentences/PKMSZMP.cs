/*
 * Represents one section of a multi-part transmission. The section has an ASCII comma header
 * giving type, class, id, transmission number, section count and section number, optionally
 * followed by a zero byte and a binary payload. Create splits the buffer at that zero byte, and
 * PKMSZMPAssembler later joins the payloads of one transmission.
 */
using System;
using System.Text;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PKMSZMP : NmeaSentence
    {
        #region Factory Methods

        public static PKMSZMP Create(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            // IndexOf returns an absolute index or -1. Subtracting offset makes the result
            // relative to the slice, and a missing zero always ends up negative.
            var firstZero = Array.IndexOf(data, (byte)0, offset, count) - offset;
            if (firstZero < 0)
            {
                // With no zero byte, the whole slice is header text and Payload stays null.
                var strings = Encoding.ASCII.GetString(data, offset, count).Split(',');
                var zmp = new PKMSZMP(systemTime);
                zmp.ExtractFields(strings);
                return zmp;
            }
            // Example: offset 10, count 20 and a zero at index 15 give firstZero 5, header bytes
            // 10 to 14, and a 14-byte payload copied from index 16.
            var payloadCount = count - firstZero - 1;
            var payload = new byte[payloadCount];
            Buffer.BlockCopy(data, offset + firstZero + 1, payload, 0, payloadCount);
            var sections = Encoding.ASCII.GetString(data, offset, firstZero).Split(',');
            var sp = new PKMSZMP(systemTime);
            sp.ExtractFields(sections);
            sp.Payload = payload;
            return sp;
        }

        #endregion

        #region Constructor

        private PKMSZMP(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        #endregion

        #region Private Methods

        private void ExtractFields(string[] fields)
        {
            // At least seven fields are needed, indexes 0 to 6; fewer throw
            // IndexOutOfRangeException. Numeric fields that are empty or unparseable become 0.
            Type = fields[(int)MessageFields.Type];
            Class = fields[(int)MessageFields.Class];
            Id = ParseInt(fields[(int)MessageFields.Id]);
            TransmissionNumber = ParseInt(fields[(int)MessageFields.TransmissionNumber]);
            NumberOfSections = ParseInt(fields[(int)MessageFields.NumberOfSections]);
            SectionNumber = ParseInt(fields[(int)MessageFields.SectionNumber]);
        }

        private static int ParseInt(string value, int defaultValue = 0)
        {
            int result;
            return value.Length > 0 && int.TryParse(value, out result) ? result : defaultValue;
        }

        #endregion

        #region Properties

        public string Type { get; private set; }

        public string Class { get; private set; }

        public int Id { get; private set; }

        public int TransmissionNumber { get; private set; }

        public int NumberOfSections { get; private set; }

        public int SectionNumber { get; private set; }

        public byte[] Payload { get; private set; }

        #endregion

        private enum MessageFields
        {
            Header,
            Type,
            Class,
            Id,
            TransmissionNumber,
            NumberOfSections,
            SectionNumber,
        }
    }
}
