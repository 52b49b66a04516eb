/*
 * Decodes a GST sentence of position error statistics into an RMS length, an error ellipse and
 * one-sigma lengths for latitude, longitude and height. All values are in metres except the
 * ellipse orientation, which is in degrees. Decoding happens only in the split constructor and
 * throws on bad input. The timestamp field is not read, so the object's time comes only from the
 * system time passed in.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Globalization;
    using ElleVo.Common;

    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore.Observations.ViewModels;

    [DataSentenceDescriptor("--GST")]
    public class NmeaGst : NmeaSentence
    {
        public NmeaGst(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaGst(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            this.Decode(split);
        }

        #region Properties

        public Length Rms
        {
            get;
            set;
        }

        public Length SigmaLatitude
        {
            get;
            set;
        }

        public Length SigmaLongitude
        {
            get;
            set;
        }

        public Length SigmaHeight
        {
            get;
            set;
        }


        /// <summary>
        /// Built from fields 3 to 5: semi-major axis, semi-minor axis and orientation.
        /// </summary>
        public ErrorEllipse ErrorEllipse
        {
            get;
            set;
        }

        public override DataSentenceViewModel ViewModel => new NmeaGstViewModel(this);

        #endregion

        private enum Field
        {
            Type = 0,
            TimeStamp = 1,

            RMS = 2, // one standard deviation
            ErrorEllipseSemiMajor = 3,
            ErrorEllipseSemiMinor = 4,
            ErrorEllipseOrientation = 5,
            Latitude1Sigma = 6,
            Longitude1Sigma = 7,
            Height1Sigma = 8,

            ExpectedLength = 9,
        }

        private void Decode(string[] split)
        {
            if (split.Length < (int)Field.Height1Sigma)
            {
                throw new ArgumentOutOfRangeException($"{nameof(split)} must have at least {(int)Field.Height1Sigma + 1} parts - split is {split.Length}");
            }

            if (!split[0].EndsWith("GST"))
            {
                throw new ArgumentException("invalid header");
            }

            // Parsed with the invariant culture, and any empty field throws; no field here is
            // optional.
            this.Rms = Length.FromMetres(double.Parse(split[(int)Field.RMS], CultureInfo.InvariantCulture));
            // The ellipse parts are parsed into locals first and combined into one ErrorEllipse
            // once all three have parsed.
            var semiMajor = Length.FromMetres(double.Parse(split[(int)Field.ErrorEllipseSemiMajor], CultureInfo.InvariantCulture));
            var semiMinor = Length.FromMetres(double.Parse(split[(int)Field.ErrorEllipseSemiMinor], CultureInfo.InvariantCulture));
            var orientation = Angle.FromDegrees(double.Parse(split[(int)Field.ErrorEllipseOrientation], CultureInfo.InvariantCulture));
            this.ErrorEllipse = new ErrorEllipse(semiMajor, semiMinor, orientation);

            // Fields 6 to 8 give one-sigma errors in latitude, longitude and height, stored as
            // lengths in metres.
            this.SigmaLatitude = Length.FromMetres(double.Parse(split[(int)Field.Latitude1Sigma], CultureInfo.InvariantCulture));
            this.SigmaLongitude = Length.FromMetres(double.Parse(split[(int)Field.Longitude1Sigma], CultureInfo.InvariantCulture));
            this.SigmaHeight = Length.FromMetres(double.Parse(split[(int)Field.Height1Sigma], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Only the header's ending is checked, so GPS and other talker prefixes all match.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("GST");
        }
    }
}
