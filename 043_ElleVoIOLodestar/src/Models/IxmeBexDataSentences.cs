/*
 * Parses text sentences into DataSentence objects, decoding the bytes as UTF-8 and setting every
 * value in the constructor. Ixmebex1 cuts a 46-byte fixed-width record into motion and attitude
 * values. AlarmData splits a comma-delimited alarm sentence into time, condition and text fields.
 * PSonTrg only splits its text on '*' and sets no property.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;
using System.Text;

namespace ElleVo.IO.Lodestar.Models
{
    public class Ixmebex1 : DataSentence
    {
        public Ixmebex1(TimeSpan sysTime, byte[] buffer, int offset, int count)
        {
            // Any length other than exactly 46 bytes is rejected before parsing, so the fixed
            // offsets below always fall inside the string.
            if (count != 46)
                throw new FormatException();

            base.SystemTime = sysTime;
            string sentence = Encoding.UTF8.GetString(buffer, offset, count);
            // Each field is seven characters holding thousandths, e.g. "0001234" gives 1234 / 1000
            // = 1.234 m; double.Parse without a provider follows the current culture.
            this.Surge = Length.FromMetres((double.Parse(sentence.Substring(1, 7))) / 1000);
            this.Sway = Length.FromMetres((double.Parse(sentence.Substring(8, 7))) / 1000);
            this.Heave = Length.FromMetres((double.Parse(sentence.Substring(15, 7))) / 1000);
            this.Roll = Angle.FromDegrees(double.Parse(sentence.Substring(22, 7)) / 1000);
            this.Pitch = Angle.FromDegrees(double.Parse(sentence.Substring(29, 7)) / 1000);
            this.Heading = Angle.FromDegrees(double.Parse(sentence.Substring(36, 7)) / 1000);
            // The status is the single character at index 43, so the last two characters of the
            // record are not read.
            this.StatusFlag = sentence.Substring(43, 1);
        }

        public Length Surge { get; set; }
        public Length Sway { get; set; }
        public Length Heave { get; set; }
        public Angle Roll { get; set; }
        public Angle Pitch { get; set; }
        public Angle Heading { get; set; }
        public string StatusFlag { get; }
    }

    public class PSonTrg : DataSentence
    {
        public PSonTrg(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            string sentence = Encoding.UTF8.GetString(buffer, offset, count);
            string[] words = sentence.Split('*');
        }

        public TimeSpan TimeStamp { get; set; }
        public DateTimeOffset MessageUtcTime { get; set; }
    }

    public class AlarmData : DataSentence
    {
        public AlarmData(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            SystemTime = systemTime;
            string nmeaSentence = Encoding.UTF8.GetString(buffer, offset, count);
            // $INTXT sentences return here with only SystemTime set, leaving every other property
            // at its default.
            if (nmeaSentence.StartsWith("$INTXT"))
                return;

            string[] words = nmeaSentence.Split(',');
            if (words.Length < 6)
                throw new FormatException();

            if (words[1].Length < 5)
                throw new FormatException();

            // Field 1 is hhmmss with an optional fraction: "123045.5" gives 12 h, 30 min, 45 s and
            // (45.5 - 45) * 1000 = 500 ms.
            int hour = int.Parse(words[1].Substring(0, 2));
            int minute = int.Parse(words[1].Substring(2, 2));
            double seconds = double.Parse(words[1].Substring(4), CultureInfo.InvariantCulture);
            int wholeSeconds = (int)seconds;
            int millisecs = (int)((seconds - wholeSeconds) * 1000);
            UtcTimeOfDay = new TimeSpan(0, hour, minute, wholeSeconds, millisecs);

            // words[0] is the sentence tag and is not stored; fields 2 to 5 are copied in order,
            // and int.Parse throws on a non-numeric condition number.
            ConditionNumber = int.Parse(words[2]);
            Threshold = words[3];
            AcknowledgeState = words[4];
            Description = words[5];
        }

        public TimeSpan UtcTimeOfDay { get; set; }

        public int ConditionNumber { get; set; }

        public string Threshold { get; set; }

        public string AcknowledgeState { get; set; }

        public string Description { get; set; }
    }
}
