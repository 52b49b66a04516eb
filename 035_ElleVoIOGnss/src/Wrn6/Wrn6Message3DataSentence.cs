/*
 * Unpacks one WRN6 type 3 message into typed fields. The bytes become an array of data words. The
 * first five words form the header, which has its own checksum, and the next 62 are the payload,
 * read at fixed word offsets. Two-word Spfp values are scaled by one factor for angles and by 0.25
 * for ECEF, altitude, velocity and acceleration. Single words become status, merit and date
 * objects. Location, ECEF, MSL height and ellipsoid height are then rebuilt as geodetic and unit
 * types for the strategy to publish.
 */
using System;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Gnss.Wrn6
{
    internal class Wrn6Message3DataSentence : DataSentence
    {
        public Wrn6Message3DataSentence(TimeSpan systemTime, byte[] data)
            : base(systemTime, data)
        {
            var completeMessage = Helpers.ByteArrayToDataWordArray(data);

            // Header words 0-4 come first. HeaderChecksumValid only records the header's result;
            // nothing in the constructor acts on it.
            Header = new HeaderMessage3(completeMessage, 0, 5);
            HeaderChecksumValid = Header.CheckSumValid;

            var msg = new DataWord[62];
            // Payload words 5-66 are copied so that every offset below counts from 0. A message
            // shorter than 67 words makes Array.Copy throw.
            Array.Copy(completeMessage, 5, msg, 0, 62);

            // This one scale serves every angle field; the linear fields below use 0.25 instead.
            var semiCircsToDegConverter = (180d / Math.PI) / 4;

            this.GpsTimeTag = new GpsTimeTag((new ArraySegment<DataWord>(msg, 0, 4)).ToArray());
            this.UtcTimeTag = new UtcTimeTag((new ArraySegment<DataWord>(msg, 4, 4)).ToArray());
            // Word 8 is skipped between the UTC tag at words 4-7 and the time mark counter at word
            // 9.
            this.TimeMarkCounter = new TimeMarkCounter((new ArraySegment<DataWord>(msg, 9, 1)).ToArray());

            // Each Spfp takes two consecutive words, from Lat at 10-11 through MagVar at 42-43.
            this.Lat = new Spfp((new ArraySegment<DataWord>(msg, 10, 2)).ToArray(), semiCircsToDegConverter);
            this.Long = new Spfp((new ArraySegment<DataWord>(msg, 12, 2)).ToArray(), semiCircsToDegConverter);
            this.EcefX = new Spfp((new ArraySegment<DataWord>(msg, 14, 2)).ToArray(), 0.25);
            this.EcefY = new Spfp((new ArraySegment<DataWord>(msg, 16, 2)).ToArray(), 0.25);
            this.EcefZ = new Spfp((new ArraySegment<DataWord>(msg, 18, 2)).ToArray(), 0.25);
            this.AltMSL = new Spfp((new ArraySegment<DataWord>(msg, 20, 2)).ToArray(), 0.25);
            this.AltHAE = new Spfp((new ArraySegment<DataWord>(msg, 22, 2)).ToArray(), 0.25);
            this.VelocityEast = new Spfp((new ArraySegment<DataWord>(msg, 24, 2)).ToArray(), 0.25);
            this.VelocityNorth = new Spfp((new ArraySegment<DataWord>(msg, 26, 2)).ToArray(), 0.25);
            this.VelocityUp = new Spfp((new ArraySegment<DataWord>(msg, 28, 2)).ToArray(), 0.25);
            this.AccelerationEast = new Spfp((new ArraySegment<DataWord>(msg, 30, 2)).ToArray(), 0.25);
            this.AccelerationNorth = new Spfp((new ArraySegment<DataWord>(msg, 32, 2)).ToArray(), 0.25);
            this.AccelerationUp = new Spfp((new ArraySegment<DataWord>(msg, 34, 2)).ToArray(), 0.25);
            this.Pitch = new Spfp((new ArraySegment<DataWord>(msg, 36, 2)).ToArray(), semiCircsToDegConverter);
            this.Roll = new Spfp((new ArraySegment<DataWord>(msg, 38, 2)).ToArray(), semiCircsToDegConverter);
            this.TrueHeading = new Spfp((new ArraySegment<DataWord>(msg, 40, 2)).ToArray(), semiCircsToDegConverter);
            this.MagVar = new Spfp((new ArraySegment<DataWord>(msg, 42, 2)).ToArray(), semiCircsToDegConverter);

            // Words 44-53 alternate A and B status words for channels 1 to 5.
            this.Chan1StatusA = new StatusA(msg[44]);
            this.Chan1StatusB = new StatusB(msg[45]);
            this.Chan2StatusA = new StatusA(msg[46]);
            this.Chan2StatusB = new StatusB(msg[47]);
            this.Chan3StatusA = new StatusA(msg[48]);
            this.Chan3StatusB = new StatusB(msg[49]);
            this.Chan4StatusA = new StatusA(msg[50]);
            this.Chan4StatusB = new StatusB(msg[51]);
            this.Chan5StatusA = new StatusA(msg[52]);
            this.Chan5StatusB = new StatusB(msg[53]);

            this.FOM = new FigureOfMerit(msg[54]);
            this.EHE = new EHE(msg[55]);
            this.EVE = new EVE(msg[56]);

            //Filler(1 Word)

            this.Equipment = new EquipmentUsed(msg[58]);
            // Word 57 is filler and word 58 holds the equipment word; words 59 and 60 follow here.
            this.YearAndTFOM = new YearAndTFOM(msg[59]);
            this.TFOMDayOfYear = new TFOMDayOfYear(msg[60]);

            // The checksum helper runs over the payload array, and its result is compared with
            // word 61, the last one.
            var checkSum = Helpers.CalculatedCheckSum(msg);
            var lastWrd = msg.Last();

            this.ChecksumValid = checkSum.Equals(lastWrd);

            // Both sentence times come from the host clock at construction, not from GpsTimeTag or
            // UtcTimeTag.
            SentenceGpsTime = DateTime.UtcNow;
            SentenceUtcTime = DateTime.UtcNow;


            // The Lat and Long values are read as degrees in the WGS84 geographic CRS from
            // Geodesy.
            this.Location = new Geographic2D(
                Latitude.FromDegrees(this.Lat.Value), Longitude.FromDegrees(this.Long.Value), Geodesy.Instance.WGS84.Geog2DCrsCode);
            // ECEF components and both heights are taken as metres.
            this.ECEF = new Engineering3D(
                Length.FromMetres(this.EcefX.Value), Length.FromMetres(this.EcefY.Value), Length.FromMetres(this.EcefZ.Value));
            this.MslHeight = Length.FromMetres(this.AltMSL.Value);
            this.HeightAboveEllipsoid = Length.FromMetres(this.AltHAE.Value);
        }


        public DateTime SentenceUtcTime { get; }
        public DateTime SentenceGpsTime { get; }
        public Geographic2D Location { get; }
        public Engineering3D ECEF { get; }
        public Length MslHeight { get; }
        public Length HeightAboveEllipsoid { get; }

        public bool ChecksumValid { get; }


        public bool HeaderChecksumValid { get; }
        public HeaderMessage3 Header { get; }

        public GpsTimeTag GpsTimeTag { get; }
        public UtcTimeTag UtcTimeTag { get; }
        public TimeMarkCounter TimeMarkCounter { get; }

        public Spfp Lat { get; }
        public Spfp Long { get; }
        public Spfp EcefX { get; }
        public Spfp EcefY { get; }
        public Spfp EcefZ { get; }
        public Spfp AltMSL { get; }
        public Spfp AltHAE { get; }
        public Spfp VelocityEast { get; }
        public Spfp VelocityNorth { get; }
        public Spfp VelocityUp { get; }
        public Spfp AccelerationEast { get; }
        public Spfp AccelerationNorth { get; }
        public Spfp AccelerationUp { get; }
        public Spfp Pitch { get; }
        public Spfp Roll { get; }
        public Spfp TrueHeading { get; }
        public Spfp MagVar { get; }

        public StatusA Chan1StatusA { get; }
        public StatusB Chan1StatusB { get; }
        public StatusA Chan2StatusA { get; }
        public StatusB Chan2StatusB { get; }
        public StatusA Chan3StatusA { get; }
        public StatusB Chan3StatusB { get; }
        public StatusA Chan4StatusA { get; }
        public StatusB Chan4StatusB { get; }
        public StatusA Chan5StatusA { get; }
        public StatusB Chan5StatusB { get; }

        public FigureOfMerit FOM { get; }
        public EHE EHE { get; }
        public EVE EVE { get; }
        public EquipmentUsed Equipment { get; }
        public YearAndTFOM YearAndTFOM { get; }
        public TFOMDayOfYear TFOMDayOfYear { get; }

    }
}
