/*
 * Parses a split VL sentence into one layer's velocity record: message time, layer number and
 * position, east, north and two vertical velocity components, speed and direction. The constructor
 * checks the header, then reads values by VLFields position through VLHelpers. Distances are
 * wrapped as metres, velocities as metres per second and direction as degrees. The record produces
 * no observations and no encoded sentence.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    public class NmeaVL : NmeaSentence, IMessageUtc
    {
        public NmeaVL(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaVL(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            // Any header not ending in VL throws ArgumentException before fields are read.
            if (!split[0].EndsWith("VL"))
            {
                throw new ArgumentException();
            }
            DateTime date = VLHelpers.GetDate(split, VLFields.Date);
            TimeSpan time = VLHelpers.GetTimeOfDay(split, VLFields.Time);
            // The timestamp is the parsed date plus the time-of-day span.
            this.MessageUtc = date + time;
            this.LayerNumber = VLHelpers.GetInt(split, VLFields.LayerNumber);
            // The layer position is taken as metres, so a field of 2.5 becomes 2.5 m.
            this.LayerPosition = VLHelpers.GetDistance(split, VLFields.LayerPosition);
            this.VelocityEast = VLHelpers.GetMPs(split, VLFields.VelocityEast);
            this.VelocityNorth = VLHelpers.GetMPs(split, VLFields.VelocityNorth);
            this.VelocityUp = VLHelpers.GetMPs(split, VLFields.VelocityUp);
            this.VelocityUp2 = VLHelpers.GetMPs(split, VLFields.VelocityUp2);
            this.Speed = VLHelpers.GetMPs(split, VLFields.Speed);
            // Direction is read as degrees, so a field of 270 becomes an angle of 270°.
            this.Direction = VLHelpers.GetDirection(split, VLFields.Direction);
        }
        public int LayerNumber { get; }
        public Length LayerSize { get; }
        public Length LayerPosition { get; }
        public Speed VelocityEast { get; }
        public Speed VelocityNorth { get; }
        public Speed VelocityUp { get; }
        public Speed VelocityUp2 { get; }
        public Speed Speed { get; }
        public Angle Direction { get; }
        public override DataSentenceViewModel ViewModel => new ViewModels.NmeaVLViewModel(this);

        public override string CodeSentence()
        {
            return string.Empty;
        }

        public override List<Observation> ToObservations()
        {
            return new List<Observation>();
        }

        /// <summary>
        /// Matches the header suffix only, the same test the constructor uses.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("VL");
        }

        public DateTime MessageUtc { get; }
    }
}
