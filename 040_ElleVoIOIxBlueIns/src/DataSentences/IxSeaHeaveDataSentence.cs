/*
 * Decodes a heave sentence: fields 2, 3 and 4 hold surge, sway and heave. They are parsed with the
 * invariant culture and stored as lengths in metres. double.Parse throws on an empty or malformed
 * field, and the exception leaves the constructor unhandled.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class IxSeaHeaveDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, Surge, Sway, Heave, MaxLength };

        public const string Header = "HEAVE_";

        public IxSeaHeaveDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            Surge = Length.FromMetres(double.Parse(split[(int)MessageFields.Surge], CultureInfo.InvariantCulture));
            Sway = Length.FromMetres(double.Parse(split[(int)MessageFields.Sway], CultureInfo.InvariantCulture));
            Heave = Length.FromMetres(double.Parse(split[(int)MessageFields.Heave], CultureInfo.InvariantCulture));
        }

        public Length Surge { get; protected set; }

        public Length Sway { get; protected set; }

        public Length Heave { get; protected set; }
    }
}
