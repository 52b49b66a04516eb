using System;
using ElleVo.Common.Units;
using ElleVo.IO.Rov.Arado.Models;
using ElleVo.IO.Rov.Nereus.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.Nereus.Models
{
    /// <summary>
    /// One decoded Nereus plow status line. Each comma-separated field is read in the unit the
    /// config gives for it; angles are in degrees.
    /// </summary>
    internal class NereusDataSentence : DataSentence
    {
        /// <summary>
        /// The member order is the field position in the line and is used as the array index, in
        /// the order the decoder publishes the readings.
        /// </summary>
        public enum MessageFields
        {
            UmbilicalOut,
            UmbilicalTension,
            Speed,
            NewTravel,
            TotalTravel,
            BurialDepth,
            Roll,
            Pitch,
            SubDepth,
            Heading,
            /// <summary>
            /// Equals the number of fields (10), the minimum length the constructor accepts.
            /// </summary>
            ExpectedLength
        }

        public NereusDataSentence(TimeSpan systemTime, string[] fields, NereusConfig config)
            : base(systemTime)
        {
            // Extra trailing fields (such as a checksum after '*') are ignored; fewer throws.
            if (fields.Length < (int)MessageFields.ExpectedLength) throw new ArgumentException("Message too short");

            UmbilicalOut = AradoDataSentence.ParseLength(fields[(int)MessageFields.UmbilicalOut], config.UmbilicalPayoutUnit);
            UmbilicalTension = AradoDataSentence.ParseForce(fields[(int)MessageFields.UmbilicalTension], config.UmbilicalTensionUnit);
            Speed = AradoDataSentence.ParseSpeed(fields[(int)MessageFields.Speed], config.SpeedUnit);
            NewTravel = AradoDataSentence.ParseLength(fields[(int)MessageFields.NewTravel], config.NewTravelUnit);
            TotalTravel = AradoDataSentence.ParseLength(fields[(int)MessageFields.TotalTravel], config.TotalTravelUnit);
            BurialDepth = AradoDataSentence.ParseLength(fields[(int)MessageFields.BurialDepth], config.BurialDepthUnit);
            Roll = AradoDataSentence.ParseAngle(fields[(int)MessageFields.Roll], AngleUnit.Degree);
            Pitch = AradoDataSentence.ParseAngle(fields[(int)MessageFields.Pitch], AngleUnit.Degree);
            SubDepth = AradoDataSentence.ParseLength(fields[(int)MessageFields.SubDepth], config.SubDepthUnit);
            Heading = AradoDataSentence.ParseAngle(fields[(int)MessageFields.Heading], AngleUnit.Degree);
        }

        public override DataSentenceViewModel ViewModel => new NereusSentenceViewModel(this);

        public Length UmbilicalOut { get; private set; }
        public Force UmbilicalTension { get; private set; }
        public Speed Speed { get; private set; }
        public Length NewTravel { get; private set; }
        public Length TotalTravel { get; private set; }
        public Length BurialDepth { get; private set; }
        public Angle Roll { get; private set; }
        public Angle Pitch { get; private set; }
        public Length SubDepth { get; private set; }
        public Angle Heading { get; private set; }
    }
}
