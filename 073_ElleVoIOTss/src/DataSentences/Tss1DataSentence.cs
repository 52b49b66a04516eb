/*
 * Parses a fixed-column TSS1 motion message into horizontal and vertical acceleration, heave, a
 * status character, roll and pitch, or builds a zeroed instance with status "U". It turns valid
 * pitch, roll and heave into observations and can encode heave, status, roll and pitch back into
 * sentence text. The file also declares the message-type enumeration for the TSS namespace.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Units;
using ElleVo.IO.Tss.ViewModels;

namespace ElleVo.IO.Tss.DataSentences
{
    [ObservationTypes(ObservationType.PitchRoll | ObservationType.Heave)]
	public class Tss1DataSentence : TssDataSentence
	{
		public Tss1DataSentence(TimeSpan systemTime, string message)
			: base(systemTime)
		{
			short shortValue = 0;
			int intValue = 0;

			// Each field is read by column position, so the message must be at least 25 characters
			// long or Substring throws. A field that fails to parse leaves its property at its
			// default value rather than throwing. For example, hex "1A" is 26, which gives 26 ×
			// 3.830 = 99.58 cm/s².
			if (short.TryParse(message.Substring(1, 2), NumberStyles.HexNumber, null, out shortValue))
				HorizontalAcceleration = LinearAcceleration.FromCentimetresPerSecond2(shortValue * 3.830);

			// A four-digit hex value parsed into a short is read as two's complement, so "FFF0"
			// becomes -16, which gives -16 × 0.0625 = -1 cm/s².
			if (short.TryParse(message.Substring(3, 4), NumberStyles.HexNumber, null, out shortValue))
				VerticalAcceleration = LinearAcceleration.FromCentimetresPerSecond2(shortValue * 0.0625);

			// Heave occupies columns 8–12 and column 7 is skipped. For example, "  -25" gives -25
			// × 0.01 = -0.25 m.
			if (int.TryParse(message.Substring(8, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, null, out intValue))
				Heave = Length.FromMetres(intValue * 0.01);

			StatusFlag = message.Substring(13, 1);

			if (int.TryParse(message.Substring(14, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, null, out intValue))
				Roll = Angle.FromDegrees(intValue * 0.01);

			// Column 19, between roll and pitch, is skipped.
			if (int.TryParse(message.Substring(20, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, null, out intValue))
				Pitch = Angle.FromDegrees(intValue * 0.01);
		}

		public Tss1DataSentence(TimeSpan systemTime) : base(systemTime)
		{
			HorizontalAcceleration = LinearAcceleration.FromMetresPerSecond2(0);
			VerticalAcceleration = LinearAcceleration.FromMetresPerSecond2(0);
			Heave = Length.FromMetres(0);
			StatusFlag = "U";
			Pitch = Angle.FromDegrees(0);
			Roll = Angle.FromDegrees(0);
		}

		public LinearAcceleration HorizontalAcceleration { get; set; }
		public LinearAcceleration VerticalAcceleration { get; set; }
		public Length Heave { get; set; }
		public string StatusFlag { get; set; }

		public Angle Pitch { get; set; }
		public Angle Roll { get; set; }

		public override DataSentenceViewModel ViewModel
		{
			get { return new Tss1DataSentenceViewModel(this); }
		}

		public override List<Observation> ToObservations()
		{
			var observations = new List<Observation>();

			if(Pitch.IsValid && Roll.IsValid)
			    observations.Add(new PitchRollObservation(ActualSystemTime, Pitch, Roll));

            if(Heave.IsValid)
                observations.Add(new HeaveObservation(ActualSystemTime, Heave));

			// When no value is valid, the method returns null instead of an empty list, so callers
			// must check for null.
			return observations.Count > 0 ? observations : null;
		}

        public override string CodeSentence()
        {
            string retval = String.Empty;

            // If any of the three values is invalid, only the line terminator is returned.
            if (Heave.IsValid && Roll.IsValid && Pitch.IsValid)
            {
                string format = "0000";
                // Acceleration is written as a fixed ":000000 ". Each value has a sign slot (a
                // space or "-") and its magnitude in hundredths, padded to four digits. For
                // example, heave -0.25 m becomes "-0025" and roll 1.5° becomes " 0150". A
                // magnitude of 100 or more produces five digits and widens the field.
                retval += ":000000 " + (Heave.IsGreaterThanOrEqualTo(Length.Empty) ? " " : "-") + (Heave).Absolute().Multiply(100).Metres.ToString(format) +
                          StatusFlag +
                          (Roll.IsGreaterThanOrEqualTo(Angle.Empty) ? " " : "-") + (Roll).Absolute().Multiply(100).DecimalDegrees.ToString(format) +
                          " " +
                          (Pitch.IsGreaterThanOrEqualTo(Angle.Empty) ? " " : "-") + (Pitch).Absolute().Multiply(100).DecimalDegrees.ToString(format);
            }

            return retval + "\r\n";
        }


	}
}

namespace ElleVo.IO.Tss
{
    public enum TssMessageType
    {
        None,
        TSS1,
        TSS2,
        TSS3,
        Custom,
        Bmt1,
        CustomRemoteMotion,
        Bmt2,
        TSS440
    }
}
