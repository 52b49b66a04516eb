/*
 * Decodes a position-sigma sentence: fields 2, 3 and 4 become latitude, longitude and altitude
 * sigmas in metres. Parsing is strict. An empty or non-numeric field, or an array shorter than
 * five elements, throws out of the constructor.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class IxSeaSigmaPositionDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, SigmaLatitude, SigmaLongitude, SigmaAltitude, MaxLength };

        public const string Header = "STDPOS";

        public IxSeaSigmaPositionDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            SigmaLatitude = Length.FromMetres(double.Parse(split[(int)MessageFields.SigmaLatitude], CultureInfo.InvariantCulture));
            SigmaLongitude = Length.FromMetres(double.Parse(split[(int)MessageFields.SigmaLongitude], CultureInfo.InvariantCulture));
            SigmaAltitude = Length.FromMetres(double.Parse(split[(int)MessageFields.SigmaAltitude], CultureInfo.InvariantCulture));
        }

        public Length SigmaLatitude { get; set; }

        public Length SigmaLongitude { get; set; }

        public Length SigmaAltitude { get; set; }
    }
}
