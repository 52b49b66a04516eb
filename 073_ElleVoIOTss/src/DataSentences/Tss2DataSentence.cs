/*
 * Parses a fixed-column TSS2 text line into heading, heave, roll, pitch and two status letters. It
 * checks the separator columns before reading any field and the status letters last, and any
 * mismatch throws FormatException. The Get methods wrap the parsed values as observations stamped
 * with ActualSystemTime.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Globalization;

namespace ElleVo.IO.Tss.DataSentences
{
    public class Tss2DataSentence : TssDataSentence
    {
        /*
         * Serial number 1919 is an example of 
         *  data   time         ff Hcxxxx cyyyy  FRoll   Pitch   FHdgInst sceww
            TSS2   002259.00     S +10430 +1903 A+0000 +0000 -        SC   
         */
        public Tss2DataSentence(TimeSpan systemTime, string message) : base(systemTime)
        {
            //TSS2 00 0.00 +10430 +1903 A+0000 +0000 SC
            ThrowIfNotSignOrSpace(message);
            // Each field is five characters with optional leading spaces and sign, read as
            // hundredths, so " -123" gives -123 * 0.01 = -1.23. These number styles do not allow
            // trailing spaces, and a field ending in a space throws.
            Heading = Angle.FromDegrees(int.Parse(message.Substring(1,5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign)*0.01);
            Heave = Length.FromMetres(int.Parse(message.Substring(7, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) *0.01);
            // The status flag sits at index 12, directly after the heave field, and the heading
            // status flag sits at index 24.
            StatusFlag = message.Substring(12, 1);
            Roll = Angle.FromDegrees(int.Parse(message.Substring(13, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);
            Pitch = Angle.FromDegrees(int.Parse(message.Substring(19, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);
            HeadingStatusFlag = message.Substring(24, 1);

            // This runs after the fields are read because it inspects StatusFlag and
            // HeadingStatusFlag; a non-letter in either one rejects the whole line.
            ThrowFormatExceptionIfStatusIsNotLetter();
        }
        public Length Heave { get; set; }
        public string StatusFlag { get; set; }
        public string HeadingStatusFlag { get; set; }
        public Angle Pitch { get; set; }
        public Angle Roll { get; set; }
        public Angle Heading { get; set; }

        public override DataSentenceViewModel ViewModel => new ViewModels.Tss2DataSentenceViewModel(this);

        /// <summary>
        /// Checks the separator columns before any parsing. A message shorter than 20 characters
        /// fails here with IndexOutOfRangeException rather than FormatException.
        /// </summary>
        private void ThrowIfNotSignOrSpace(string message)
        {
            ThrowIfNotSpace(message[6]);
            // Accepts a space, '+' or '-' as a sign.
            ThrowIfNotSignOrSpace(message[7]);
            ThrowIfNotSignOrSpace(message[13]);
            ThrowIfNotSpace(message[18]);
            ThrowIfNotSignOrSpace(message[19]);
        }

        private void ThrowIfNotSpace(char test)
        {
            if (test != ' ')
            {
                throw new FormatException("TSS2: Space not found at correct location");
            }
        }
        private void ThrowIfNotSignOrSpace(char test)
        {
            if (test != ' ' && test != '-' && test != '+')
            {
                throw new FormatException("TSS2: Sign or space not found");
            }
        }

        private void ThrowFormatExceptionIfStatusIsNotLetter()
        {
            if (!char.IsLetter(StatusFlag[0]) || !char.IsLetter(HeadingStatusFlag[0]))
            {
                throw new FormatException("TSS2: Invalid status flag");
            }
        }

        /// <summary>
        /// These build observations from the stored values without any validity check.
        /// </summary>
        public HeadingObservation GetHeadingObservation()
        {
            return new HeadingObservation(ActualSystemTime, Heading);
        }

        public HeaveObservation GetHeaveObservation()
        {
            return new HeaveObservation(ActualSystemTime, Heave);
        }

        public PitchRollObservation GetPitchRollObservation()
        {
            return new PitchRollObservation(ActualSystemTime, Pitch, Roll);
        }
    }
}
