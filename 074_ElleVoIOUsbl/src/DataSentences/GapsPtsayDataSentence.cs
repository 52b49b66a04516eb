/*
 * Parses the variant of the GAPS sentence whose X and Y fields map directly to UsblDataX and
 * UsblDataY, with orientation set to TrueNorth. The base constructor has already parsed the shared
 * fields, so this constructor adds position, validity and depth, stopping at the first bad field.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Units;
    using ElleVo.IO.Usbl.Models;

    public class GapsPtsayDataSentence : GapsPtsaDataSentence
    {
        #region Constructors

        private GapsPtsayDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            this.GapsMessageType = GapsMessageTypes.Ptsay;
        }

        public GapsPtsayDataSentence(TimeSpan systemTime, string[] split)
            : base(systemTime, split)
        {
            this.GapsMessageType = GapsMessageTypes.Ptsay;

            if (split.Length < (int)PtsaFields.NumOfFields)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                this.UsblData.UsblDataX = double.Parse(split[(int)PtsaFields.X], CultureInfo.InvariantCulture);
                this.UsblData.UsblDataY = double.Parse(split[(int)PtsaFields.Y], CultureInfo.InvariantCulture);
                // GetNumericValue reads only the first character and returns -1 for a non-digit,
                // which is stored as -1.
                this.PositionValidity = (int)Char.GetNumericValue(split[(int)PtsaFields.PositionValidity][0]);
                this.UsblData.UsblDataZ = double.Parse(split[(int)PtsaFields.DepthCalculated], CultureInfo.InvariantCulture);
                this.DepthValidity = Int32.Parse(split[(int)PtsaFields.DepthValidity]);
                this.DepthSensor = Length.FromMetres(double.Parse(split[(int)PtsaFields.DepthSensor], CultureInfo.InvariantCulture));
                // Orientation and data type are assigned only if every parse above succeeded.
                this.UsblData.UsblbOrientation= UsblData.UsblbOrientations.TrueNorth;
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
        /// it is a valid PTSAY message.
        /// </summary>
        /// <param name="sentence">Full sentence</param>
        /// <returns></returns>
        public static bool IsPTSAYMessage(string sentence)
        {
            // Throws if the sentence is shorter than six characters; the comparison is ordinal and
            // case-sensitive.
            return sentence.Substring(0, 6).Equals("$PTSAY");
        }
    }
}
