/*
 * Parses the geographic variant of the GAPS sentence, where latitude and longitude in degrees and
 * decimal minutes take the place of the X/Y fields. The base constructor has already filled the
 * shared fields. This constructor converts latitude into UsblDataX and longitude into UsblDataY as
 * signed decimal degrees, then reads validity and depth.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Units;
    using ElleVo.IO.Usbl.Models;

    public class GapsPtsagDataSentence : GapsPtsaDataSentence
    {
        #region Constructors

        private GapsPtsagDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            this.GapsMessageType = GapsMessageTypes.Ptsag;
        }

        public GapsPtsagDataSentence(TimeSpan systemTime, string[] split)
            : base(systemTime, split)
        {
            this.GapsMessageType = GapsMessageTypes.Ptsag;

            if (split.Length < (int)PtsagFields.NumOfFields)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                double degrees;
                double minutes;

                //Lat in degrees, minutes and fraction of minute
                degrees = double.Parse(split[(int)PtsagFields.Latitude].Substring(0, 2));
                minutes = double.Parse(split[(int)PtsagFields.Latitude].Substring(2), CultureInfo.InvariantCulture);
                // Example: 4807.038 splits into 48 degrees and 7.038 minutes, giving 48.1173; an S
                // hemisphere makes it negative.
                this.UsblData.UsblDataX = degrees + minutes / 60;

                if ('S' == split[(int)PtsagFields.LatHemisphere][0])
                {
                    this.UsblData.UsblDataX *= -1;
                }

                //Long in degrees, minutes and fraction of minutes
                degrees = double.Parse(split[(int)PtsagFields.Longitude].Substring(0, 3));
                minutes = double.Parse(split[(int)PtsagFields.Longitude].Substring(3), CultureInfo.InvariantCulture);

                this.UsblData.UsblDataY = degrees + minutes / 60;

                if ('W' == split[(int)PtsagFields.LonHemisphere][0])
                {
                    this.UsblData.UsblDataY *= -1;
                }

                // Only the first character is read, and a non-digit yields -1 from
                // GetNumericValue.
                this.PositionValidity = (int)Char.GetNumericValue(split[(int)PtsagFields.PositionValidity][0]);
                this.UsblData.UsblDataZ = double.Parse(split[(int)PtsagFields.DepthCalculated], CultureInfo.InvariantCulture);
                this.DepthValidity = Int32.Parse(split[(int)PtsagFields.DepthValidity]);
                this.DepthSensor = Length.FromMetres(double.Parse(split[(int)PtsagFields.DepthSensor], CultureInfo.InvariantCulture));
                // Coordinate system and data type are set only when every earlier parse succeeds;
                // an empty hemisphere field or a bad number skips them through the catch.
                this.UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.GeographicDegrees;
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
        /// it is a valid PTSAG message.
        /// </summary>
        /// <param name="sentence">Full sentence</param>
        /// <returns></returns>
        public static bool IsPTSAGMessage(string sentence)
        {
            // Compares the first six characters ordinally; a sentence shorter than six characters
            // makes Substring throw.
            return sentence.Substring(0, 6).Equals("$PTSAG");
        }
    }
}
