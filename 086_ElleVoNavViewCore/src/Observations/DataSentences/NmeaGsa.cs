/*
 * Decodes and encodes a GSA sentence: selection mode, fix type, twelve satellite PRN slots, and
 * PDOP, HDOP and VDOP. Decode keeps all twelve slots, empty ones included, so CodeSentence writes
 * them back in the same positions. NumSats counts only the filled slots. Decode throws on short
 * input, a wrong header or an unparsable number.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using ElleVo.Common;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore.Observations.ViewModels;

    [DataSentenceDescriptor("--GSA")]
    public class NmeaGsa : NmeaSentence
    {
        public NmeaGsa(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaGsa(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            this.Decode(split);
        }

        #region Properties

        public bool AutoSelect2Dor3D
        {
            get;
            set;
        }

        public FixType FixType
        {
            get;
            set;
        }

        public int NumSats
        {
            get;
            set;
        }

        public List<string> SatellitesUsed
        {
            get;
            set;
        }

        public double Hdop
        {
            get;
            set;
        }

        public double Vdop
        {
            get;
            set;
        }

        public double Pdop
        {
            get;
            set;
        }

        public override DataSentenceViewModel ViewModel => new NmeaGsaViewModel(this);

        #endregion

        private enum Field
        {
            Type = 0,
            AutoManualSelection = 1,
            TypeOfFix = 2,
            PRNSlot1 = 3,
            PRNSlot2 = 4,
            PRNSlot3 = 5,
            PRNSlot4 = 6,
            PRNSlot5 = 7,
            PRNSlot6 = 8,
            PRNSlot7 = 9,
            PRNSlot8 = 10,
            PRNSlot9 = 11,
            PRNSlot10 = 12,
            PRNSlot11 = 13,
            PRNSlot12 = 14,
            PDOP = 15,
            HDOP = 16,
            VDOP = 17,

            ExpectedLength = 18,
        }

        private void Decode(string[] split)
        {
            if (split.Length < 17)
            {
                throw new ArgumentOutOfRangeException($"{nameof(split)} must have at least {17 + 1} parts - split is {split.Length}");
            }

            if (!split[0].EndsWith("GSA"))
            {
                throw new ArgumentException("invalid header");
            }

            // "A" gives true and any other value gives false. CodeSentence writes 'A' or 'M' back.
            AutoSelect2Dor3D = split[(int)Field.AutoManualSelection] == "A";
                
            // An empty fix field throws. A number with no matching FixType member is kept as-is,
            // since an enum cast does no range check.
            FixType = (FixType)int.Parse(split[(int)Field.TypeOfFix]);

            SatellitesUsed = new List<string>();

            // The twelve PRN slots are fields 3 to 14, matching PRNSlot1 to PRNSlot12.
            for (int i = 0; i < 12; i++)
            {
                SatellitesUsed.Add(split[i + 3]);
            }

            // Example: slots "04", "07" and ten empty strings give NumSats = 2.
            NumSats = SatellitesUsed.Where(s => !string.IsNullOrEmpty(s)).Count();

            // DOPs are parsed with the invariant culture, like the other sentences.
            Pdop = double.Parse(split[(int)Field.PDOP], CultureInfo.InvariantCulture);

            Hdop = double.Parse(split[(int)Field.HDOP], CultureInfo.InvariantCulture);

            Vdop = double.Parse(split[(int)Field.VDOP], CultureInfo.InvariantCulture);
        }

        public override string CodeSentence()
        {
            if (string.IsNullOrWhiteSpace(this.TalkerId))
            {
                this.TalkerId = "GP";
            }

            // FixType is written as the integer that was parsed, so encoded output matches the
            // decoded input.
            var body = $"${this.TalkerId}GSA,{(this.AutoSelect2Dor3D ? 'A' : 'M')},{(int)this.FixType},";

            // add the satellite number ( PRN )
            foreach (var val in this.SatellitesUsed)
            {
                // Each slot is followed by a comma, so an empty slot becomes ",," and later fields
                // keep their positions.
                body += val;
                body += ",";
            }

            // DOPs are written with one decimal, e.g. 2.34 becomes "2.3". The trailing '*' ends
            // the body that the checksum covers.
            body += string.Format(CultureInfo.InvariantCulture, "{0:0.0},{1:0.0},{2:0.0}*", this.Pdop, this.Hdop, this.Vdop);

            return body + GetChecksum(body) + "\r\n";
        }

        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("GSA");
        }
    }
}
