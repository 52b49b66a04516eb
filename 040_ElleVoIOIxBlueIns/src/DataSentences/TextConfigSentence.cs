/*
 * Represents a $PIXSE TEXT__ sentence as a list name, section and string indices and a text value.
 * GetFirmwareAsync sends the VERFRM text query with header TEXT__ and returns the reply cast to
 * this type.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class TextConfigSentence: ConfigSentence
    {
        public const string Header = "TEXT__";

        public TextConfigSentence(TimeSpan systemTime) : base(systemTime) {
        }

        /// <summary>
        /// Reads tokens 2 to 5 directly, so an array shorter than six throws
        /// IndexOutOfRangeException; the indices use int.Parse with the current culture. Tokens
        /// "VERFRM","0","0","E" print through ToString as "VERFRM|0|0:E".
        /// </summary>
        public TextConfigSentence(TimeSpan systemTime, string[] split) : base(systemTime) {
            ListName = split[2];
            SectionIndex  = int.Parse(split[3]);
            StringIndex = int.Parse(split[4]);
            Value = split[5];
        }

        public string ListName { get; set; }
        public int SectionIndex { get; set; }
        public int StringIndex { get; set; }
        public string Value { get; set; }

        public static bool ThisIsMe(string header) {
            return header.Equals(Header);
        }

        public override string ToString() {
            return $"{ListName}|{SectionIndex}|{StringIndex}:{Value}";
        }

        public static string GetFirmwareMessage()
        {
            var sentence = $"$PIXSE,TEXT__,VERFRM,0,0,E*";
            sentence += NmeaSentence.GetChecksum(sentence) + "\r\n";
            return sentence;
        }

        public static async Task<TextConfigSentence> GetFirmwareAsync(IIxBlueRequester requester, double timeout) {
            var response = await requester.RequestStateAndGetReplyAsync(GetFirmwareMessage(), Header, timeout);
            return (TextConfigSentence) response;
        }
    }
}
