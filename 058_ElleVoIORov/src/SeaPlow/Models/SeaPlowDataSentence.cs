/*
 * Turns one SeaPlow line, already split on commas, into typed readings: forces, lengths, a speed
 * and angles, plus two text fields. The caller passes the split fields and a SeaPlowConfig. The
 * constructor first checks the field count. It then reads each field by its MessageFields position
 * through the static parse helpers of AradoDataSentence, passing the unit the config names for
 * that reading. The object is filled once in the constructor and afterwards only read, through its
 * properties and through the ViewModel that wraps it for display.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.IO.Rov.Arado.Models;
using ElleVo.IO.Rov.SeaPlow.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.SeaPlow.Models
{
    /// <summary>
    /// One decoded SeaPlow line. Each comma-separated field is read in the unit the config gives for
    /// it; angles are in degrees, and the telemetry and comment fields are kept as text.
    /// </summary>
    internal class SeaPlowDataSentence : DataSentence
    {
        /// <summary>
        /// The member order is the field position in the line and is used as the array index. Field
        /// 0 is the sentence header; the readings follow in the order the decoder publishes them.
        /// </summary>
        public enum MessageFields
        {
            /// <summary>
            /// Index 0 counts toward the length check, but its text is never read or checked.
            /// </summary>
            Header,
            PortPull,
            StbdPull,
            AsLaidTension,
            DepressorHeight,
            TrenchDepth,
            Pitch,
            Roll,
            SubDepth,
            FwdPortSkidHeight,
            FwdStbdSkidHeight,
            AftPortSkidHeight,
            AftStbdSkidHeight,
            Heading,
            Altitude,
            Speed,
            DistanceTravelled,
            ShipTowTen,
            ShipTowOut,
            BurialDepth,
            TeleToPlow,
            TowCableAngle,
            PlowSteerAngle,
            /// <summary>
            /// Index 23 is the last field read, so a line must split into at least 24 fields.
            /// </summary>
            Plowcomment,
            /// <summary>
            /// Equals the number of fields (24), the minimum length the constructor accepts.
            /// </summary>
            ExpectedLength
        }

        /// <summary>
        /// Fields are used as given, with no trimming and no header check, so the caller must split
        /// the line so that index 0 is the header. For example, a 23-field array throws before any
        /// property is set, while a 25-field array reads indices 0 to 23 and ignores the last one.
        /// </summary>
        public SeaPlowDataSentence(TimeSpan systemTime, string[] fields, SeaPlowConfig config)
            : base(systemTime)
        {
            // Extra trailing fields (such as a checksum after '*') are ignored; fewer throws.
            if (fields.Length < (int)MessageFields.ExpectedLength) throw new ArgumentException("Message too short");

            // Pulls and tensions are read as forces in the unit the config gives for each one, so
            // the config must not be null, since every reading dereferences it.
            PortPull = AradoDataSentence.ParseForce(fields[(int)MessageFields.PortPull], config.PortPullUnit);
            StbdPull = AradoDataSentence.ParseForce(fields[(int)MessageFields.StbdPull], config.StbdPullUnit);
            AsLaidTension = AradoDataSentence.ParseForce(fields[(int)MessageFields.AsLaidTension], config.AsLaidTensionUnit);
            DepressorHeight = AradoDataSentence.ParseLength(fields[(int)MessageFields.DepressorHeight], config.DepressorHeightUnit);
            TrenchDepth = AradoDataSentence.ParseLength(fields[(int)MessageFields.TrenchDepth], config.TrenchDepthUnit);
            // Angles ignore the config and use degrees, so a field of 2.5 is 2.5 degrees whatever
            // units the other readings use.
            Pitch = AradoDataSentence.ParseAngle(fields[(int)MessageFields.Pitch], AngleUnit.Degree);
            Roll = AradoDataSentence.ParseAngle(fields[(int)MessageFields.Roll], AngleUnit.Degree);
            SubDepth = AradoDataSentence.ParseLength(fields[(int)MessageFields.SubDepth], config.SubDepthUnit);
            FwdPortSkidHeight = AradoDataSentence.ParseLength(fields[(int)MessageFields.FwdPortSkidHeight], config.FwdPortSkidHeightUnit);
            FwdStbdSkidHeight = AradoDataSentence.ParseLength(fields[(int)MessageFields.FwdStbdSkidHeight], config.FwdStbdSkidHeightUnit);
            AftPortSkidHeight = AradoDataSentence.ParseLength(fields[(int)MessageFields.AftPortSkidHeight], config.AftPortSkidHeightUnit);
            AftStbdSkidHeight = AradoDataSentence.ParseLength(fields[(int)MessageFields.AftStbdSkidHeight], config.AftStbdSkidHeightUnit);
            Heading = AradoDataSentence.ParseAngle(fields[(int)MessageFields.Heading], AngleUnit.Degree);
            Altitude = AradoDataSentence.ParseLength(fields[(int)MessageFields.Altitude], config.AltitudeUnit);
            Speed = AradoDataSentence.ParseSpeed(fields[(int)MessageFields.Speed], config.SpeedUnit);
            DistanceTravelled = AradoDataSentence.ParseLength(fields[(int)MessageFields.DistanceTravelled], config.DistanceTravelledUnit);
            // The tow tension field takes its unit from the ShipTowTensionUnit setting, despite
            // the shorter property name.
            ShipTowTen = AradoDataSentence.ParseForce(fields[(int)MessageFields.ShipTowTen], config.ShipTowTensionUnit);
            ShipTowOut = AradoDataSentence.ParseLength(fields[(int)MessageFields.ShipTowOut], config.ShipTowOutUnit);
            BurialDepth = AradoDataSentence.ParseLength(fields[(int)MessageFields.BurialDepth], config.BurialDepthUnit);
            // This field is kept as raw text without parsing, so any content, even an empty
            // string, is accepted.
            TeleToPlow = fields[(int)MessageFields.TeleToPlow];
            TowCableAngle = AradoDataSentence.ParseAngle(fields[(int)MessageFields.TowCableAngle], AngleUnit.Degree);
            PlowSteerAngle = AradoDataSentence.ParseAngle(fields[(int)MessageFields.PlowSteerAngle], AngleUnit.Degree);
            // Only index 23 is kept; if the comment text held commas, the rest sits in later
            // fields, which are ignored.
            Plowcomment = fields[(int)MessageFields.Plowcomment];
        }

        /// <summary>
        /// Each read of this property builds a new SeaPlowSentenceViewModel that wraps this
        /// sentence.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new SeaPlowSentenceViewModel(this);

        /// <summary>
        /// The setters are private, so values are assigned only in the constructor.
        /// </summary>
        public Force PortPull { get; private set; }
        public Force StbdPull { get; private set; }
        public Force AsLaidTension { get; private set; }
        public Length DepressorHeight { get; private set; }
        public Length TrenchDepth { get; private set; }
        public Angle Pitch { get; private set; }
        public Angle Roll { get; private set; }
        public Length SubDepth { get; private set; }
        public Length FwdPortSkidHeight { get; private set; }
        public Length FwdStbdSkidHeight { get; private set; }
        public Length AftPortSkidHeight { get; private set; }
        public Length AftStbdSkidHeight { get; private set; }
        public Angle Heading { get; private set; }
        public Length Altitude { get; private set; }
        public Speed Speed { get; private set; }
        public Length DistanceTravelled { get; private set; }
        public Force ShipTowTen { get; private set; }
        public Length ShipTowOut { get; private set; }
        public Length BurialDepth { get; private set; }
        public string TeleToPlow { get; private set; }
        public Angle TowCableAngle { get; private set; }
        public Angle PlowSteerAngle { get; private set; }
        public string Plowcomment { get; private set; }
    }
}
