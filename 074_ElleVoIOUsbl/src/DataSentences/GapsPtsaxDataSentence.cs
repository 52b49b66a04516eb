namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Units;
    using ElleVo.IO.Usbl.Models;

    /// <summary>
    /// Gaps PTSAX sentence class
    /// </summary>
    public class GapsPtsaxDataSentence : GapsPtsaDataSentence
    {
        #region Constructors

        /// <summary>
        /// private construction - used internally
        /// </summary>
        /// <param name="systemTime"></param>
        private GapsPtsaxDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            this.GapsMessageType = GapsMessageTypes.Ptsax;
        }


        public GapsPtsaxDataSentence(TimeSpan systemTime, string[] split)
            : base(systemTime, split)
        {
            this.GapsMessageType = GapsMessageTypes.Ptsax;

            // This repeats the base constructor's check, which has already thrown for a short
            // split.
            if (split.Length < (int)PtsaFields.NumOfFields)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                // The sentence's X field (East) goes to UsblDataY and its Y field (North) goes to
                // UsblDataX, so UsblDataX holds north here as it does for $PTSAY.
                this.UsblData.UsblDataY = double.Parse(split[(int)PtsaFields.X], CultureInfo.InvariantCulture);
                this.UsblData.UsblDataX = double.Parse(split[(int)PtsaFields.Y], CultureInfo.InvariantCulture);
                // A non-digit flag character yields -1 rather than an exception.
                this.PositionValidity = (int)Char.GetNumericValue(split[(int)PtsaFields.PositionValidity][0]);
                this.UsblData.UsblDataZ = double.Parse(split[(int)PtsaFields.DepthCalculated], CultureInfo.InvariantCulture);
                this.DepthValidity = Int32.Parse(split[(int)PtsaFields.DepthValidity]);
                this.DepthSensor = Length.FromMetres(double.Parse(split[(int)PtsaFields.DepthSensor], CultureInfo.InvariantCulture));
                // Marks these axes as referenced to the vessel bow. The coordinate system is left
                // at its default.
                this.UsblData.UsblbOrientation = UsblData.UsblbOrientations.Bow;
                this.UsblData.UsblDataType = UsblData.UsblDataTypes.Unknown;
            }
            catch
            {
                //This may not be a legitimate message; values parsed so far are kept.
            }
        }

        #endregion 

        /// <summary>
        /// This method examines the start of the sentence to see 
        /// it is a valid PTSAX message.
        /// </summary>
        /// <param name="sentence">Full sentence</param>
        /// <returns></returns>
        public static bool IsPTSAXMessage(string sentence)
        {
            // Throws when the sentence is shorter than six characters.
            return sentence.Substring(0, 6).Equals("$PTSAX");
        }
    }
}
