/*
 * Turns one comma- and star-split POS sentence into the position of a tracked object, together
 * with its depth, RMS, station count and GSUP. A position is built only when all four latitude and
 * longitude tokens are present; otherwise it is Geographic2D.Invalid. The optional numeric tokens
 * use TryParse, so an empty or bad token leaves its default: Length.Invalid, NaN or 0. The
 * position is tagged with the code of the input CRS, and WorkingGeographic2D converts it to the
 * working CRS when asked.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.Nasnet.DataSentences
{
    /// <summary>
    /// These are indices into the token array. Gsup is index 10, which is why the decoder requires
    /// at least 11 tokens; the checksum after '*' lands at index 11.
    /// </summary>
    internal enum NasnetPosFields : Int32
    {
        MessageId,
        MessageTime,
        TrackedObjectId,
        Latitude,
        LatitudeHemisphere,
        Longitude,
        LongitudeHemisphere,
        Depth,
        Rms,
        NumberOfStations,
        Gsup,
        Checksum
    }

    public class NasnetPosDataSentence : NmeaSentence, IMessageUtc
    {
        public IGeographic2DCrs InputGeographic2DCrs { get; protected set; }
        /// <summary>
        /// The time is parsed before the CRS null check, but a null CRS still aborts construction
        /// with ArgumentNullException. A time token of five characters or fewer leaves UtcTimeOfDay
        /// at zero.
        /// </summary>
        public NasnetPosDataSentence(TimeSpan systemTime, string[] split, IGeographic2DCrs inputGeographic2DCrs) : base(systemTime)
        {
            var messageTime = split[(int)NasnetPosFields.MessageTime];

            // It is possible that the sentence could have no time
            if (messageTime.Length > 5)
                this.UtcTimeOfDay = NmeaUtilities.ParseTimeOfDay(messageTime);

            this.InputGeographic2DCrs = inputGeographic2DCrs ?? throw new ArgumentNullException(nameof(inputGeographic2DCrs));
            this.TrackedObjectId = split[(int)NasnetPosFields.TrackedObjectId];

            var latitudeValue = split[(int)NasnetPosFields.Latitude];
            var latitudeHemisphere = split[(int)NasnetPosFields.LatitudeHemisphere];
            var longitudeValue = split[(int)NasnetPosFields.Longitude];
            var longitudeHemisphere = split[(int)NasnetPosFields.LongitudeHemisphere];

            // If any one of the four tokens is empty, the position is marked invalid rather than
            // half-parsed.
            if (!string.IsNullOrEmpty(latitudeValue) && !string.IsNullOrEmpty(latitudeHemisphere) &&
                !string.IsNullOrEmpty(longitudeValue) && !string.IsNullOrEmpty(longitudeHemisphere))
            {
                var latitude = NmeaUtilities.ParseLatitude(latitudeValue, latitudeHemisphere);
                var longitude = NmeaUtilities.ParseLongitude(longitudeValue, longitudeHemisphere);

                // The CRS code travels with the coordinate, so later conversion knows which datum
                // the values are in.
                var geographic2D = new Geographic2D(latitude, longitude) { CrsCode = this.InputGeographic2DCrs.CrsCode };

                this.InputGeographic2D = geographic2D;
            }
            else
            {
                this.InputGeographic2D = Geographic2D.Invalid;
            }

            var depthValue = split[(int)NasnetPosFields.Depth];

            // When parsing fails, Depth stays Length.Invalid, and PosReceiveReport then skips the
            // elevation.
            if (double.TryParse(depthValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var depth))
                this.Depth = Length.FromMetres(depth);

            var rmsValue = split[(int)NasnetPosFields.Rms];

            if (double.TryParse(rmsValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var rms))
                this.Rms = rms;

            var numberOfStationsValue = split[(int)NasnetPosFields.NumberOfStations];

            // When parsing fails, the value stays 0, so a missing count cannot be told apart from
            // a real zero. The same holds for Gsup below.
            if (int.TryParse(numberOfStationsValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var numberOfStations))
                this.NumberOfStations = numberOfStations;

            var gsupValue = split[(int)NasnetPosFields.Gsup];

            if (int.TryParse(gsupValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var gsup))
                this.Gsup = gsup;
        }

        public string SentenceId => "PNASPOS";
        public TimeSpan UtcTimeOfDay { get; protected set; }
        public DateTime MessageUtc => TimeController.UtcDateTimeFromUtcTimeOfDay(this.UtcTimeOfDay);
        public string TrackedObjectId { get; set; }
        public Geographic2D InputGeographic2D { get; set; }
        /// <summary>
        /// Each read of this property builds a new Lazy, so the conversion runs once per returned
        /// instance on its first Value. It uses the CRS and position current at that moment.
        /// </summary>
        public Lazy<Geographic2D> WorkingGeographic2D => new Lazy<Geographic2D>(() => this.InputGeographic2DCrs.ToWorking(this.InputGeographic2D));
        public Length Depth { get; set; } = Length.Invalid;
        /// <summary>
        /// NaN marks a missing RMS; PosReceiveReport publishes RMS only when it is not NaN.
        /// </summary>
        public Double Rms { get; set; } = Double.NaN;
        public Int32 NumberOfStations { get; set; }
        public Int32 Gsup { get; set; }
    }
}
